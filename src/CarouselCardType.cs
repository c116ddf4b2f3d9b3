/// <summary>
/// Kind of card in the home screen carousel and the more-games popup; each kind has its own prefab.
/// </summary>
public enum CarouselCardType
{
    Invite,
    Motd,
    Wotd,
    BestMatch
}
