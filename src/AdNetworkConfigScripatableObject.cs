using UnityEngine;

/// <summary>
/// Ad network settings of one platform, read by GamesAdsManager (and the older GameAdNetwork).
/// </summary>
public class AdNetworkConfigScripatableObject : ScriptableObject
{
    public IronSourceConfig IronSourceConfig;
    public MopubConfig MopubConfig;
}
