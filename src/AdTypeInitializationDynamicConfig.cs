using System;

/// <summary>
/// Callbacks that supply the ad-type initialisation enabled state and runtime string on demand.
/// </summary>
public class AdTypeInitializationDynamicConfig
{
    public Func<bool> IsAdTypeInitializationEnabled;
    public Func<string> AdTypeInitializationRuntime;
}
