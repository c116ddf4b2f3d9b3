/// <summary>
/// Where a profile made from a push notification comes from: a player met through a feature
/// challenge, or the studio's own network.
/// </summary>
public enum SocialNetwork
{
    None = 0,
    FeatureChallenges = 1,
    ObsaRio = 2,
}
