using System;

/// <summary>
/// Values the host game supplies to the mediation on demand: the user's segment variant, build,
/// calendar day and device, and the dynamic configs of the optional features (null = off).
/// </summary>
public class MediationDynamicConfig
{
    public Func<int> IronSourceVariant = () => MediationConstants.EXP_VAR_CONTROL;
    public Func<int> VersionCode = () => 0;
    public Func<int> UserCalendarDay = () => 0;
    public Func<bool> IsFirstSessionOfDay = () => false;
    public Func<bool> IsTablet = () => false;

    public EarlyCohortDynamicConfig EarlyCohortDynamicConfig;
    public PriceCeilingDynamicConfig PriceCeilingDynamicConfig;
    public AmazonAdNetworkDynamicConfig AmazonAdNetworkDynamicConfig;
    public AdTypeInitializationDynamicConfig AdTypeInitializationDynamicConfig;
}
