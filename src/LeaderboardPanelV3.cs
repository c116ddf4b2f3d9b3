/*
 * Fills one leaderboard row from a sync id, score and position, and, for the local player's own
 * row, sets up either a booster purchase section or the result-popup styling. Init stores its
 * inputs and derives a rank tier and reward through LeaderboardPlayerRankHelperV3. It then runs
 * the profile, score, rank-badge and reward setup in turn, and only the own row goes on to the
 * result-popup or booster steps. Buying a booster charges coins, plays a short DOTween timeline
 * and then raises the static BoosterButton event, which each subscribed own-row panel answers by
 * re-running Init. The public Play…ForResultPopup methods return DOTween sequences for a caller to
 * run; the longest of them also triggers shine effects and a staggered star coroutine.
 */
using System.Text;
using System.Collections;
using Coffee.UIExtensions;
using static PSAssetLoader;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.UI.Extensions;

public class LeaderboardPanelV3 : MonoBehaviour
{
    private const int MAX_RANK_TO_SHOW_RANK_BADGE = 3;

    private const string BOOSTER_ACTIVE_TEXT = "Booster is active. Keep playing!";
    /// <summary>
    /// %BOOSTER_GAME% is a placeholder that SetupBoosterText replaces with the boosted-game count
    /// from the pricing map; with a count of 5 the visible tail reads "in next 5 games". The size
    /// and sprite tags are rich-text markup that is kept as is.
    /// </summary>
    private const string BOOSTER_INACTIVE_TEXT = "Get +1<size=200%><sprite=3></size>in next %BOOSTER_GAME% games";
    private const string LEADERBOARD_ENDED_TEXT = "Leaderboard has ended! Gear up for the next one.";

    /// <summary>
    /// Gold, silver and bronze each have a top and a bottom palette entry. SetupRankHolder gives
    /// them to the outer gradient in top-then-bottom order and to the inner gradient reversed, so
    /// the two circles shade in opposite directions.
    /// </summary>
    private static WELRERENColorInPalette GOLD_COLOR_OUTER_CIRCLE_TOP =
        new WELRERENColorInPalette(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._28);

    private static WELRERENColorInPalette GOLD_COLOR_OUTER_CIRCLE_BOTTOM =
        new WELRERENColorInPalette(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._29);

    private static WELRERENColorInPalette SILVER_COLOR_OUTER_CIRCLE_TOP =
        new WELRERENColorInPalette(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._30);

    private static WELRERENColorInPalette SILVER_COLOR_OUTER_CIRCLE_BOTTOM =
        new WELRERENColorInPalette(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._31);

    private static WELRERENColorInPalette BRONZE_COLOR_OUTER_CIRCLE_TOP =
        new WELRERENColorInPalette(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._32);

    private static WELRERENColorInPalette BRONZE_COLOR_OUTER_CIRCLE_BOTTOM =
        new WELRERENColorInPalette(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._33);

    /// <summary>
    /// In SetupRankHolder, tiers 1 and 3 use FIRST_RANK_TEXT_COLOR, tier 2 uses
    /// SECOND_RANK_TEXT_COLOR, and every other rank uses NORMAL_RANK_TEXT_COLOR.
    /// </summary>
    private static WELRERENColorInPalette FIRST_RANK_TEXT_COLOR =
        new WELRERENColorInPalette(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._22);

