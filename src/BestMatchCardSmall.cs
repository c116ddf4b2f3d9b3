/*
 * Small list card for one suggested opponent. Init shows the picture and first name, or hides the
 * whole card when given null, and a tap starts a game against the stored opponent. The game type
 * follows the profile: BOT for a bot profile and REAL otherwise.
 */
using WELREREN;
using UnityEngine;

/// <summary>
/// Small card of a suggested opponent in the best match lists; a tap starts a game against them.
/// </summary>
public class BestMatchCardSmall : MonoBehaviour
{
    private const string TRACK_SOURCE = "best_match";
    private const string TRACK_DESTINATION = "main";

    [SerializeField] private ProfileImage _profileImage;
    [SerializeField] private WELRERENText _nameText;

    private ProfileData _oppProfileData;

    public void Init(ProfileData oppProfileData)
    {
        _oppProfileData = oppProfileData;
        // Null hides the card so an empty list slot shows nothing; the same null check in
        // CardClicked covers a tap before Init.
        if (_oppProfileData == null)
        {
            gameObject.SetActive(false);
            return;
        }

        if (_profileImage != null)
        {
            _profileImage.Setup(_oppProfileData, false);
        }
        if (_nameText != null)
        {
            _nameText.text = Util.GetFirstName(_oppProfileData.Name);
        }
    }

    public void CardClicked()
    {
        if (_oppProfileData == null)
        {
            return;
        }
        SoundController.instance.PlayTapSound();
        MultiPlayerGame.GameType gameType = _oppProfileData.IsBot ? MultiPlayerGame.GameType.BOT : MultiPlayerGame.GameType.REAL;
        string typeOfFriend = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(_oppProfileData.RefId);
        MultiPlayerGame.CreateNewGame(_oppProfileData, gameType, MultiPlayerGame.BotGameType.NONE, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false, TRACK_SOURCE, TRACK_DESTINATION, typeOfFriend);
    }
}
