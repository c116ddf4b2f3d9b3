/// <summary>
/// Section of the friend search a card belongs to.
/// </summary>
public enum SearchFriendCardType
{
    FriendSection,
    AddFriendSection,
    RecommendedSection
}
