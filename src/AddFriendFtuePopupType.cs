/// <summary>
/// Lists the add-friend first-time popup kinds; None is the default, zero value.
/// </summary>
public enum AddFriendFtuePopupType
{
    None, 
    FTUEAddFriendGbOutroPopup,
    FTUEAddFriendFriendsScreenPopup,
    FTUEHomeScreenFriendsTabPopup,
    FTUEFriendsScreenRecommendedSectionPopup,
    FTUEOrganicFriendsScreenPopup,
}