    private static WELRERENColorInPalette SECOND_RANK_TEXT_COLOR =
        new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._14);

    private static WELRERENColorInPalette NORMAL_RANK_TEXT_COLOR =
        new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._1);


    #region SERIALIZED FIELDS

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private ProfileImage _profileImage;

    [SerializeField]
    private WELRERENText _lbScoreText;

    [SerializeField]
    private WELRERENText _lbRankText;

    [SerializeField]
    private WELRERENGradient _rankHolderOuterCircleWelreRenGradient;

    [SerializeField]
    private WELRERENGradient _rankHolderInnerCircleWelreRenGradient;

    [SerializeField]
    private WELRERENImage _rankHolderOuterCircleImage;

    [SerializeField]
    private WELRERENImage _rankHolderInnerCirlceImage;

    [SerializeField]
    private WELRERENImage _rewardImage;

    [SerializeField]
    private WELRERENText _rewardValueText;


    [Space]
    [Header("BOOSTER SECTION REFERENCES")]
    [SerializeField]
    private WELRERENText _boosterInactiveText;

    [SerializeField]
    private WELRERENText _boosterActiveText;

    [SerializeField]
    private JewelNotif _jewelNotif;

    [SerializeField]
    private GameObject _boosterInactive;

    [SerializeField]
    private GameObject _boosterActive;

    [SerializeField]
    private CanvasGroup _boosterInactiveCanvasGroup;

    [SerializeField]
    private CanvasGroup _boosterActiveCanvasGroup;

    [SerializeField]
    private WELRERENText _boosterBuyValueText;

    [SerializeField]
    private RectTransform _boosterInactiveRt;

    [SerializeField]
    private CanvasGroup _boosterButtonTextCanvasGroup;


    [Space]
    [Header("STICKY PANEL REFERENCES")]
    [SerializeField]
    private PSTrueShadow _psTrueShadow;

    [Space]
    [Header("RESULT POPUP PANEL REFERENCES")]
    [SerializeField]
    private WELRERENImage _ribbon;

    [SerializeField]
    private RectTransform _rankHolderRt;

    [SerializeField]
    private UIShiny _ribbonUiShiny;

    [SerializeField]
    private UIShiny _panelUiShiny;

    [SerializeField]
    private WELRERENImage _panelImageColor;

    [SerializeField]
    private Outline _panelOutline;

    /// <summary>
    /// PlayStarAnimation sets these stars to zero scale and grows them back one by one; the scales
    /// they have when it starts are the target sizes.
    /// </summary>
    [SerializeField]
    private RectTransform[] _starsRtArr;

    [SerializeField]
    private GameObject _starObj;

    [SerializeField]
    private GameObject _pseudoBlurrImage;

    [SerializeField]
    private WELRERENGradient _pseudoBlurrWelreRenGradient;

    [SerializeField]
    private WELRERENImage _gemsContainerImage;
    
    #endregion

    /// <summary>
    /// Exposed unchanged through RewardTransform; nothing else in this class reads it.
    /// </summary>
    [SerializeField]
        private Transform _claimAnimStartPosTransform;

    public PSTrueShadow PSTrueShadow => _psTrueShadow;

    public Transform RewardTransform => _claimAnimStartPosTransform;
    
    
    /// <summary>
    /// Inputs and derived values from the last Init call; OnBoosterButtonClicked reuses the score,
    /// position and reward flag to rebuild the row.
    /// </summary>
    private string _syncId;

    private int _playerPosInLeaderboard;

    private int _lbScore;

    private int _reward;

    private bool _showReward;

    /// <summary>
    /// True when the row's sync id equals the local user's. It gates the hiding of rank-circle
    /// images, the result-popup styling, the booster section and the event-driven re-init.
    /// </summary>
    private bool _isSelfPanel;

    private LeaderboardRankV3 _playerRank;

    private bool _isResultPanel;


    /// <summary>
    /// Holds the star scales that PlayStarAnimation captures before it zeroes them, so
    /// StarAnimation can tween each star back; it only holds valid data after that call.
    /// </summary>
    private Vector3[] _currScaleArr;

    private void Awake()
    {
        // The event is static, so OnDestroy removes this handler to keep a destroyed panel from
        // being called.
        BoosterButton.OnBoosterButtonClicked += OnBoosterButtonClicked;
    }

    /// <summary>
    /// This is the setup function. Pls call this first.
    /// </summary>
    public void Init(string syncId, int lbScore, int playerPosInLeaderboard, bool showReward, bool isResultPanel = false)
    {
        _syncId = syncId;
        _lbScore = lbScore;
        _playerPosInLeaderboard = playerPosInLeaderboard;
        _showReward = showReward;

        // Must be set before SetupRankHolder, which reads it to decide whether the circle images
        // of low ranks are hidden.
        _isSelfPanel = syncId.Equals(UserWrapper.Instance.SyncId);

        _isResultPanel = isResultPanel;

        // Rank and reward are derived before the setup calls, because SetupRankHolder and
        // SetupReward both read them.
        _playerRank = LeaderboardPlayerRankHelperV3.ConvertPlayerPosToRank(_playerPosInLeaderboard);
        _reward = LeaderboardPlayerRankHelperV3.GetPlayerRewardFromLeaderboardPosition(_playerPosInLeaderboard);

        SetupProfileImage();

        SetupLeadearboardScore();

        SetupRankHolder();

        SetupReward();

        // Rows of other players stop here, with no booster section and no result-popup styling.
        if (!_isSelfPanel) return;

        // A result-popup row returns before the booster section, so one call never sets up both.
        if (_isResultPanel)
        {
            SetupOutlineForResultPopup();
            SetupPanelColorForResultPopup();
            SetupGemContainerForResultPopup();
            return;
        }

        SetupBoosterSection();
    }

    private void SetupProfileImage()
    {
        ProfileData profileData = ProfileManager.profileManager.GetProfile(_syncId, false);
        _profileImage.Setup(profileData, false, false);
    }

    private void SetupLeadearboardScore()
    {
        _lbScoreText.text = _lbScore.ToString();
    }

    private void SetupRankHolder()
    {
        _lbRankText.text = _playerPosInLeaderboard.ToString();

        // Any rank outside the first three tiers turns off both gradients. Only the own row also
        // hides the circle images, so other rows keep plain circles behind the number.
        if (_playerRank != LeaderboardRankV3.Tier_1 && _playerRank != LeaderboardRankV3.Tier_2 &&
            _playerRank != LeaderboardRankV3.Tier_3)
        {
            _rankHolderInnerCircleWelreRenGradient.enabled = false;
            _rankHolderOuterCircleWelreRenGradient.enabled = false;

            if (_isSelfPanel)
            {
                _rankHolderInnerCirlceImage.enabled = false;
                _rankHolderOuterCircleImage.enabled = false;
            }

            _lbRankText.themedColor = NORMAL_RANK_TEXT_COLOR;
            _lbRankText.OnThemedSetup();

            return;
        }

        // Each medal tier turns both gradients back on, because an earlier Init on the same row
        // may have turned them off in the branch above. OnThemedSetup runs after the palette
        // changes so that they take effect.
        if (_playerRank == LeaderboardRankV3.Tier_1)
        {
            _rankHolderInnerCircleWelreRenGradient.enabled = true;
            _rankHolderInnerCircleWelreRenGradient.m_Color1_In_Palette = GOLD_COLOR_OUTER_CIRCLE_BOTTOM;
            _rankHolderInnerCircleWelreRenGradient.m_Color2_In_Palette = GOLD_COLOR_OUTER_CIRCLE_TOP;
            _rankHolderInnerCircleWelreRenGradient.OnThemedSetup();

            _rankHolderOuterCircleWelreRenGradient.enabled = true;
            _rankHolderOuterCircleWelreRenGradient.m_Color1_In_Palette = GOLD_COLOR_OUTER_CIRCLE_TOP;
            _rankHolderOuterCircleWelreRenGradient.m_Color2_In_Palette = GOLD_COLOR_OUTER_CIRCLE_BOTTOM;
            _rankHolderOuterCircleWelreRenGradient.OnThemedSetup();

            _lbRankText.themedColor = FIRST_RANK_TEXT_COLOR;
            _lbRankText.OnThemedSetup();

            return;
        }

        if (_playerRank == LeaderboardRankV3.Tier_2)
        {
            _rankHolderInnerCircleWelreRenGradient.enabled = true;
            _rankHolderInnerCircleWelreRenGradient.m_Color1_In_Palette = SILVER_COLOR_OUTER_CIRCLE_BOTTOM;
            _rankHolderInnerCircleWelreRenGradient.m_Color2_In_Palette = SILVER_COLOR_OUTER_CIRCLE_TOP;
            _rankHolderInnerCircleWelreRenGradient.OnThemedSetup();

            _rankHolderOuterCircleWelreRenGradient.enabled = true;
            _rankHolderOuterCircleWelreRenGradient.m_Color1_In_Palette = SILVER_COLOR_OUTER_CIRCLE_TOP;
            _rankHolderOuterCircleWelreRenGradient.m_Color2_In_Palette = SILVER_COLOR_OUTER_CIRCLE_BOTTOM;
            _rankHolderOuterCircleWelreRenGradient.OnThemedSetup();

            _lbRankText.themedColor = SECOND_RANK_TEXT_COLOR;
            _lbRankText.OnThemedSetup();

            return;
        }

        if (_playerRank == LeaderboardRankV3.Tier_3)
        {
            _rankHolderInnerCircleWelreRenGradient.enabled = true;
            _rankHolderInnerCircleWelreRenGradient.m_Color1_In_Palette = BRONZE_COLOR_OUTER_CIRCLE_BOTTOM;
            _rankHolderInnerCircleWelreRenGradient.m_Color2_In_Palette = BRONZE_COLOR_OUTER_CIRCLE_TOP;
            _rankHolderInnerCircleWelreRenGradient.OnThemedSetup();

            _rankHolderOuterCircleWelreRenGradient.enabled = true;
            _rankHolderOuterCircleWelreRenGradient.m_Color1_In_Palette = BRONZE_COLOR_OUTER_CIRCLE_TOP;
            _rankHolderOuterCircleWelreRenGradient.m_Color2_In_Palette = BRONZE_COLOR_OUTER_CIRCLE_BOTTOM;
            _rankHolderOuterCircleWelreRenGradient.OnThemedSetup();

            _lbRankText.themedColor = FIRST_RANK_TEXT_COLOR;
            _lbRankText.OnThemedSetup();

            return;
        }
    }

    private void SetupReward()
    {
        // A row not meant to show a reward, or no reward (zero or negative), hides the prize image;
        // the value text is left as it was.
        if (!_showReward || _reward <= 0)
        {
            _rewardImage.gameObject.SetActive(false);
            return;
        }

        // A null or empty sprite name for the tier hides the image, just as a missing reward does.
        string spriteName = LeaderboardPlayerRankHelperV3.GetRewardSpriteNameFromRank(_playerRank);

        if (string.IsNullOrEmpty(spriteName))
        {
            _rewardImage.gameObject.SetActive(false);
            return;
        }

        Sprite sprite = null;
        // The sprite is loaded by name with the "leaderboardv3" argument and cast to Sprite; the
        // value text is only written once the image is shown.
        _rewardImage.sprite = (Sprite)WordOnAssetLoader.LoadAsset(sprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, spriteName,
            "leaderboardv3");
        _rewardImage.gameObject.SetActive(true);

        _rewardValueText.text = _reward.ToString();
    }

    /// <summary>
    /// The text is set first, then the containers. Both this method and SetupBoosterText check the
    /// same leaderboard state in the same order, so the text and the visible container agree.
    /// </summary>
    private void SetupBoosterSection()
    {
        SetupBoosterText();

        bool isBoosterActive = LeaderBoardDataManager.Instance.IsBoosterActive();

        // During the rewards period, or after it has ended, neither container is shown. Otherwise
        // IsBoosterActive picks the active or inactive container, and the active canvas group's
        // alpha is set to match, because PlayBoosterAnimation fades that group.
        if (LeaderBoardDataManager.Instance.CurrentLeaderBoard != null &&
            (LeaderBoardDataManager.Instance.CurrentLeaderBoard.IsLeaderboardInRewardsPeriod() ||
             LeaderBoardDataManager.Instance.CurrentLeaderBoard.IsLeaderBoardRewardPeriodEnded()))
        {
            _boosterActive.SetActive(false);
            _boosterInactive.SetActive(false);
        }
        else if (isBoosterActive)
        {
            _boosterActive.SetActive(true);
            _boosterActiveCanvasGroup.alpha = 1;

            _boosterInactive.SetActive(false);
        }
        else
        {
            _boosterActive.SetActive(false);
            _boosterActiveCanvasGroup.alpha = 0;

            _boosterInactive.SetActive(true);
        }

        // With no BoosterInfo the badge shows 0 rather than being hidden.
        int boostedGames = 0;
        if (LeaderBoardDataManager.Instance.BoosterInfo != null)
        {
            boostedGames = LeaderBoardDataManager.Instance.BoosterInfo.BoostedGames;
        }

        _jewelNotif.Show(JewelNotifType.Number, boostedGames.ToString());
    }

    /// <summary>
    /// Follows the same three cases as SetupBoosterSection. In the ended case
    /// LEADERBOARD_ENDED_TEXT goes into the active text object, which is the only text left
    /// enabled.
    /// </summary>
    private void SetupBoosterText()
    {
        bool isBoosterActive = LeaderBoardDataManager.Instance.IsBoosterActive();

        //Case: When we are in the rewards period, we are not allowing to buy any booster
        if (LeaderBoardDataManager.Instance.CurrentLeaderBoard != null &&
            (LeaderBoardDataManager.Instance.CurrentLeaderBoard.IsLeaderboardInRewardsPeriod() ||
             LeaderBoardDataManager.Instance.CurrentLeaderBoard.IsLeaderBoardRewardPeriodEnded()))
        {
            _boosterActiveText.text = LEADERBOARD_ENDED_TEXT;
            _boosterActiveText.gameObject.SetActive(true);

            _boosterInactiveText.text = "";
            _boosterInactiveText.gameObject.SetActive(false);
        }
        else if (isBoosterActive)
        {
            _boosterInactiveText.text = "";
            _boosterInactiveText.gameObject.SetActive(false);

            _boosterActiveText.text = BOOSTER_ACTIVE_TEXT;
            _boosterActiveText.gameObject.SetActive(true);
        }
        else
        {
            // The pricing map is indexed 1 when the new leaderboard is enabled and 0 otherwise.
            // BoosterButtonClicked makes the same choice for the charge, so the price and game
            // count shown match what is spent.
            StringBuilder boosterInactiveText = new StringBuilder(BOOSTER_INACTIVE_TEXT);
            boosterInactiveText.Replace("%BOOSTER_GAME%",
                RuntimeWrapper.NewLeaderboardBoosterPricing.boosterPricingMap[
                    LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() ? 1 : 0].boostedGames.ToString());

            _boosterInactiveText.text = boosterInactiveText.ToString();
            _boosterBuyValueText.text = RuntimeWrapper.NewLeaderboardBoosterPricing.boosterPricingMap[
                LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() ? 1 : 0].price.ToString();
            _boosterInactiveText.gameObject.SetActive(true);

            _boosterActiveText.text = "";
            _boosterActiveText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Entry point for the buy button. If there are enough coins, it purchases the booster,
    /// subtracts the coins, tells the coin display to refresh and plays the animation, in that
    /// order. If there are too few, it opens the store instead and charges nothing.
    /// </summary>
    public void BoosterButtonClicked()
    {
        Track.TrackCounter("main", "footer", "leaderboard", "booster", "", "", "coins");

        // Id = 1 in RemoteConfig is set to New LeaderBoard pricing
        int boosterCharge = RuntimeWrapper.NewLeaderboardBoosterPricing.boosterPricingMap[
            LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() ? 1 : 0].price;

        // Equality is enough: with a price of 50 and exactly 50 coins, the purchase goes ahead and
        // leaves 0.
        if (Economy.Instance.TotalCoins >= boosterCharge)
        {
            LeaderBoardDataManager.Instance.PurchaseBooster(Booster.BoosterType.PLUS_1_GEM);

            Economy.Instance.SubtractCoins(boosterCharge, "spend", "booster", "", "");

            CoinsCounter.RaiseOnRefreshEconomy(false);

            PlayBoosterAnimation();
        }
        else
        {
            UIController.instance.ShowStoreScreen(false, "ooc");
        }
    }

    /// <summary>
    /// Every step sits on one timeline at an absolute time. At 0 the texts and badge refresh and
    /// the active container switches on. The inactive container fades over 0.15 s while its
    /// RectTransform resizes to 128 by 128, and the button text vanishes in 0.01 s. The active
    /// group fades in from 0.04 s to 0.14 s, and at 0.5 s the final state is fixed and the event is
    /// raised.
    /// </summary>
    private void PlayBoosterAnimation()
    {
        Sequence sequence = DOTween.Sequence();

        //Step 1: Update the btn text
        sequence.InsertCallback(0, () =>
        {
            SetupBoosterText();

            int boostedGames = 0;
            if (LeaderBoardDataManager.Instance.BoosterInfo != null)
            {
                boostedGames = LeaderBoardDataManager.Instance.BoosterInfo.BoostedGames;
            }

            _jewelNotif.Show(JewelNotifType.Number, boostedGames.ToString());
        });

        sequence.Insert(0, _boosterInactiveCanvasGroup.DOFade(0, 0.15f));

        sequence.Insert(0, _boosterButtonTextCanvasGroup.DOFade(0, 0.01f));

        sequence.Insert(0, _boosterInactiveRt.DOSizeDelta(new Vector2(128, 128), 0.15f).SetEase(Ease.OutQuad));

        //Step 2: Show _boosterActive obj
        sequence.InsertCallback(0, () => _boosterActive.SetActive(true));

        sequence.Insert(0.04f, _boosterActiveCanvasGroup.DOFade(1, 0.1f));

        // The event is raised last, so this own-row panel re-runs Init through
        // OnBoosterButtonClicked. That rebuilds the booster section from the data manager after
        // the tweens have finished.
        sequence.InsertCallback(0.5f, () =>
        {
            _boosterInactive.SetActive(false);
            _boosterActive.SetActive(true);
            
            _jewelNotif.Show(JewelNotifType.Number, LeaderBoardDataManager.Instance.BoosterInfo.BoostedGames.ToString());

            BoosterButton.RaiseOnBoosterButtonClicked();
        });
    }


    /// <summary>
    /// Rows of other players ignore the event. The re-init leaves out isResultPanel, so it always
    /// uses the default of false and rebuilds the booster section rather than the result-popup
    /// styling.
    /// </summary>
    private void OnBoosterButtonClicked()
    {
        if (!_isSelfPanel) return;

        Init(UserWrapper.Instance.SyncId, _lbScore, _playerPosInLeaderboard, _showReward);
    }

    /// <summary>
    /// Gives this row its own Canvas with override sorting at order 1, instead of drawing in
    /// hierarchy order with its siblings.
    /// </summary>
    private void AddCanvas()
    {
        Canvas canvas = gameObject.AddComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingOrder = 1;
    }

    /// <summary>
    /// The row's scale goes to 1.2 by 0.16 s, 1.3 by 0.36 s, back to 1.2 by 0.46 s, and settles at
    /// 1.21 at 0.61 s. From 0.56 s the ribbon appears and fills over 0.2 s with a 3% scale bump.
    /// The rank holder grows to 1.3 by 0.81 s, dips to 0.8 by 0.91 s and returns to its size at
    /// 0.99 s. The ribbon shine and the stars start at 1.2 s and the panel shine at 1.6 s.
    /// </summary>
    public Sequence PlayRankAnimationForResultPopup()
    {
        AddCanvas();

        Sequence animSequence = DOTween.Sequence();

        // Scales are multiples of the scale read here, so a second call on a row that is still
        // enlarged compounds: starting at 1.21, the peak becomes about 1.57.
        Vector3 originalScale = transform.localScale;

        animSequence.Insert(0, transform.DOScale(originalScale * 1.2f, 0.16f));
        animSequence.Insert(0.16f, transform.DOScale(originalScale * 1.3f, 0.2f));
        animSequence.Insert(0.36f, transform.DOScale(originalScale * 1.2f, 0.1f));
        animSequence.Insert(0.46f, transform.DOScale(originalScale * 1.21f, 0.15f));

        animSequence.InsertCallback(0.56f, () => _ribbon.gameObject.SetActive(true));

        animSequence.Insert(0.56f, _ribbon.DOFillAmount(1, 0.2f));

        Vector3 originalRibbonScale = _ribbon.transform.localScale;

        animSequence.Insert(0.56f, _ribbon.transform.DOScale(originalRibbonScale * 1.03f, 0.2f));
        animSequence.Insert(0.76f, _ribbon.transform.DOScale(originalRibbonScale, 0.15f));

        Vector3 originalRankHolderScale = _rankHolderRt.transform.localScale;

        animSequence.Insert(0.56f, _rankHolderRt.transform.DOScale(originalRankHolderScale * 1.3f, 0.25f));

        animSequence.Insert(0.81f, _rankHolderRt.transform.DOScale(originalRankHolderScale * 0.8f, 0.1f));

        animSequence.Insert(0.91f, _rankHolderRt.transform.DOScale(originalRankHolderScale, 0.08f));

        animSequence.InsertCallback(1.2f, PlayUiShinyOnRibbon);

        animSequence.InsertCallback(1.2f, PlayStarAnimation);

        animSequence.InsertCallback(1.6f, PlayUiShinyOnPanel);

        return animSequence;
    }

    /// <summary>
    /// The same row-scale pulse as PlayRankAnimationForResultPopup, without the ribbon, rank holder
    /// or stars; the panel shine starts at 0.61 s, as the pulse ends.
    /// </summary>
    public Sequence PlayRank23AnimationForResultPopup()
    {
        AddCanvas();

        Sequence animSequence = DOTween.Sequence();

        Vector3 originalScale = transform.localScale;

        animSequence.Insert(0, transform.DOScale(originalScale * 1.2f, 0.16f));
        animSequence.Insert(0.16f, transform.DOScale(originalScale * 1.3f, 0.2f));
        animSequence.Insert(0.36f, transform.DOScale(originalScale * 1.2f, 0.1f));
        animSequence.Insert(0.46f, transform.DOScale(originalScale * 1.21f, 0.15f));

        animSequence.InsertCallback(0.61f, PlayUiShinyOnPanel);

        return animSequence;
    }

    /// <summary>
    /// Only the row-scale pulse, which ends at 0.61 s at 1.21 times the starting scale.
    /// </summary>
    public Sequence PlayRank4AnimationForResultPopup()
    {
        AddCanvas();

        Sequence animSequence = DOTween.Sequence();

        Vector3 originalScale = transform.localScale;

        animSequence.Insert(0, transform.DOScale(originalScale * 1.2f, 0.16f));
        animSequence.Insert(0.16f, transform.DOScale(originalScale * 1.3f, 0.2f));
        animSequence.Insert(0.36f, transform.DOScale(originalScale * 1.2f, 0.1f));
        animSequence.Insert(0.46f, transform.DOScale(originalScale * 1.21f, 0.15f));

        return animSequence;
    }

    /// <summary>
    /// The shine component is enabled just before it plays, so it stays off until the timeline
    /// reaches this callback.
    /// </summary>
    private void PlayUiShinyOnRibbon()
    {
        _ribbonUiShiny.enabled = true;

        _ribbonUiShiny.Play();
    }

    private void PlayUiShinyOnPanel()
    {
        _panelUiShiny.enabled = true;

        _panelUiShiny.Play();
    }

    /// <summary>
    /// Each star's scale is saved and zeroed before the parent object is shown, so no star flashes
    /// at full size before its tween.
    /// </summary>
    private void PlayStarAnimation()
    {
        _currScaleArr = new Vector3[_starsRtArr.Length];

        for (int i = 0; i < _starsRtArr.Length; i++)
        {
            RectTransform starRt = _starsRtArr[i];
            _currScaleArr[i] = starRt.localScale;
            starRt.localScale = Constants.VECTOR3_ZERO;
        }

        _starObj.SetActive(true);

        StartCoroutine(StarAnimation());
    }

    /// <summary>
    /// Stars grow back in array order, one every 0.2 s, so with four stars the last one starts at
    /// 0.6 s. The parity of a random number picks each star's spin direction, even for +360 degrees
    /// and odd for −360. Each star then turns once every 10 s without end.
    /// </summary>
    private IEnumerator StarAnimation()
    {
        for (int i = 0; i < _starsRtArr.Length; i++)
        {
            var starRt = _starsRtArr[i];

            starRt.DOScale(_currScaleArr[i], 0.2f);

            if (PSUtil.GetRandomIntInRange(0, 100) % 2 == 0)
            {
                starRt.DOLocalRotate(new Vector3(0, 0, 360), 10, RotateMode.FastBeyond360)
                    .SetEase(Ease.Linear)
                    .SetLoops(-1);
            }
            else
            {
                starRt.DOLocalRotate(new Vector3(0, 0, -360), 10, RotateMode.FastBeyond360)
                    .SetEase(Ease.Linear)
                    .SetLoops(-1);
            }

            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// In the own row's result styling, the outline is enabled, and the panel and gem container
    /// take fixed palette entries, each applied by OnThemedSetup.
    /// </summary>
    private void SetupOutlineForResultPopup()
    {
        _panelOutline.enabled = true;
    }

    private void SetupPanelColorForResultPopup()
    {
        _panelImageColor.themedColor = new WELRERENColorInPalette(WELRERENColorType.Miscellaneous,
            WELRERENIndexInPalette._5);
        _panelImageColor.OnThemedSetup();
    }

    private void SetupGemContainerForResultPopup()
    {
        _gemsContainerImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._23);
        _gemsContainerImage.OnThemedSetup();
    }

    /// <summary>
    /// Index 3 gets a gradient from 25% to 70% alpha, index 2 one from 0% to 33%, and any other
    /// index hides the overlay. The alpha overrides are written onto the gradient's own palette
    /// entries and stay set after this call.
    /// </summary>
    public void SetupPseudoBlurrForResultPopup(int panelIndex)
    {
        if (panelIndex == 3)
        {
            _pseudoBlurrImage.SetActive(true);

            _pseudoBlurrWelreRenGradient.m_Color1_In_Palette.overrideAlphaValue = true;
            _pseudoBlurrWelreRenGradient.m_Color1_In_Palette.alphaPercent = 25;
            _pseudoBlurrWelreRenGradient.m_Color2_In_Palette.overrideAlphaValue = true;
            _pseudoBlurrWelreRenGradient.m_Color2_In_Palette.alphaPercent = 70;
            _pseudoBlurrWelreRenGradient.OnThemedSetup();
        }
        else if (panelIndex == 2)
        {
            _pseudoBlurrImage.SetActive(true);

            _pseudoBlurrWelreRenGradient.m_Color1_In_Palette.overrideAlphaValue = true;
            _pseudoBlurrWelreRenGradient.m_Color1_In_Palette.alphaPercent = 0;
            _pseudoBlurrWelreRenGradient.m_Color2_In_Palette.overrideAlphaValue = true;
            _pseudoBlurrWelreRenGradient.m_Color2_In_Palette.alphaPercent = 33;
            _pseudoBlurrWelreRenGradient.OnThemedSetup();
        }
        else
        {
            _pseudoBlurrImage.SetActive(false);
        }
    }

    /// <summary>
    /// Matches the subscription made in Awake.
    /// </summary>
    private void OnDestroy()
    {
        BoosterButton.OnBoosterButtonClicked -= OnBoosterButtonClicked;
    }
}
