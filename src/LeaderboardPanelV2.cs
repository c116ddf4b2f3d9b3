/*
 * Fills one leaderboard row from a sync id, a score and a position. Init stores the inputs,
 * derives the rank tier and the reward through LeaderboardPlayerRankHelperV2, then sets up the
 * profile, score, rank badge and reward in that order. Only the local player's row goes further:
 * it gets either result-popup styling or the booster section, driven by LeaderBoardDataManager
 * state. Buying a booster spends coins, plays a DOTween sequence and then raises the static
 * BoosterButton event; each subscribed panel that is the self panel reruns Init with its stored
 * values. The result-popup methods build and return scale, ribbon, shine and star sequences for
 * the caller.
 */
using DG.Tweening;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Coffee.UIExtensions;
using System.Collections;
using System.Text;

public class LeaderboardPanelV2 : MonoBehaviour
{
    /// <summary>
    /// Compared with the raw position, not the tier, in SetupReward. Position 3 gets the zero
    /// margin on the reward text and position 4 gets the 42-unit margin.
    /// </summary>
    private const int MAX_RANK_TO_SHOW_RANK_BADGE = 3;

    private const string BOOSTER_ACTIVE_TEXT = "Booster is active. Keep playing!";
    /// <summary>
    /// SetupBoosterText replaces %BOOSTER_GAME% with the boostedGames value of the selected pricing
    /// entry. The size and sprite tags are rich text left for the text component to render.
    /// </summary>
    private const string BOOSTER_INACTIVE_TEXT = "Get +1 <size=150%><sprite=0></size> in next %BOOSTER_GAME% games";
    private const string LEADERBOARD_ENDED_TEXT = "Leaderboard has ended! Gear up for the next one.";

    private readonly Vector4 MARGIN_FOR_TEXT_WITH_HIGH_RANK = Vector4.zero;
    /// <summary>
    /// Applied to the reward value text when the position is above MAX_RANK_TO_SHOW_RANK_BADGE;
    /// only its first component is non-zero.
    /// </summary>
    private readonly Vector4 MARGIN_FOR_TEXT_WITH_NORMAL_RANK = new Vector4(42f,0f,0f,0f);

    #region REFERENCES FOR GAMEOBJECTS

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

    #endregion
    
    #region REFERENCES FOR COLORS

    /// <summary>
    /// Top and bottom colors for each medal pair. SetupRankHolder gives them to the outer gradient
    /// in top-then-bottom order and to the inner gradient in reverse order.
    /// </summary>
    private static WELRERENColorInPalette GOLD_COLOR_OUTER_CIRCLE_TOP = new WELRERENColorInPalette(
        WELRERENColorType.Miscellaneous,
        WELRERENIndexInPalette._28
    );

    private static WELRERENColorInPalette GOLD_COLOR_OUTER_CIRCLE_BOTTOM = new WELRERENColorInPalette(
        WELRERENColorType.Miscellaneous,
        WELRERENIndexInPalette._29
    );

    private static WELRERENColorInPalette SILVER_COLOR_OUTER_CIRCLE_TOP = new WELRERENColorInPalette(
        WELRERENColorType.Miscellaneous,
        WELRERENIndexInPalette._30
    );

    private static WELRERENColorInPalette SILVER_COLOR_OUTER_CIRCLE_BOTTOM = new WELRERENColorInPalette(
        WELRERENColorType.Miscellaneous,
        WELRERENIndexInPalette._31
    );

    private static WELRERENColorInPalette BRONZE_COLOR_OUTER_CIRCLE_TOP = new WELRERENColorInPalette(
        WELRERENColorType.Miscellaneous,
        WELRERENIndexInPalette._32
    );

    private static WELRERENColorInPalette BRONZE_COLOR_OUTER_CIRCLE_BOTTOM = new WELRERENColorInPalette(
        WELRERENColorType.Miscellaneous,
        WELRERENIndexInPalette._33
    );

