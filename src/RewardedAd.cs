/// <summary>
/// Rewarded unit of the direct MoPub ad manager (AdNetwork); the same unit as MopubRewardedAd.
/// </summary>
public class RewardedAd : MopubRewardedAd
{
}
