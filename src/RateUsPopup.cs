/*
 * Shows a star-rating prompt; picking a star changes the owl artwork and star colours, then
 * resizes the content. Ratings up to three show a feedback checklist with a submit button, and
 * higher ratings show only the submit button. Initialize builds the feedback toggles, caches panel
 * heights and draws the unrated state, and StarClicked drives every later redraw. The toggle group
 * reports how many boxes are ticked, which enables or disables submit. Submitting stores the
 * current version code as rated, then sends the ticked feedback lines to the help center or opens
 * the store page.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using System.Collections.Generic;
using System.Text;
using WELREREN;
using WellaLor;

public class RateUsPopup : PopupScreen
{
    /// <summary>
    /// background is faded by the slide-up intro and outro; mainContentRt is also the rect whose
    /// anchored Y is offset and tweened back to zero whenever the content height changes.
    /// </summary>
    [Header("Rate Us Popup Panels")]
    [SerializeField]
    private Image background;
    [SerializeField]
    private RectTransform mainContentRt;
    [SerializeField]
    private RectTransform headerPanel;
    /// <summary>
    /// Hidden the first time a rating is picked; nothing in this class turns it back on.
    /// </summary>
    [SerializeField]
    private GameObject emptyPanel;
    [SerializeField]
    private RectTransform feedbackPanel;
    [SerializeField]
    private RectTransform submitPanel;
    [SerializeField]
    private Image owlImage;
    [SerializeField]
    private RectTransform owlImageRectTransform;
    /// <summary>
    /// Active only while the chosen rating equals the number of stars.
    /// </summary>
    [SerializeField]
    private GameObject heartsParent;

    [Header("Star References")]
    [SerializeField]
    private Image[] stars;
    /// <summary>
    /// Only colorTop of the empty gradient is used, for both gradient ends, so empty stars get a
    /// flat colour; filled stars use both top and bottom.
    /// </summary>
    [SerializeField]
    private UIGradientColor emptyStarColorGradient;
    [SerializeField]
    private UIGradientColor filledStarColorGradient;

    [Header("Submit Panel References")]
    [SerializeField]
    private Button submitButton;
    [SerializeField]
    private UIGradientColor submitButtonInteractableGradient;
    [SerializeField]
    private UIGradientColor submitButtonNotInteractableGradient;
    [SerializeField]
    private WELRERENGradient submitButtonGradient;
    [SerializeField]
    private CanvasGroup submitButtonCanvasGroup;

    #region Owl Sprites
    /// <summary>
    /// Index 0 is the sprite for a one-star rating; GetOwlSpriteForCurrentRating reads entry rating
    /// - 1 and caches the result at the same index of ratedOwlSprites.
    /// </summary>
    private static readonly string[] OWL_SPRITE_ASSET_NAMES = { "1StarOwl", "2StarOwl", "3StarOwl", "4StarOwl", "5StarOwl" };
    /// <summary>
    /// Each entry becomes one toggle whose id is the prefix plus its index, so the third entry gets
    /// RATEUS2; the same text is what submit writes into the feedback body.
    /// </summary>
    private static readonly string[] FEEDBACKS =
    {
        "Game freezes / crashes",
        "Opponent plays too slow",
        "Game too difficult / easy",
        "Others"
    };
    private const string UNRATED_OWL_SPRITE_ASSET_NAME = "0StarOwl";
    /// <summary>
    /// Used only before any rating is chosen; every rated state moves the owl to
    /// RATED_OWL_IMAGE_OFFSET instead.
    /// </summary>
    private static readonly Vector2 UNRATED_OWL_IMAGE_OFFSET = new Vector2(2.2f, -17.3f);
    private static readonly Vector2 RATED_OWL_IMAGE_OFFSET = new Vector2(0f, -2.7f);
    private static readonly Vector2 NORMAL_OWL_IMAGE_SCALE = new Vector2(0.35f, 0.35f);
    private static readonly Vector2 STAR_RATING_5_OWL_IMAGE_SCALE = new Vector2(0.59f, 0.59f);
    #endregion

    /// <summary>
    /// Ratings 1 to 3 count as low: they show the feedback list and need at least one ticked box
    /// before submit is enabled; 4 and above skip the list.
    /// </summary>
    private const int LOW_RATING_RANGE_END = 3;
    private const float POPUP_HEIGHT_CHANGE_DURATION = 0.2f;
    private const string EMPTY_STAR_ASSET_NAME = "RoundedStarEmpty";
    private const string FILLED_STAR_ASSET_NAME = "RoundedStarFilled";
    private const string RATE_US_TOGGLE_PREFAB_NAME = "RateUsPopupFeedbackTogglePanel";
    private const string TOGGLE_PANEL_UNIQUE_ID_PREFIX = "RATEUS";
    private const string EMAIL_SUBJECT = "WordBingo Rate Us";

    /// <summary>
    /// The placeholder is replaced with the rating, so a rating of 4 is tracked as 4_star.
    /// </summary>
    private const string TRACK_F_FOR_STAR_CLICK = "%RATING%_star";

    /// <summary>
    /// 0 means no star chosen yet; StarClicked stores the clicked index plus one.
    /// </summary>
    private int _currentSelectedRating = 0;
    /// <summary>
    /// The three heights are captured once by InitRequiredVariables and summed by AdjustPopupPanels
    /// to get the target content height.
    /// </summary>
    private float _submitPanelHeight = 0f;
    private float _feedbackPanelHeight = 0f;
    private float _headerPanelHeight = 0f;

    private int _totalStars;
    private TogglePanelGroup<RateUsFeedbackTogglePanel> _feedbackPanelGroup;
    private RateUsFeedbackTogglePanel _rateUsFeedbackTogglePanelPrefab;

    private Sprite unratedOwlSprite;
    private Sprite[] ratedOwlSprites = new Sprite[5];

    /// <summary>
    /// Latest count reported by the toggle group, kept so that switching from a high rating back to
    /// a low one re-enables submit only if boxes are still ticked.
    /// </summary>
    private int _activeTogglesCount = 0;
    
    private Sprite _emptyStarSprite;
    /// <summary>
    /// Loaded from the current atlas on first access and cached; a null load is retried on the next
    /// access.
    /// </summary>
    private Sprite EmptyStarSprite
    {
        get
        {
            if (_emptyStarSprite == null)
            {
                _emptyStarSprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(EMPTY_STAR_ASSET_NAME);
            }
            return _emptyStarSprite;
        }
    }

    
    private Sprite _filledStarSprite;
    private Sprite FilledStarSprite
    {
        get
        {
            if (_filledStarSprite == null)
            {
                _filledStarSprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(FILLED_STAR_ASSET_NAME);
            }
            return _filledStarSprite;
        }
    }

    /// <summary>
    /// Loaded from the rate-us bundle on first access; if the asset is missing or lacks the
    /// component, null is returned and the load is retried next time.
    /// </summary>
    public RateUsFeedbackTogglePanel RateUsFeedbackTogglePanelPrefab
    {
        get
        {
            if (_rateUsFeedbackTogglePanelPrefab == null)
            {
                GameObject togglePanelAsset = (GameObject)WordOnAssetLoader.LoadAsset(_rateUsFeedbackTogglePanelPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, RATE_US_TOGGLE_PREFAB_NAME, "rateusbundle");
                _rateUsFeedbackTogglePanelPrefab = togglePanelAsset != null ? togglePanelAsset.GetComponent<RateUsFeedbackTogglePanel>() : null;
            }
            return _rateUsFeedbackTogglePanelPrefab;
        }
    }

    public static bool CheckPopupRequirements()
    {
        // Without the shown-times store no last-shown timestamp exists, so the popup is never
        // offered.
        if (LastScreenShownTimes.Instance == null)
        {
            return false;
        }

        // No re-prompt for 72 hrs
        long lastShownTime = LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<RateUsPopup>();

        // App version should be greater than last rated version.
        bool allConditionSatisfied = EngagementMetrics.Instance != null &&
                                     Game.GameInstance != null &&
                                     EngagementMetrics.Instance.GetTotalGamesWonToday() >= 1 &&
                                     EngagementMetrics.Instance.GetTotalTurnsPlayedToday() >= 1 &&
                                     PSUtil.PassesBasicSyncChecks(lastShownTime, 72 * 3600) &&
                                     (Game.GameInstance.LastRatedBuildVersion < Util.GetVersionCode()) &&
                                     Game.GameInstance.CalculateDaysSinceInstall() >= 1;
        // True only when every check holds: a win and a turn today, the sync check over a 72 *
        // 3600 = 259200 second window, a version code above the last rated one, and a day since
        // install.
        return allConditionSatisfied;
    }


    /// <summary>
    /// The show time is stamped first, so the re-prompt window starts even if the player closes
    /// without rating.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        // Update the lastTimestamp
        if (LastScreenShownTimes.Instance != null)
        {
            LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<RateUsPopup>(PSUtil.GetCurrentTimestamp(), false);
        }

        // Create the toggles panel
        InitFeedbackToggles();

        // Must run before UpdateSelectedStars, because _totalStars bounds its loop; left at zero
        // the stars would not be redrawn.
        InitRequiredVariables();

        InitOwlImage();

        // With the rating still 0, every star gets the empty sprite.
        UpdateSelectedStars();
        
        Track.TrackCounter(
            "dialog",
            "",
            "",
            "rate_us",
            "view"
        );

        return base.Initialize(parameters);
    }

    public override void IntroAnimation()
    {
        AnimationManager.instance.AnimateSlideupPopupNew(mainContentRt, background);
    }

    /// <summary>
    /// DOTween calls OnKill when the sequence completes and auto-kills, and also when it is killed
    /// early, so the hide callback still runs after an interrupted outro.
    /// </summary>
    public override void OutroAnimation(System.Action outroCallback)
    {
        Sequence popupExitAnimSequence = AnimationManager.instance.CloseSlideupPopupNew(mainContentRt, background);
        popupExitAnimSequence.OnKill(() =>
        {
            outroCallback?.Invoke();
        });
    }

    public override void DoBeforeHide()
    {
        // Unsubscribes before releasing the group so this popup stops reacting to toggle changes
        // once hiding starts.
        _feedbackPanelGroup.OnActiveTogglesChanged -= OnActiveTogglesUpdated;
        _feedbackPanelGroup.Release();
        base.DoBeforeHide();
    }

    private void OnDestroy()
    {
        // The bundle holding the owl sprites and toggle prefab is unloaded only when the object is
        // destroyed, not on hide.
        WordOnAssetLoader.UnloadAssetBundle("rateusbundle");
    }

    /// <summary>
    /// Heights come from the rects as laid out at initialize time; later size changes to these
    /// panels are not picked up by AdjustPopupPanels.
    /// </summary>
    private void InitRequiredVariables()
    {
        _totalStars = stars.Length;
        _headerPanelHeight = headerPanel.rect.height;
        _submitPanelHeight = submitPanel.rect.height;
        _feedbackPanelHeight = feedbackPanel.rect.height;
    }

    /// <summary>
    /// Starts with the unrated sprite at the unrated offset with hearts hidden; the scale stays as
    /// authored until the first rating.
    /// </summary>
    private void InitOwlImage()
    {
        owlImage.sprite = GetOwlSpriteForCurrentRating();
        owlImageRectTransform.localPosition = UNRATED_OWL_IMAGE_OFFSET;
        heartsParent.SetActive(false);
    }

    /// <summary>
    /// One toggle per FEEDBACKS entry is created under feedbackPanel, and the group then reports
    /// the number of ticked toggles through OnActiveTogglesChanged.
    /// </summary>
    private void InitFeedbackToggles()
    {
        List<RateUsFeedbackTogglePanel> togglePanels = new List<RateUsFeedbackTogglePanel>();
        for (int i = 0; i < FEEDBACKS.Length; i++)
        {
            RateUsFeedbackTogglePanel togglePanel = Instantiate(RateUsFeedbackTogglePanelPrefab, feedbackPanel.transform);
            togglePanel.Init(TOGGLE_PANEL_UNIQUE_ID_PREFIX + i, FEEDBACKS[i]);
            togglePanels.Add(togglePanel);
        }

        // Create the group
        _feedbackPanelGroup = new TogglePanelGroup<RateUsFeedbackTogglePanel>(togglePanels);
        _feedbackPanelGroup.OnActiveTogglesChanged += OnActiveTogglesUpdated;
    }

    /// <summary>
    /// starIndex is zero-based, so clicking the third star gives rating 3 and the tracking value
    /// 3_star; negative indexes are ignored.
    /// </summary>
    public void StarClicked(int starIndex)
    {
        if (starIndex < 0 || starIndex > _totalStars)
        {
            return;
        }

        _currentSelectedRating = starIndex + 1;
        string trackF = TRACK_F_FOR_STAR_CLICK.Replace("%RATING%", _currentSelectedRating.ToString());
        Track.TrackCounter(
            "dialog",
            "",
            "",
            "rate_us",
            trackF
        );
        UpdatePopupAsPerSelectedRating();
    }

    /// <summary>
    /// Stars, then owl, then panel layout; the layout step reads the rating already stored by
    /// StarClicked.
    /// </summary>
    private void UpdatePopupAsPerSelectedRating()
    {
        UpdateSelectedStars();

        UpdateOwlImage();

        AdjustPopupPanels();
    }

    /// <summary>
    /// Stars below the rating are filled and the rest are empty; with five stars and rating 2,
    /// indexes 0 and 1 are filled and 2 to 4 empty.
    /// </summary>
    private void UpdateSelectedStars()
    {
        for (int i = 0; i < _totalStars; i++)
        {
            WELRERENGradient starGradient = stars[i].GetComponent<WELRERENGradient>();
            if (i >= _currentSelectedRating) // Empty Stars
            {
                stars[i].sprite = EmptyStarSprite;
                starGradient.color1 = emptyStarColorGradient.colorTop;
                starGradient.color2 = emptyStarColorGradient.colorTop;
            }
            else // Filled Stars
            {
                stars[i].sprite = FilledStarSprite;
                starGradient.color1 = filledStarColorGradient.colorTop;
                starGradient.color2 = filledStarColorGradient.colorBottom;
            }
        }
    }

    private void UpdateOwlImage()
    {
        owlImage.sprite = GetOwlSpriteForCurrentRating();
        owlImageRectTransform.localPosition = RATED_OWL_IMAGE_OFFSET;
        Vector2 owlImageScale = NORMAL_OWL_IMAGE_SCALE;
        // Only the top rating, equal to the star count, gets the larger scale and hearts; every
        // other rating uses the normal scale with hearts hidden.
        if(_currentSelectedRating == _totalStars) // 5 Star Rating
        {
            owlImageScale = STAR_RATING_5_OWL_IMAGE_SCALE;
            heartsParent.SetActive(true);
        }
        else
        {
            heartsParent.SetActive(false);
        }

        owlImageRectTransform.localScale = owlImageScale;
    }

    /// <summary>
    /// Target height is header plus submit, plus feedback for low ratings; the content then jumps
    /// down by the height change and slides back. Example: header 100, feedback 300, submit 80,
    /// current 180 gives target 480 and yOffset 300, so content starts at y -300 and tweens to 0
    /// over 0.2 s.
    /// </summary>
    private void AdjustPopupPanels()
    {
        float targetHeight = _headerPanelHeight;
        emptyPanel.SetActive(false);

        if (_currentSelectedRating <= LOW_RATING_RANGE_END) // ratings < 4
        {
            feedbackPanel.gameObject.SetActive(true);
            // Uses the count remembered from the toggle group, so boxes ticked before switching
            // ratings still enable submit.
            ToggleSubmitButton(_activeTogglesCount > 0);

            targetHeight += _feedbackPanelHeight + _submitPanelHeight;
        }
        else // ratings = 4 or 5
        {
            feedbackPanel.gameObject.SetActive(false);
            ToggleSubmitButton(true);
            targetHeight += _submitPanelHeight;
        }

        submitPanel.gameObject.SetActive(true);

        float currentHeight = mainContentRt.rect.height;
        float yOffset = targetHeight - currentHeight;

        mainContentRt.anchoredPosition = new Vector2(mainContentRt.anchoredPosition.x, -yOffset);
        mainContentRt.DOAnchorPosY(0, POPUP_HEIGHT_CHANGE_DURATION);
    }

    private void OnActiveTogglesUpdated(int activeToggles)
    {
        _activeTogglesCount = activeToggles;

        // The button is only toggled when the count crosses between zero and nonzero, so repeated
        // counts of the same kind do not reapply colours.
        if (activeToggles > 0 && !submitButton.interactable)
        {
            ToggleSubmitButton(true);
        }
        else if (activeToggles == 0 && submitButton.interactable)
        {
            ToggleSubmitButton(false);
        }
    }

    #region BUTTON CLICK CALLBACKS

    /// <summary>
    /// Saving the current version code as rated makes CheckPopupRequirements fail until the version
    /// code increases; the save and server sync run before either branch.
    /// </summary>
    public void SubmitButtonClicked()
    {
        Game.GameInstance.LastRatedBuildVersion = Util.GetVersionCode();
        PSGameUtil.RequestSaveContent(Game.GameInstance);
        PSEngineEvents.RaiseSyncToServer(Game.GameInstance);

        Track.TrackCounter(
            "dialog",
            "",
            "",
            "rate_us",
            "submit"
        );

        if (_currentSelectedRating <= LOW_RATING_RANGE_END)
        {
            // The body is a FEEDBACK header line followed by one line per ticked toggle, so two
            // ticked boxes give three lines; the text goes to tracking and to the help center.
            StringBuilder sb = new StringBuilder();
            sb.Append("FEEDBACK").Append("\n");
            List<RateUsFeedbackTogglePanel> togglePanels = _feedbackPanelGroup.GetActiveTogglesList();
            int totalToggles = togglePanels.Count;

            for (int i = 0; i < totalToggles; i++)
            {
                RateUsFeedbackTogglePanel togglePanel = togglePanels[i];
                sb.Append(togglePanel.FeedbackText);
                sb.Append("\n");
            }

            string trackingValue = sb.ToString();
            Track.TrackCounter(
                "dialog",
                "",
                "",
                "rate_us",
                "feedback",
                trackingValue
            );

            Util.ShowHelpCenter("Feedback", false, true, sb);
        }
        else
        {
            // Ratings of 4 and 5 send the player to the store listing instead of collecting
            // feedback.
            Application.OpenURL("market://details?id=in.obsario.wordbingo");
        }

        CheckHide();
    }

    /// <summary>
    /// Enabled means full opacity, interactable and the interactable gradient; disabled means half
    /// opacity, not interactable and the other gradient.
    /// </summary>
    private void ToggleSubmitButton(bool enabled)
    {
        if (enabled)
        {
            submitButtonCanvasGroup.alpha = 1f;
            submitButton.interactable = true;
            submitButtonGradient.color1 = submitButtonInteractableGradient.colorTop;
            submitButtonGradient.color2 = submitButtonInteractableGradient.colorBottom;
        }
        else
        {
            submitButtonCanvasGroup.alpha = 0.5f;
            submitButton.interactable = false;
            submitButtonGradient.color1 = submitButtonNotInteractableGradient.colorTop;
            submitButtonGradient.color2 = submitButtonNotInteractableGradient.colorBottom;
        }
    }

    #endregion

    #region Owl Sprite Loading
    /// <summary>
    /// Rating 0 returns the unrated sprite; ratings 1 to 5 return ratedOwlSprites[rating - 1]. Each
    /// sprite is loaded from the bundle on first request and cached, and any other rating returns
    /// null.
    /// </summary>
    private Sprite GetOwlSpriteForCurrentRating()
    {
        if (_currentSelectedRating == 0)
        {
            if (unratedOwlSprite == null)
            {
                unratedOwlSprite = WordOnAssetLoader.LoadAsset(unratedOwlSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, UNRATED_OWL_SPRITE_ASSET_NAME, "rateusbundle") as Sprite;
            }
            return unratedOwlSprite;
        }
        else if (_currentSelectedRating > 0 && _currentSelectedRating <= ratedOwlSprites.Length)
        {
            int ratedOwlSpriteArrayIndex = _currentSelectedRating - 1;
            if (ratedOwlSprites[ratedOwlSpriteArrayIndex] == null)
            {
                ratedOwlSprites[ratedOwlSpriteArrayIndex] = WordOnAssetLoader.LoadAsset(ratedOwlSprites[ratedOwlSpriteArrayIndex], PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, OWL_SPRITE_ASSET_NAMES[ratedOwlSpriteArrayIndex], "rateusbundle") as Sprite;
            }
            return ratedOwlSprites[_currentSelectedRating - 1];
        }
        return null; //Should not reach this line
    }
    #endregion
    
    public void CloseButtonClicked()
    {
        Track.TrackCounter(
            "dialog",
            "",
            "",
            "rate_us",
            "close"
        );

        SoundController.instance.PlayTapSound();
        CheckHide();
    }

    public void PopupBackgroundTapped()
    {
        // Tapping outside closes only when Experiments.PopupUi is 1, going through the hardware
        // back handler; otherwise the tap does nothing.
        if (Experiments.PopupUi == 1)
        {
            Track.TrackCounter(
                "dialog",
                "",
                "",
                "rate_us",
                "tap_out_close"
            );
            HardwareBackButtonPressed();
        }
    }
}
