/*
 * Carousel card that shows a suggested opponent's picture, first name and optional title tag, and
 * starts a real multiplayer game against them when tapped. Init accepts either a
 * BestMatchCardDataStruct, which also carries the title tag, or a bare ProfileData as the card
 * data, and stores the opponent. BestMatchCardClicked then uses that stored opponent, so it does
 * nothing before Init or when the data was of neither type. Missing serialized references are
 * skipped one by one, so a card without a name or title text still works.
 */
using WELREREN;
using UnityEngine;

/// <summary>
/// Carousel card that offers a new game against a suggested opponent.
/// </summary>
public class BestMatchCard : CarouselCard
{
    private const string TRACK_SOURCE = "best_match";
    private const string TRACK_DESTINATION = "main";

    [Space, Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private ProfileImage _profileImage;
    [SerializeField] private WELRERENText _nameText;
    [SerializeField] private WELRERENText _titleTagText;

    /// <summary>
    /// Protected so derived cards can reuse the opponent set by Init; null when the card data was
    /// of neither accepted type.
    /// </summary>
    protected ProfileData _oppProfileData;

    public override CarouselCardDataModel CarouselCardDataModel { get; set; }

    public void Init(CarouselCardDataModel carouselCardDataModel, int panelIndex)
    {
        CarouselCardDataModel = carouselCardDataModel;
        _panelIndex = panelIndex;

        BestMatchCardDataStruct cardData = carouselCardDataModel.CarouselData as BestMatchCardDataStruct;
        if (cardData != null)
        {
            _oppProfileData = cardData.ProfileData;
            if (_titleTagText != null)
            {
                _titleTagText.text = cardData.TitleTag;
            }
        }
        else
        {
            // A bare ProfileData, as CarouselSection stores for its best match entries, is taken
            // as is; any other type leaves the opponent null and the card without picture or name.
            _oppProfileData = carouselCardDataModel.CarouselData as ProfileData;
        }

        if (_oppProfileData != null)
        {
            if (_profileImage != null)
            {
                _profileImage.Setup(_oppProfileData, false);
            }
            if (_nameText != null)
            {
                _nameText.text = Util.GetFirstName(_oppProfileData.Name);
            }
        }

        SetupPatternSprite();
    }

    /// <summary>
    /// Starts a new game against the card's opponent.
    /// </summary>
    public virtual void BestMatchCardClicked()
    {
        if (_oppProfileData == null)
        {
            return;
        }
        SoundController.instance.PlayTapSound();
        string typeOfFriend = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(_oppProfileData.RefId);
        // Always a REAL game, even for a bot profile, while BestMatchCardSmall picks BOT for bot
        // profiles; the two constants tag where the game was started for tracking.
        MultiPlayerGame.CreateNewGame(_oppProfileData, MultiPlayerGame.GameType.REAL, MultiPlayerGame.BotGameType.NONE, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false, TRACK_SOURCE, TRACK_DESTINATION, typeOfFriend);
    }
}
