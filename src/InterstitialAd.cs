/// <summary>
/// Interstitial unit of the direct MoPub ad manager (AdNetwork); the same unit as MopubInterstitialAd.
/// </summary>
public class InterstitialAd : MopubInterstitialAd
{
}
