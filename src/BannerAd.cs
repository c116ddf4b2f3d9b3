/// <summary>
/// Banner unit of the direct MoPub ad manager (AdNetwork); the same unit as MopubBannerAd.
/// </summary>
public class BannerAd : MopubBannerAd
{
}
