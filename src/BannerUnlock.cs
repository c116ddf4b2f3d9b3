/*
 * Wraps one int-to-int dictionary in a struct, so copies share it.
 */
using System.Collections.Generic;

public struct BannerUnlock
{
    /// <summary>
    /// Null in a default-constructed struct until assigned.
    /// </summary>
    public Dictionary<int, int> BannerUnlockValueMap;
}