    /// <summary>
    /// Used by both the rank text and the reward text for tiers 1 and 3.
    /// </summary>
    private static WELRERENColorInPalette FIRST_RANK_TEXT_COLOR = new WELRERENColorInPalette(
        WELRERENColorType.Miscellaneous,
        WELRERENIndexInPalette._22
    );

    private static WELRERENColorInPalette SECOND_RANK_TEXT_COLOR = new WELRERENColorInPalette(
        WELRERENColorType.Neutrals,
        WELRERENIndexInPalette._14
    );

    private static WELRERENColorInPalette NORMAL_RANK_TEXT_COLOR = new WELRERENColorInPalette(
        WELRERENColorType.Neutrals,
        WELRERENIndexInPalette._1
    );

    /// <summary>
    /// Reward text color for any row whose tier is outside the first three.
    /// </summary>
    private static WELRERENColorInPalette WHITE_COLOR = new WELRERENColorInPalette
        (
        WELRERENColorType.Neutrals,
        WELRERENIndexInPalette._10
        );
    #endregion

    #region BOOSTER SECTION REFERENCE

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
    #endregion

    #region REFERENCES FOR STICKY PANEL

    [Space]
    [Header("STICKY PANEL REFERENCES")]
    [SerializeField]
    private PSTrueShadow _psTrueShadow;

    #endregion

    #region REFERENCES FOR RESULT PANEL
    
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

    [SerializeField]
    private Transform _claimAnimStartPosTransform;
    #endregion

    public PSTrueShadow PSTrueShadow
    {
        get { return _psTrueShadow; }
    }

    /// <summary>
    /// Returns the claim-animation start transform, not the reward image, so callers place their
    /// claim effect from that point.
    /// </summary>
    public Transform RewardTransform
    {
        get { return _claimAnimStartPosTransform; }
    }

    // INTERNAL VARIABLE USED FOR PANEL

    private string _syncId;
    /// <summary>
    /// Set by Init and reused by OnBoosterButtonClicked to rebuild the row. The rank and reward are
    /// derived again from the position on each Init call.
    /// </summary>
    private int _playerPosInLeaderboard;
    private int _lbScore;
    private int _reward;
    private bool _showReward;
    private bool _isSelfPanel;
    private LeaderboardRankV2 _playerRank;

    /// <summary>
    /// Holds the star scales that PlayStarAnimation captures before zeroing the stars.
    /// StarAnimation reads them, index-aligned with _starsRtArr, to grow each star back.
    /// </summary>
    private Vector3[] _currScaleArr;

    #region  BOOSTER METHODS

    private void Awake()
    {
        // The event is static, so this panel hears booster purchases made from any panel. The
        // matching removal in OnDestroy keeps the event from reaching a destroyed panel.
        BoosterButton.OnBoosterButtonClicked += OnBoosterButtonClicked;
    }

    #endregion

    #region METHODS TO SETUP ENTIRE PANEL BASED ON SYNCID

    /// <summary>
    /// Can be called again on the same row to refresh it. Each setup step reads the fields assigned
    /// first, so those assignments must stay ahead of the setup calls. UserWrapper.Instance must be
    /// available.
    /// </summary>
    public void Init(
        string syncId, int lbScore,
        int playerPosInLeaderboard, bool showReward,
        bool isResultPanel = false
        )
    {
        _syncId = syncId;
        _lbScore = lbScore;
        _playerPosInLeaderboard = playerPosInLeaderboard;
        _showReward = showReward;
        // syncId must not be null, since Equals is called on it. Only a row whose id matches the
        // current user counts as the self panel.
        _isSelfPanel = syncId.Equals(UserWrapper.Instance.SyncId);

        // The rank and reward must be computed before SetupRankHolder and SetupReward, which
        // branch on them.
        _playerRank = LeaderboardPlayerRankHelperV2.ConvertPlayerPosToRank(_playerPosInLeaderboard);
        _reward = LeaderboardPlayerRankHelperV2.GetPlayerRewardFromLeaderboardPosition(_playerPosInLeaderboard);

        SetupProfileImage();
        SetupLeadearboardScore();
        SetupRankHolder();
        SetupReward();

        // Rows for other players skip both branches, so their booster and result-popup objects are
        // left as they are. A self panel gets the booster section only outside the result popup.
        if (_isSelfPanel) {
            if (isResultPanel) {
                SetupOutlineForResultPopup();
                SetupPanelColorForResultPopup();
                SetupGemContainerForResultPopup();
            }
            else {
                SetupBoosterSection();
            }
        }
    }

