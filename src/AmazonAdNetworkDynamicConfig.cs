/*
 * Holds caller-supplied delegates for the Amazon enabled flag and runtime string.
 */
using System;

public class AmazonAdNetworkDynamicConfig
{
    public Func<bool> IsAmazonAdNetworkEnabled;
    public Func<string> AmazonAdNetworkRuntimeVal;
}
