/*
 * Shows the local player's profile: stats, win/loss bar, best word, bingo count and two profile
 * images. Initialize looks up the current user's profile, and PostShow fills each section from it,
 * or from Game.GameInstance for the best word and bingo count. Scrolling does not animate
 * directly: OnScrolled only sets request flags, and Update consumes them on the next frame. Update
 * then plays the panel tween or swaps the header sprite, while isTopPanelClamped and
 * isHeaderSpriteChanged remember which state is showing. Profile-change events refresh the fixed
 * image, and the popup-opened event releases the edit-button guard.
 */
using WELREREN;
using TMPro;
using UnityEngine;
using DG.Tweening;
using WellaLor;
using UnityEngine.UI;
using System;

public class ProfileScreen : TweenedScreen
{
    #region variables

    //*********************** REFRENCES TO GAME OBJECTS ********************

    [SerializeField]
    private LetterTileLayout highestScoringWord = null;  //Highest Scoring Word

    [SerializeField]
    private WELRERENText numberOfBingos = null;

    [SerializeField]
    private WELRERENText averageWordScore = null;

    [SerializeField]
    private WELRERENText averageGameScore = null;

    [SerializeField]
    private WELRERENText winGameCount = null;

    [SerializeField]
    private WELRERENText lostGameCount = null;

    [SerializeField]
    private WELRERENImage winnLossProgressBar = null;

    [SerializeField]
    private ProfileImage profileImageFixed = null;  //The Profile Image that is fixed inside top of scroll view

    [SerializeField]
    private ProfileImage profileImageAnimating = null;  //Profile Image that is inside the scroll view

    [SerializeField]
    private ScrollRect scrollRect = null;

    [SerializeField]
    private RectTransform animationObjectRectTransform = null;
    [SerializeField]
    private CanvasGroup animationObjectCanvasGroup = null;

    [SerializeField]
    private WELRERENImage header = null;

    [SerializeField]
    private WELRERENText joinedOn = null;

    [SerializeField]
    private WELRERENText aboutPlayer = null;

    [SerializeField]
    private GameObject scoringWordSubHeading = null;
    [SerializeField]
    private Button debugButton = null;

    [SerializeField]
    GameObject EditProfile;

    [SerializeField]
    GameObject EditPic;

    [SerializeField]
    GameObject EditImage;

    //*********************** MEMBERS ********************

    private const float scrollPositionOffset = 0.866f;  //height = 35; (1v - 35/1134)
    private const float headerSpriteScrollPosition = 0.653f; // 1v - 355/1134
    /// <summary>
    /// Requests raised by OnScrolled; Update acts on each one once and clears it, so many scroll
    /// events in one frame still cause at most one toggle.
    /// </summary>
    private bool doScrollAnimation = false;
    private bool doSpriteChange = false;
    /// <summary>
    /// True after the scroll-down animation has slid the animation object in and faded it up, false
    /// after it was slid away.
    /// </summary>
    private bool isTopPanelClamped = false;
    private bool isHeaderSpriteChanged = false;
    /// <summary>
    /// Blocks repeated taps on the edit button until EditProfilePopupV2 reports that it opened;
    /// only the V2 path sets it.
    /// </summary>
    private bool editProfileButtonClicked = false;
    /// <summary>
    /// Stays null if ProfileManager was not available in Initialize, in which case PostShow skips
    /// every section that reads it.
    /// </summary>
    private ProfileData _profileData = null;
    private const string HEADER_SPRITE_NAME = "BottomRoundedWithShadow";

    #endregion variables

    #region public methods
    /// <summary>
    /// Invoked when a parameters is to be passed to the screen before show animation
    /// </summary>
    /// <param name="parameters">Params can be any screen specific parameters to be passed from any source</param>
    /// <returns>Reference to itself</returns>
    public override BaseScreen Initialize(params object[] parameters)
    {
        if (ProfileManager.profileManager != null)
        {
            // Looked up by the signed-in user's SyncId, so this screen always shows the local
            // player rather than another profile.
            _profileData = ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId);
        }