    #endregion

    #region METHODS TO SETUP VARIOUS PARTS OF PANEL

    private void SetupProfileImage()
    {
        ProfileData profileData = ProfileManager.profileManager.GetProfile(_syncId, false);
        _profileImage.Setup(profileData, false, false);
    }

    private void SetupLeadearboardScore()
    {
        _lbScoreText.text = _lbScore.ToString();
    }

    /// <summary>
    /// The rank text always shows the raw position. The color and gradients depend on the tier
    /// derived from that position.
    /// </summary>
    private void SetupRankHolder()
    {
        _lbRankText.text = _playerPosInLeaderboard.ToString();

        if (
            _playerRank != LeaderboardRankV2.Tier_1
            && _playerRank != LeaderboardRankV2.Tier_2
            && _playerRank != LeaderboardRankV2.Tier_3
            )
        {
            // Any tier outside the first three turns both gradients off. The circle images
            // themselves are hidden only on the self panel.
            _rankHolderInnerCircleWelreRenGradient.enabled = false;
            _rankHolderOuterCircleWelreRenGradient.enabled = false;

            if (_isSelfPanel) {
                _rankHolderInnerCirlceImage.enabled = false;
                _rankHolderOuterCircleImage.enabled = false;
            }

            _lbRankText.themedColor = NORMAL_RANK_TEXT_COLOR;
            _lbRankText.OnThemedSetup();

            return;
        }

        if (_playerRank == LeaderboardRankV2.Tier_1)
        {
            // Each medal branch re-enables the gradients because an earlier Init on the same row
            // may have turned them off for a lower tier.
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
        }
        else if (_playerRank == LeaderboardRankV2.Tier_2)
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
        }
        else if (_playerRank == LeaderboardRankV2.Tier_3)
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
        }
    }

    /// <summary>
    /// The reward image and text are shown only for a positive reward whose tier maps to a sprite
    /// name.
    /// </summary>
    private void SetupReward()
    {
        // A row not meant to show a reward, or a zero or negative reward, hides the reward image and
        // skips the text setup entirely.
        if (!_showReward || _reward <= 0)
        {
            _rewardImage.gameObject.SetActive(false);
            return;
        }

        string spriteName = LeaderboardPlayerRankHelperV2.GetRewardSpriteNameFromRank(_playerRank);

        // A null or empty sprite name means the tier has no reward sprite, so the row hides the
        // reward the same way a zero reward does.
        if (string.IsNullOrEmpty(spriteName))
        {
            _rewardImage.gameObject.SetActive(false);
            return;
        }

        Sprite tempSprite = null;

        // Loads the sprite by name from the leaderboardv2 group through WordOnAssetLoader and
        // casts the result to Sprite.
        _rewardImage.sprite = (Sprite)WordOnAssetLoader.LoadAsset
            (
            tempSprite,
            PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, 
            spriteName, 
            "leaderboardv2",
            true
            );

        _rewardImage.gameObject.SetActive(true);

        _rewardValueText.text = _reward.ToString();

        // The text color follows the rank text. Tiers 1 and 3 share the first-rank color, tier 2
        // uses the second-rank color, and every other tier uses white.
        if (_playerRank == LeaderboardRankV2.Tier_1 || _playerRank == LeaderboardRankV2.Tier_3)
        {
            _rewardValueText.themedColor = FIRST_RANK_TEXT_COLOR;
        }
        else if (_playerRank == LeaderboardRankV2.Tier_2)
        {
            _rewardValueText.themedColor = SECOND_RANK_TEXT_COLOR;
        }
        else
        {
            _rewardValueText.themedColor = WHITE_COLOR;
        }

        _rewardValueText.OnThemedSetup();
  
        if (_playerPosInLeaderboard <= MAX_RANK_TO_SHOW_RANK_BADGE)
        {
            _rewardValueText.margin = MARGIN_FOR_TEXT_WITH_HIGH_RANK;
        }
        else
        {
            _rewardValueText.margin = MARGIN_FOR_TEXT_WITH_NORMAL_RANK;
        }

    }

    /// <summary>
    /// Three states with a fixed priority: a reward period, running or ended, hides both booster
    /// objects even when a booster is active. Otherwise the active or inactive object is shown.
    /// SetupBoosterText checks the same conditions in the same order, so the text and the visible
    /// object agree.
    /// </summary>
    private void SetupBoosterSection()
    {
        SetupBoosterText();

        bool isBoosterACtive = LeaderBoardDataManager.Instance.IsBoosterActive();

        if (LeaderBoardDataManager.Instance.CurrentLeaderBoard != null &&
           (LeaderBoardDataManager.Instance.CurrentLeaderBoard.IsLeaderboardInRewardsPeriod() ||
               LeaderBoardDataManager.Instance.CurrentLeaderBoard.IsLeaderBoardRewardPeriodEnded()))
        {
            _boosterActive.SetActive(false);
            _boosterInactive.SetActive(false);
        } else if(isBoosterACtive)
        {
            _boosterActive.SetActive(true);
            _boosterActiveCanvasGroup.alpha = 1f;

            _boosterInactive.SetActive(false);
        } else
        {
            _boosterActive.SetActive(false);
            // Setting the active group's alpha to zero gives PlayBoosterAnimation a transparent
            // start for its fade-in.
            _boosterActiveCanvasGroup.alpha = 0f;

            _boosterInactive.SetActive(true);
        }      

        // A missing BoosterInfo shows a count of 0 rather than skipping the notification.
        int currentBoostedAmount = 0;
        if (LeaderBoardDataManager.Instance.BoosterInfo != null) { 
            currentBoostedAmount = LeaderBoardDataManager.Instance.BoosterInfo.BoostedGames;
        }

        _jewelNotif.Show(JewelNotifType.Number, currentBoostedAmount.ToString());
    }

    private void SetupBoosterText()
    {
        bool isBoosterACtive = LeaderBoardDataManager.Instance.IsBoosterActive();

        if (LeaderBoardDataManager.Instance.CurrentLeaderBoard != null &&
            (LeaderBoardDataManager.Instance.CurrentLeaderBoard.IsLeaderboardInRewardsPeriod() ||
                LeaderBoardDataManager.Instance.CurrentLeaderBoard.IsLeaderBoardRewardPeriodEnded()))
        {
            _boosterActiveText.text = LEADERBOARD_ENDED_TEXT;
            _boosterActiveText.gameObject.SetActive(true);

            _boosterInactiveText.text = "";
            _boosterInactiveText.gameObject.SetActive(false);
        }
        else if (isBoosterACtive)
        {
            _boosterInactiveText.text = "";
            _boosterInactiveText.gameObject.SetActive(false);

            _boosterActiveText.text = BOOSTER_ACTIVE_TEXT;
            _boosterActiveText.gameObject.SetActive(true);
        }
        else
        {
            // The pricing map index is 1 when the new leaderboard is enabled and 0 otherwise.
            // BoosterButtonClicked uses the same index, so the displayed games and price match
            // what is charged. If entry 0 held boostedGames 5, the text would read "...in next 5
            // games".
            StringBuilder sb = new StringBuilder(BOOSTER_INACTIVE_TEXT);
            sb.Replace(
                "%BOOSTER_GAME%",
                RuntimeWrapper.NewLeaderboardBoosterPricing
                .boosterPricingMap[LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() ? 1 : 0]
                .boostedGames.ToString()
                );

            _boosterInactiveText.text = sb.ToString();           
            _boosterBuyValueText.text = RuntimeWrapper.NewLeaderboardBoosterPricing.boosterPricingMap[
                LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() ? 1 : 0
            ].price.ToString();
            _boosterInactiveText.gameObject.SetActive(true);

            _boosterActiveText.text = "";
            _boosterActiveText.gameObject.SetActive(false);

        }
    }

    /// <summary>
    /// The tracking call runs before the coin check, so it fires whether or not the purchase goes
    /// ahead.
    /// </summary>
    public void BoosterButtonClicked()
    {
        Track.TrackCounter("main", "footer", "leaderboard", "booster", "", "", "coins", "", "");

        int price = RuntimeWrapper.NewLeaderboardBoosterPricing
            .boosterPricingMap[LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled() ? 1 : 0]
            .price;

        // Exactly enough coins is enough; with a price of 100, a balance of 100 buys the booster
        // and leaves 0.
        if (Economy.Instance.TotalCoins >= price)
        {
            // The purchase is recorded, the coins are deducted and the counter is refreshed before
            // the animation starts, so the animation's first callback already reads the updated
            // booster data.
            LeaderBoardDataManager.Instance.PurchaseBooster(Booster.BoosterType.PLUS_1_GEM, false);
            Economy.Instance.SubtractCoins(price, "spend", "booster", "", "");
            CoinsCounter.RaiseOnRefreshEconomy(false, -1);
            PlayBoosterAnimation();
        }
        else
        {
            // Without enough coins, the store screen opens and no booster state changes.
            UIController.instance.ShowStoreScreen(false, "ooc");
        }
    }

    /// <summary>
    /// At time 0, the text and count refresh, the inactive group fades out over 0.15s, the button
    /// text fades in 0.01s, the inactive rect resizes to 128×128 and the active object turns on. At
    /// 0.04s the active group fades in, finishing at 0.14s. At 0.5s the inactive object is hidden
    /// and the event is raised.
    /// </summary>
    private void PlayBoosterAnimation()
    {
        Sequence seq = DOTween.Sequence();

        seq.InsertCallback(0f, () => {
            SetupBoosterText();

            int currentBoostedAmount = 0;
            if (LeaderBoardDataManager.Instance.BoosterInfo != null)
            {
                currentBoostedAmount = LeaderBoardDataManager.Instance.BoosterInfo.BoostedGames;
            }

            _jewelNotif.Show(JewelNotifType.Number, currentBoostedAmount.ToString());
        });
        seq.Insert(0f, _boosterInactiveCanvasGroup.DOFade(0f, 0.15f));
        seq.Insert(0f, _boosterButtonTextCanvasGroup.DOFade(0f, 0.01f));
        seq.Insert(0f, _boosterInactiveRt.DOSizeDelta(new Vector2(128f, 128f), 0.15f).SetEase(Ease.OutQuad));
        seq.InsertCallback(0f, () => _boosterActive.SetActive(true));
        seq.Insert(0.04f, _boosterActiveCanvasGroup.DOFade(1f, 0.1f));

        seq.InsertCallback(0.5f, () =>
        {
            _boosterInactive.SetActive(false);
            _boosterActive.SetActive(true);
            _jewelNotif.Show(JewelNotifType.Number, LeaderBoardDataManager.Instance.BoosterInfo.BoostedGames.ToString());


            // The event is raised last, so self panels, this one included, rerun Init only after
            // the visual swap. On rebuild, SetupBoosterSection sets the active alpha back to 1
            // when the booster is active.
            BoosterButton.RaiseOnBoosterButtonClicked();

        });
    }

    /**
     * ==========
     * Called when someone clicks on the Booster button.
     * Hence, it is needed to update Leaderboard Panels
     * ==========
     * 
     */
    private void OnBoosterButtonClicked() {
        // Rebuilds with the current user's id and the stored score and position, always as a
        // non-result row, so the booster section is set up again.
        if (_isSelfPanel) {
            Init(
                UserWrapper.Instance.SyncId,
                _lbScore,
                _playerPosInLeaderboard,
                _showReward,
                isResultPanel: false
            );
        }
    }

    #endregion

    #region METHODS FOR ANIMATION FOR RESULT PANEL

    /// <summary>
    /// The panel pulses to 1.2, 1.3, 1.2 and then 1.21 times its scale, ending at 0.61s. From 0.56s
    /// the ribbon fills and the rank holder pops to 1.3, dips to 0.8 and settles back by 0.99s. The
    /// ribbon shine and stars start at 1.2s and the panel shine at 1.6s.
    /// </summary>
    public Sequence PlayRankAnimationForResultPopup() {

        // The added canvas overrides sorting with order 1, so the enlarged row draws above its
        // siblings.
        AddCanvas();

        Sequence seq = DOTween.Sequence();
        // The scale is read when the method is called. A second call on a row already at 1.21
        // would end at 1.21 × 1.21 = 1.4641.
        Vector3 scaleOrigin  = transform.localScale;

        seq.Insert(0f, transform.DOScale(scaleOrigin * 1.2f, 0.16f));
        seq.Insert(0.16f, transform.DOScale(scaleOrigin * 1.3f, 0.2f));
        seq.Insert(0.36f, transform.DOScale(scaleOrigin *1.2f, 0.1f));
        seq.Insert(0.46f, transform.DOScale(scaleOrigin* 1.21f, 0.15f));

        seq.InsertCallback(0.56f, () =>
        {
            // The ribbon is activated in the same instant its fill and scale tweens begin, so it
            // appears as it starts filling.
            _ribbon.gameObject.SetActive(true);
        });
        seq.Insert(0.56f, _ribbon.DOFillAmount(1f, 0.2f));
        Vector3 scaleOriginForRibbon = _ribbon.transform.localScale;
        seq.Insert(0.56f, _ribbon.transform.DOScale(scaleOriginForRibbon * 1.03f, 0.2f));
        seq.Insert(0.76f, _ribbon.transform.DOScale(scaleOriginForRibbon, 0.15f));

        Vector3 scaleOriginForRankHolderRt = _rankHolderRt.transform.localScale;
        seq.Insert(0.56f, _rankHolderRt.transform.DOScale(scaleOriginForRankHolderRt * 1.3f, 0.25f));
        seq.Insert(0.81f, _rankHolderRt.transform.DOScale(scaleOriginForRankHolderRt * 0.8f, 0.1f));
        seq.Insert(0.91f, _rankHolderRt.transform.DOScale(scaleOriginForRankHolderRt, 0.08f));

        seq.InsertCallback(1.2f, PlayUiShinyOnRibbon);

        seq.InsertCallback(1.2f, PlayStarAnimation);
        seq.InsertCallback(1.6f, PlayUiShinyOnPanel);

        return seq;
    }

    private void PlayStarAnimation()
    {

        // Each star's scale is stored and then set to zero before the parent object is activated,
        // so the stars don't appear at full size before growing.
        _currScaleArr = new Vector3[_starsRtArr.Length];

        for(int i=0; i < _starsRtArr.Length; i++)
        {
            RectTransform starRt = _starsRtArr[i];
            _currScaleArr[i] = starRt.localScale;

            starRt.localScale = Constants.VECTOR3_ZERO;
        }

        _starObj.SetActive(true);

        StartCoroutine(StarAnimation());
    }

    /// <summary>
    /// Each star grows back to its stored scale over 0.2s and then spins endlessly, one full turn
    /// every 10s at linear speed. The next star starts 0.2s later, so n stars take n × 0.2s to all
    /// appear.
    /// </summary>
    IEnumerator StarAnimation()
    {
        for(int i=0; i < _starsRtArr.Length; i++)
        {
            RectTransform starRt = _starsRtArr[i];

            starRt.DOScale(_currScaleArr[i], 0.2f);

            // The parity of a random integer picks whether each star spins clockwise or
            // counterclockwise.
            if(PSUtil.GetRandomIntInRange(0,100) % 2 == 0)
            {
                starRt.DOLocalRotate(new Vector3(0f, 0f, 360f), 10f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
            }
            else
            {
                starRt.DOLocalRotate(new Vector3(0f, 0f, -360f), 10f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
            }

            yield return new WaitForSeconds(0.2f);
        }

    }

    /// <summary>
    /// Uses the same panel pulse as the top-rank animation and starts the panel shine at 0.61s,
    /// when the pulse ends. It has no ribbon, rank-holder pop or stars.
    /// </summary>
    public Sequence PlayRank23AnimationForResultPopup()
    {

        AddCanvas();

        Sequence seq = DOTween.Sequence();
        Vector3 scaleOrigin = transform.localScale;

        seq.Insert(0f, transform.DOScale(scaleOrigin * 1.2f, 0.16f));
        seq.Insert(0.16f, transform.DOScale(scaleOrigin * 1.3f, 0.2f));
        seq.Insert(0.36f, transform.DOScale(scaleOrigin * 1.2f, 0.1f));
        seq.Insert(0.46f, transform.DOScale(scaleOrigin * 1.21f, 0.15f));
        seq.InsertCallback(0.61f, PlayUiShinyOnPanel);

        return seq;
    }

    /// <summary>
    /// Only the panel scale pulse, with no shine or other effects.
    /// </summary>
    public Sequence PlayRank4AnimationForResultPopup()
    {

        AddCanvas();

        Sequence seq = DOTween.Sequence();
        Vector3 scaleOrigin = transform.localScale;

        seq.Insert(0f, transform.DOScale(scaleOrigin * 1.2f, 0.16f));
        seq.Insert(0.16f, transform.DOScale(scaleOrigin * 1.3f, 0.2f));
        seq.Insert(0.36f, transform.DOScale(scaleOrigin * 1.2f, 0.1f));
        seq.Insert(0.46f, transform.DOScale(scaleOrigin * 1.21f, 0.15f));

        return seq;
    }

    private void AddCanvas()
    {
        // Adds a new Canvas component whenever an animation method is called.
        Canvas canvas =  gameObject.AddComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingOrder = 1;
    }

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

    private void SetupOutlineForResultPopup()
    {
        _panelOutline.enabled = true;
    }

    private void SetupPanelColorForResultPopup()
    {
        _panelImageColor.themedColor = new WELRERENColorInPalette(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._5);
        _panelImageColor.OnThemedSetup();
    }

    private void SetupGemContainerForResultPopup() {
        _gemsContainerImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._23);
        _gemsContainerImage.OnThemedSetup();
    }


    /// <summary>
    /// Index 3 gets the stronger overlay with alphas of 25% and 70%, and index 2 gets the fainter
    /// one with 0% and 33%. Any other index hides the overlay object. The alpha overrides are set
    /// on the gradient's own palette entries before OnThemedSetup applies them.
    /// </summary>
    public void SetupPseudoBlurrForResultPopup(int panelIndex)
    {

        if(panelIndex == 3)
        {
            _pseudoBlurrImage.SetActive(true);

            _pseudoBlurrWelreRenGradient.m_Color1_In_Palette.overrideAlphaValue = true;
            _pseudoBlurrWelreRenGradient.m_Color1_In_Palette.alphaPercent = 25;

            _pseudoBlurrWelreRenGradient.m_Color2_In_Palette.overrideAlphaValue = true;
            _pseudoBlurrWelreRenGradient.m_Color2_In_Palette.alphaPercent = 70;

            _pseudoBlurrWelreRenGradient.OnThemedSetup();

        } else if(panelIndex == 2)
        {
            _pseudoBlurrImage.SetActive(true);

            _pseudoBlurrWelreRenGradient.m_Color1_In_Palette.overrideAlphaValue = true;
            _pseudoBlurrWelreRenGradient.m_Color1_In_Palette.alphaPercent = 0;

            _pseudoBlurrWelreRenGradient.m_Color2_In_Palette.overrideAlphaValue = true;
            _pseudoBlurrWelreRenGradient.m_Color2_In_Palette.alphaPercent = 33;

            _pseudoBlurrWelreRenGradient.OnThemedSetup();
        } else
        {
            _pseudoBlurrImage.SetActive(false);
        }
    }

    #endregion

    #region UNITY LIFECYCLE METHODS

    private void OnDestroy()
    {
        // Removes the subscription added in Awake, so the static event stops calling this panel
        // once it is destroyed.
        BoosterButton.OnBoosterButtonClicked -= OnBoosterButtonClicked;
    }
    #endregion
}
