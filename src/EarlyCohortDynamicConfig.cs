using System;

/// <summary>
/// Callbacks that supply the early-cohort enabled state and runtime string on demand.
/// </summary>
public class EarlyCohortDynamicConfig
{
    public Func<bool> IsEarlyCohortEnabled;
    public Func<string> EarlyCohortRuntimeVal;
}
