/*
 * Runs a five-star rating popup. PostShow records the show time, sets up the feedback toggles, owl
 * art, collapsed layout and sprites, then tracks the view. A star click stores the rating as index
 * + 1, redraws the filled stars (animated only on the first pick), swaps the owl sprite and relays
 * out the bottom container. Ratings up to LOW_RATING_RANGE_END expand it and fade in the feedback
 * toggles and sorry text; higher ratings fade the toggles out and shrink it. The toggle group's
 * active count gates the submit button. Submit saves the rated version, then either passes the
 * selected feedback texts to the help center or opens a market URL, and closes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using ZallaVan;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RateUsPopupV2 : BaseDealsAndSalesPopup
{
    [SerializeField] private List<RateUsFeedbackTogglePanelV2> _rateUsFeedbackTogglePanelsList;
    [SerializeField] private RectTransform[] _filledStars;
    [SerializeField] private WELRERENImage[] _emptyStarsImages;
    [SerializeField] private WELRERENImage[] _filledStarsImages;
    [SerializeField] private WELRERENImage[] _cloudImages;
    [SerializeField] private WELRERENImage _owlImage;
    [SerializeField] private RectTransform _bottomContainerRectTransform;
    [SerializeField] private Button _submitButton;
    [SerializeField] private WELRERENGradient _submitButtonGradient;
    [SerializeField] private PSTrueShadow _submitButtonDepthShadow;
    [SerializeField] private CanvasGroup _submitButtonCanvasGroup;
    [SerializeField] private CanvasGroup _sorryText;
    [SerializeField] private WELRERENImage _glowImage;

    /// <summary>
    /// Built in InitFeedbackToggles from the serialized list. Its OnActiveTogglesChanged event
    /// drives the submit button, and DoBeforeHide unsubscribes and releases it.
    /// </summary>
    private TogglePanelGroup<RateUsFeedbackTogglePanelV2> _feedbackTogglePanelGroup;
    /// <summary>
    /// Last count reported by the toggle group. When a low rating reopens the toggles, this decides
    /// whether submit starts enabled.
    /// </summary>
    private int _activeTogglesCount;
    /// <summary>
    /// 0 means no star has been picked yet. StarClicked sets it from the clicked index plus one.
    /// </summary>
    private int _currentSelectedRating = 0;

    [SerializeField] private AssetBundleReference<Sprite> _emptyStarAssetBundleReference;
    [SerializeField] private AssetBundleReference<Sprite> _filledStarAssetBundleReference;
    [SerializeField] private AssetBundleReference<Sprite> _unRatedOwlAssetBundleReference;
    [SerializeField] private AssetBundleReference<Sprite> _oneRatedOwlAssetBundleReference;
    [SerializeField] private AssetBundleReference<Sprite> _twoRatedOwlAssetBundleReference;
    [SerializeField] private AssetBundleReference<Sprite> _threeRatedOwlAssetBundleReference;
    [SerializeField] private AssetBundleReference<Sprite> _fourRatedOwlAssetBundleReference;
    [SerializeField] private AssetBundleReference<Sprite> _fiveRatedOwlAssetBundleReference;
    [SerializeField] private AssetBundleReference<Sprite> _cloudAssetBundleReference;
    [SerializeField] private AssetBundleReference<Sprite> _glowAssetBundleReference;

    private const int TOTAL_STARS = 5;
    private const int LOW_RATING_RANGE_END = 3;
    /// <summary>
    /// SetupPanelsAndPopupHeight fades exactly this many panels by index, so the serialized list
    /// needs at least four entries.
    /// </summary>
    private const int FEEDBACK_TOGGLES_COUNT = 4;

    /// <summary>
    /// The token is replaced with the rating, e.g. a rating of 4 is tracked as "4_star".
    /// </summary>
    private const string TRACK_F_FOR_STAR_CLICK = "%RATING%_star";

    private const float DURATION_1 = 0.5f;

    private const float SUBSEQUENT_TOGGLE_CHANGE_DURATION = 0.07f;
    private const float TOGGLE_FADE_DURATION = 0.166f;

    private const float PANEL_HEIGHT_CHANGE_DURATION = 0.3f;
    /// <summary>
    /// Bottom container heights: _1 before any rating, _2 after a rating above
    /// LOW_RATING_RANGE_END, _3 while the feedback toggles are shown.
    /// </summary>
    private const float BOTTOM_CONTAINER_HEIGHT_1 = 219f;
    private const float BOTTOM_CONTAINER_HEIGHT_2 = 447f;
    private const float BOTTOM_CONTAINER_HEIGHT_3 = 1090f;

    private const float SUBSEQUENT_STARS_SHOW_DURATION = 0.083f;
    private const float STAR_SCALE_1 = 0.4f;
    private const float STAR_SCALE_2 = 1.1f;

    public override void PostShow()
    {
        SetLastScreenShownTimeStamp();
        InitFeedbackToggles();
        InitOwlImage();
        // Runs after InitFeedbackToggles so the panels it hides are already initialised.
        // InitOwlImage shows the sprite for the current rating, which is the unrated one while the
        // rating is 0.
        InitPopupInitialState();
        LoadArtAssets();
        trackO = "rate_us";
        Track.TrackCounter("dialog", "", "", "rate_us", "view", "", "", "", "");
        base.PostShow();
    }

    private void LoadArtAssets()
    {
        for(int i=0; i<_filledStarsImages.Length; i++)
        {
            _filledStarsImages[i].sprite = _filledStarAssetBundleReference.GetAsset();
            _emptyStarsImages[i].sprite= _emptyStarAssetBundleReference.GetAsset();
        }

        for(int i=0; i<_cloudImages.Length; i++)
        {
            _cloudImages[i].sprite = _cloudAssetBundleReference.GetAsset();
        }

        _glowImage.sprite = _glowAssetBundleReference.GetAsset();
    }

    private void InitPopupInitialState()
    {
        // Keeps the width and collapses only the height. Submit, sorry text and toggles stay
        // hidden until a star is clicked.
        _bottomContainerRectTransform.sizeDelta = new Vector2(_bottomContainerRectTransform.sizeDelta.x, BOTTOM_CONTAINER_HEIGHT_1);
        _submitButton.gameObject.SetActive(false);
        _sorryText.alpha = 0f;
        foreach(var v in _rateUsFeedbackTogglePanelsList)
        {
            v.gameObject.SetActive(false);
        }
    }

    private void InitFeedbackToggles()
    {
        for(int i = 0; i < _rateUsFeedbackTogglePanelsList.Count; i++)
        {
            // Each panel gets an id built from its index, e.g. RATEUS0. No label argument is
            // passed, so the serialized text stays.
            _rateUsFeedbackTogglePanelsList[i].Init("RATEUS" + i);
        }
        _feedbackTogglePanelGroup = new TogglePanelGroup<RateUsFeedbackTogglePanelV2>(_rateUsFeedbackTogglePanelsList);
        _feedbackTogglePanelGroup.OnActiveTogglesChanged += OnActiveTogglesUpdated;
    }

    private void OnActiveTogglesUpdated(int activeToggles)
    {
        _activeTogglesCount = activeToggles;
        List<RateUsFeedbackTogglePanelV2> activeTogglesList = _feedbackTogglePanelGroup.GetActiveTogglesList();
        List<RateUsFeedbackTogglePanelV2> nonActiveTogglesList = _feedbackTogglePanelGroup.GetNonActiveTogglesList();

        // Every panel is restyled on each change, not just the one toggled, so the visuals always
        // follow the group's lists.
        foreach(var v in activeTogglesList)
        {
            v.InitToggleEnabledState();
        }
        foreach(var v in nonActiveTogglesList)
        {
            v.InitToggleDisabledState();
        }

        // The interactable check skips redundant calls, e.g. going from 2 active toggles to 1
        // changes nothing.
        if(activeToggles > 0 && _submitButton.interactable == false)
        {
            ToggleSubmitButton(true);
        }
        else if(activeToggles == 0 && _submitButton.interactable == true)
        {
             ToggleSubmitButton(false);
        }
    }

    private void ToggleSubmitButton(bool enabled)
    {
        // The first call reveals the button with a 0.5 s fade-in. Later calls only restyle it.
        if(!_submitButton.gameObject.activeSelf)
        {
            _submitButton.gameObject.SetActive(true);
            _submitButtonCanvasGroup.alpha = 0f;
            _submitButtonCanvasGroup.DOFade(1f, DURATION_1);
        }

        if(enabled)
        {
            _submitButton.interactable = true;
            _submitButtonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._5);
            _submitButtonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._3);
            _submitButtonDepthShadow.ThemedColor = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._1);
        }
        else
        {
            _submitButton.interactable = false;
            _submitButtonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._5);
            _submitButtonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._4);
            _submitButtonDepthShadow.ThemedColor = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._3);
        }
        // The gradient and shadow colors assigned above take effect only after these calls.
        _submitButtonGradient.OnThemedSetup();
        _submitButtonDepthShadow.OnThemedSetup();
    }

    private void SetLastScreenShownTimeStamp()
    {
        // With no LastScreenShownTimes instance, no timestamp is stored.
        if(LastScreenShownTimes.Instance != null)
        {
            LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<RateUsPopupV2>(PSUtil.GetCurrentTimestamp());
        }
    }

    private void InitOwlImage()
    {
        // A rating outside 0..5 matches no case and leaves the current sprite.
        switch(_currentSelectedRating)
        {
            case 0:
                _owlImage.sprite = _unRatedOwlAssetBundleReference.GetAsset();
                break;

            case 1:
                _owlImage.sprite = _oneRatedOwlAssetBundleReference.GetAsset();
                break;
            
            case 2:
                _owlImage.sprite = _twoRatedOwlAssetBundleReference.GetAsset();
                break;     

            case 3:
                _owlImage.sprite = _threeRatedOwlAssetBundleReference.GetAsset();
                break;

            case 4:
                _owlImage.sprite = _fourRatedOwlAssetBundleReference.GetAsset();
                break;

            case 5:
                _owlImage.sprite = _fiveRatedOwlAssetBundleReference.GetAsset();
                break;
        }
    }

    public void StarClicked(int starIndex)
    {
        // Negative indices are ignored.
        if(starIndex < 0 || starIndex > TOTAL_STARS)
        {
            return;
        }

        // The old rating lets the star and layout steps tell a first pick from a change of mind.
        int prevRating = _currentSelectedRating;
        _currentSelectedRating = starIndex+1;
        string extraTrackF = TRACK_F_FOR_STAR_CLICK.Replace("%RATING%", _currentSelectedRating.ToString());
        Track.TrackCounter("dialog", "", "", "rate_us", extraTrackF, "", "", "", "");

        UpdateSelectedStars(prevRating);
        InitOwlImage();
        SetupPanelsAndPopupHeight(prevRating);
    }

    private void SetupPanelsAndPopupHeight(int previousRating)
    {
        // Relayout runs on the first rating, or when the rating changes unless both old and new
        // are at most LOW_RATING_RANGE_END. For example, 2 to 3 does nothing, 3 to 4 hides the
        // toggles, 4 to 5 reruns the high-rating branch, and the same star again does nothing.
        if(previousRating == 0 || (previousRating != _currentSelectedRating && !(previousRating <= LOW_RATING_RANGE_END && _currentSelectedRating <= LOW_RATING_RANGE_END)))
        {
            Vector2 initSizeDelta = _bottomContainerRectTransform.sizeDelta;

            if(_currentSelectedRating <= LOW_RATING_RANGE_END)
            {       
                _sorryText.DOFade(1f, DURATION_1);
                // Submit is enabled only if toggles were already selected, e.g. during an earlier
                // low rating.
                ToggleSubmitButton(_activeTogglesCount > 0);

                _bottomContainerRectTransform.DOSizeDelta(new Vector2(initSizeDelta.x, BOTTOM_CONTAINER_HEIGHT_3), PANEL_HEIGHT_CHANGE_DURATION);
    
                // Toggles fade in one after another, with callbacks at 0, 0.07, 0.14 and 0.21
                // seconds.
                Sequence openTogglesSeq = DOTween.Sequence();
                float dur = 0f;
                for(int i = 0; i < FEEDBACK_TOGGLES_COUNT; i++)
                {
                    // Copied per iteration because the loop variable is shared. Without the copy,
                    // every callback would read the final value of i.
                    int currentIndex = i;
                    openTogglesSeq.InsertCallback(dur,
                        () =>
                        {
                            _rateUsFeedbackTogglePanelsList[currentIndex].PlayFadeInAnimation(TOGGLE_FADE_DURATION);
                        });
                    dur += SUBSEQUENT_TOGGLE_CHANGE_DURATION;
                }
            }
            else
            {
                _sorryText.DOFade(0f, DURATION_1);
                // High ratings need no feedback, so submit is enabled regardless of toggles.
                ToggleSubmitButton(true);
                Sequence hideTogglesseq = DOTween.Sequence();
           
                float dur = 0f;
                // Hides in reverse order, last toggle first, using the same 0.07 s stagger.
                for (int i = FEEDBACK_TOGGLES_COUNT-1; i >= 0; i--)
                {
                    int currentIndex = i;     
                    hideTogglesseq.InsertCallback(dur,
                        () =>
                        {
                            _rateUsFeedbackTogglePanelsList[currentIndex].PlayFadeOutAnimation(TOGGLE_FADE_DURATION);
                        });
                    dur += SUBSEQUENT_TOGGLE_CHANGE_DURATION;                    
                }

                // The shrink starts at 0.09 s, while later toggles are still fading out.
                hideTogglesseq.InsertCallback(0.09f,
                    () =>
                    {
                        _bottomContainerRectTransform.DOSizeDelta(new Vector2(initSizeDelta.x, BOTTOM_CONTAINER_HEIGHT_2), PANEL_HEIGHT_CHANGE_DURATION);
                    });
            }
        }
    }

    private void UpdateSelectedStars(int previousRating)
    {
        // The same rating again leaves the stars as they are.
        if(previousRating == _currentSelectedRating)
        {

        }
        else if(previousRating != 0)
        { //No need to play the star animation.
          //The rating was already made, and the user has switch around between the two (changed their mind).  
            ShowSelectedStarsWithoutAnim();
        }
        else
        { //Play the star animation when the user clicks for the first time.
            ShowSelectedStarsWithAnim();
        }
    }

    private void ShowSelectedStarsWithoutAnim()
    {
        for(int i = 0; i < TOTAL_STARS; i++)
        {
            // Rating 3, for example, hides stars 3 and 4, animates star 2 (the newest), and shows
            // stars 0 and 1 without animation.
            if(!(i < _currentSelectedRating))
            {
                _filledStars[i].gameObject.SetActive(false);
            }
            else if(i == _currentSelectedRating-1)
            {
                PlayStarEnableAnimation(_filledStars[i]);
            }
            else
            {
                _filledStars[i].gameObject.SetActive(true); //We don't need to animate the scale again for the already shown Starts.
            }
        }
    }

    private void ShowSelectedStarsWithAnim()
    {
        float duration = 0f;

        for(int i = 0; i < TOTAL_STARS; i++)
        {
            // Each star gets its own sequence. The delay grows by 0.083 s before use, so rating 3
            // starts stars 0, 1 and 2 at about 0.083, 0.166 and 0.249 s.
            var seq = DOTween.Sequence();

            duration += SUBSEQUENT_STARS_SHOW_DURATION;
            if(!(i < _currentSelectedRating))
            {
                _filledStars[i].gameObject.SetActive(false);
            }
            else
            {
                int currentStarIndex = i;
                seq.InsertCallback(duration,
                    () => PlayStarEnableAnimation(_filledStars[currentStarIndex]));
            }
        }
    }

    private void PlayStarEnableAnimation(RectTransform filledStar)
    {
        filledStar.gameObject.SetActive(true);
        // Each filled star object needs a CanvasGroup, because it is faded in from alpha 0.
        CanvasGroup canvasGroup = filledStar.gameObject.GetComponent<CanvasGroup>();

        canvasGroup.alpha = 0f;
        filledStar.localScale = new Vector3(STAR_SCALE_1, STAR_SCALE_1, 1f);

        Sequence seq = DOTween.Sequence();

        // After 0.083 s the star grows from scale 0.4 to 1.1 while fading in. At 0.166 s it
        // settles back to 1, giving a short overshoot.
        seq.InsertCallback(SUBSEQUENT_STARS_SHOW_DURATION,
            () =>
            {
                filledStar.DOScale(new Vector3(STAR_SCALE_2, STAR_SCALE_2, 1f), SUBSEQUENT_STARS_SHOW_DURATION);
                canvasGroup.DOFade(1f, SUBSEQUENT_STARS_SHOW_DURATION);
            });

        seq.InsertCallback(TOGGLE_FADE_DURATION,
            () =>
            {
                filledStar.DOScale(new Vector3(1f, 1f, 1f), SUBSEQUENT_STARS_SHOW_DURATION);
            });
    }

    public void SubmitButtonClicked()
    {
        // Set before saving so that the save and the server sync both carry the rated version.
        Game.GameInstance.LastRatedBuildVersion = Util.GetVersionCode();

        PSGameUtil.RequestSaveContent(Game.GameInstance);
        PSEngineEvents.RaiseSyncToServer(Game.GameInstance);
  
        Track.TrackCounter("dialog", "", "", "rate_us", "submit", "", "", "", "");

        // A literal 3, equal to LOW_RATING_RANGE_END, so this branch matches the ratings that
        // showed the toggles.
        if(_currentSelectedRating <= 3)
        {
            //NOTE:
            //Feedback track for ratings of 3 stars or below.
            StringBuilder feedback = new StringBuilder();
            // Builds a header line followed by one line per selected label. Two toggles on gives
            // "FEEDBACK\nA\nB\n".
            feedback.Append("FEEDBACK").Append("\n");
            var activeTogglesList = _feedbackTogglePanelGroup.GetActiveTogglesList();
            int activeTogglesCount = activeTogglesList.Count;
            
            for(int i = 0; i < activeTogglesCount; i++)
            {
                RateUsFeedbackTogglePanelV2 toggle = activeTogglesList[i];
                feedback.Append(toggle.FeedbackText);
                feedback.Append("\n");
            }

            Track.TrackCounter("dialog", "", "", "rate_us", "feedback", feedback.ToString(), "", "", "");
            Util.ShowHelpCenter("Feedback", false, true, feedback);
        }
        else
        {
            //NOTE:
            //Redirect the user to the app's store page.
            Application.OpenURL("market://details?id=in.obsario.wordbingo");
        }      

        // Both submit and close leave the popup through the back-button handler.
        HardwareBackButtonPressed();
    }

    public void CloseButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "rate_us", "close", "", "", "", "");
        SoundController.instance.PlayTapSound();
        HardwareBackButtonPressed();
    }

    public override void DoBeforeHide()
    {
        // Unsubscribed before Release so the group no longer calls back into this popup. PostShow
        // builds a new group and subscribes again.
        _feedbackTogglePanelGroup.OnActiveTogglesChanged -= OnActiveTogglesUpdated;
        _feedbackTogglePanelGroup.Release();
        base.DoBeforeHide();
    }
}