        return base.Initialize(parameters);
    }
    protected override void Start()
    {
        base.Start();
    }

    private void OnEnable()
    {
        // Subscribed in OnEnable and removed in OnDisable, so the handlers return whenever the
        // screen is enabled again.
        GameEvents.OnProfileDataChanged += ChangeName;
        EditProfilePopupV2.OnEditProfilePopupOpened += EditProfilePopupOpened;
        base.OnEnable();
    }

    private void OnDisable()
    {
        GameEvents.OnProfileDataChanged-= ChangeName;
        EditProfilePopupV2.OnEditProfilePopupOpened -= EditProfilePopupOpened;
        base.OnDisable();
    }
    /// <summary>
    /// Should be called after everything is defined on the screen
    /// Can later be modified to be used a pre animation for a screen
    /// </summary>
    public override void PostShow()
    {
        base.PostShow();
        // Without profile data, the picture, win/loss, average and info sections keep whatever
        // they showed before, while the best word and bingo count still fill in from
        // Game.GameInstance.
        if (_profileData != null)
        {
            SetupProfilePicSection();
            SetupWinLossSection();
            SetupAverageScoreSection();
            SetupPlayerInfo();
        }
        SetupHighestScoringWord();
        SetupBingoCount();

        Track.TrackCounter("dialog", "", "", "profile", "view", "", "", "", "");

        if (debugButton != null)
        {
            // Clearing first keeps repeated PostShow calls from stacking handlers, so one click
            // creates one debug dashboard.
            debugButton.onClick.RemoveAllListeners();
            debugButton.onClick.AddListener(() => {
                WordOnAssetLoader.instance.CreateDebugDashboard();
            });
        }
    }
    #endregion

    #region Initializers

    private void Awake()
    {
        // Registered once per instance in Awake, so the scroll handler is not duplicated when the
        // screen is enabled again.
        scrollRect.onValueChanged.AddListener(OnScrolled);

        EditPic.SetActive(false);
        EditProfile.SetActive(true);
        EditImage.SetActive(true);
    }
    #endregion

    #region UPDATE

    private void Update()
    {
        // Each request simply flips the current state: if the panel is clamped, the scroll-up
        // animation plays; otherwise the scroll-down animation plays, and the flag is flipped to
        // match.
        if (doScrollAnimation)
        {
            if (isTopPanelClamped)
            {
                PlayScrollUpAnimation();
                isTopPanelClamped = false;
            }
            else if (!isTopPanelClamped)
            {
                PlayScrollDownAnimation();
                isTopPanelClamped = true;
            }

            doScrollAnimation = false;
        }

        if (doSpriteChange)
        {
            if (isHeaderSpriteChanged)
            {
                ChangeHeaderSprite(false);
                isHeaderSpriteChanged = false;
            }
            else
            {
                ChangeHeaderSprite(true);
                isHeaderSpriteChanged = true;
            }

            doSpriteChange = false;
        }

    }

    #endregion UPDATE

    #region PlayScrollAnimation

    private void PlayScrollDownAnimation()
    {
        animationObjectRectTransform.DOAnchorPosY(0,0.25f);
        animationObjectCanvasGroup.DOFade(1, 0.25f);
    }

    private void PlayScrollUpAnimation()
    {
        // Moves the object 150 units down and fades it out in 0.1s, faster than the 0.25s slide.
        animationObjectRectTransform.DOAnchorPosY(-150, 0.25f);
        animationObjectCanvasGroup.DOFade(0, 0.1f);
    }

    #endregion

    #region ChangeHeaderSprite
    private void ChangeHeaderSprite(bool addSprite)
    {
        if (addSprite)
        {
            header.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(HEADER_SPRITE_NAME,false);
        }
        else
        {
            header.sprite = null;
        }
    }
    #endregion


    #region OnScrolled

    private void OnScrolled(Vector2 normalizedPosition)
    {

        // Normalized y is 1 at the top. Scrolling to y 0.8, below 0.866, while not clamped raises
        // a request, and Update then plays the scroll-down animation. Scrolling back above 0.866
        // while clamped raises the reverse request.
        if (normalizedPosition.y < scrollPositionOffset)
        {
            if(!isTopPanelClamped)
                doScrollAnimation = true;
        }
        else
        {
            if (isTopPanelClamped)
                doScrollAnimation = true;
        }


        // This boundary uses <=, so at exactly 0.653 the header takes the rounded sprite; above
        // it, the sprite is cleared to null.
        if(normalizedPosition.y <= headerSpriteScrollPosition)
        {
            if(!isHeaderSpriteChanged)
            {
                doSpriteChange = true;
            }
        }
        else
        {
            if (isHeaderSpriteChanged)
            {
                doSpriteChange = true;
            }
        }
    }

    #endregion OnScrolled


    #region SetupPlayerInfo
    private void SetupPlayerInfo()
    {
        // The creation timestamp is formatted by PSUtil and substituted into the %date%
        // placeholder.
        joinedOn.text = "JOINED ON : %date%".Replace("%date%", PSUtil.ConvertTimestampToDateString(_profileData.Created));
        aboutPlayer.text = "Hey there! Let's get the battle started!";
    }

    #endregion

    #region ProfilePic

    /// <summary>
    /// Function to setup the profile Section of the screen
    /// </summary>
    private void SetupProfilePicSection()
    {
        profileImageFixed.Setup(_profileData, true, false);
        profileImageAnimating.Setup(_profileData, false, false);
    }
    /// <summary>
    /// No RefId check is made here, so the fixed image takes whichever profile the event carries;
    /// the animating image keeps its earlier data.
    /// </summary>
    private void ChangeName(ProfileData pd) {
        profileImageFixed.Setup(pd, true, false);
    }
    #endregion ProfilePic

    #region WinLossSection

    /// <summary>
    /// function to setup the win loss section
    /// </summary>
    private void SetupWinLossSection()
    {
        winGameCount.text = _profileData.TotalWins.ToString();
        lostGameCount.text = _profileData.TotalLosses.ToString();

        // With no games played, the bar is shown full instead of dividing by zero.
        if (_profileData.TotalWins == 0 && _profileData.TotalLosses == 0)
        {
            winnLossProgressBar.fillAmount = 1;
        }
        else
        {
            // Example: 3 wins and 1 loss give 3 / 4 = 0.75. The float casts avoid integer
            // division, which would yield 0.
            float fillAmount = (float)_profileData.TotalWins / (float)(_profileData.TotalWins + _profileData.TotalLosses);
            winnLossProgressBar.fillAmount = fillAmount;
        }
    }

    #endregion WinLossSection

    #region AverageScoreSection
    /// <summary>
    /// Function to setup hte Average Score section
    /// </summary>
    private void SetupAverageScoreSection()
    {
        averageWordScore.text = _profileData.AvgWordScore.ToString();
        averageGameScore.text = _profileData.AvgGameScore.ToString();
    }
    #endregion AverageScore

    #region HighestScoringWord

    /// <summary>
    /// function to setup the UI section for highest scoring word
    /// </summary>
    private void SetupHighestScoringWord()
    {
        if (Game.GameInstance != null)
        {
            // A best score of 0 is treated as "no best word yet", so the subheading is shown
            // instead of the tiles.
            if (Game.GameInstance.BestWordScore != 0)
            {
                string bestWord = WordListManager.GetWordForIndex(Game.GameInstance.BestWordId);
                string bestScore = Game.GameInstance.BestWordScore.ToString();
                highestScoringWord.Init(bestWord, bestScore, false);

                scoringWordSubHeading.SetActive(false);
            }
            else
            {
                scoringWordSubHeading.SetActive(true);
            }
        }
    }

    #endregion Hightest Scoring Words

    #region BingosSection

    /// <summary>
    /// Function to setup the bingo count on the screen
    /// </summary>
    private void SetupBingoCount()
    {
        if(Game.GameInstance != null)
        {
            numberOfBingos.text = Game.GameInstance.BingoGames.ToString();
        }
    }

    #endregion BingoSection

    #region Button Actions
    public void EditProfileClicked()
    {
        if (editProfileButtonClicked)
            return;

        Track.TrackCounter("dialog", "", "", "profile", "edit_profile", "", "", "", "");
        SoundController.instance.PlayTapSound();
        // In the other experiment arm, EditProfilePopupV3 opens without setting the guard, so
        // repeated taps are not blocked there.
        if (Experiments.PopupUi == 0) {
            PSScreenManager.ShowPopup<EditProfilePopupV2>();
            editProfileButtonClicked = true;
        } else {
            PSScreenManager.ShowPopup<EditProfilePopupV3>();
        }
    }
    private void EditProfilePopupOpened() {
        editProfileButtonClicked = false;
    }
    public void BackButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // The on-screen back button reuses the hardware back path, so both exits behave the same.
        HardwareBackButtonPressed();
    }

    public override void DoBeforeHide()
    {
        Track.TrackCounter("dialog", "", "", "profile", "back", "", "", "", "");
    }

    #endregion Button Actions
}
