/*
 * Pairs two delegates that IronSourceSegmentConfig calls: an enabled check and a runtime value.
 */
using System;

public class PriceCeilingDynamicConfig
{
    public  Func<bool> IsPriceCeilingEnabled;
    public  Func<string> PriceCeilingRuntime;
}
