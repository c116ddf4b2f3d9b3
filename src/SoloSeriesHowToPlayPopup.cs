/*
 * Runs a three-page solo series introduction popup. Each page picks a title, a description, a
 * tracking label and one page object, and updates the dot indicators and the button label. Pages
 * change through the Next button or through swipes from a static Swiper event. Both paths keep the
 * 1-based screenIndex between 1 and 3 before ShowScreen redraws. When the popup opens over a
 * gameboard screen, the intro and outro grow the panel out of that screen's info button and shrink
 * it back in, instead of using the default slide-up. Every user action sends a tracking counter
 * tagged with the label of the page it happened on.
 */
using DG.Tweening;
using ZallaVan;
using WellaLor;
using WELREREN;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class SoloSeriesHowToPlayPopup : PopupScreen
{
    #region Private Constant Variables

    /// <summary>
    /// The three arrays are parallel and indexed by screenIndex minus one, so each must hold at
    /// least MAX_SCREEN_COUNT entries in page order.
    /// </summary>
    private static readonly string[] TITLE = new string[] { "BEAT CHALLENGER",
                                                            "PROGRESS",
                                                            "COLLECT"};

    private static readonly string[] DESCRIPTION = new string[] { "Everyday you get a new challenger to beat",
                                                                  "Beat your opponent over multiple levels",
                                                                  "Complete all levels to receive a mystery box"};

    private static readonly string[] trackGArray = new string[] {"beat",
                                                                "progress",
                                                                "collect"};

    /// <summary>
    /// Upper bound of the 1-based screenIndex. NextScreen stops at it, and NextButtonClicked treats
    /// reaching it as the last page.
    /// </summary>
    private const int MAX_SCREEN_COUNT = 3;
    private const string NEXT_BUTTON_TEXT = "NEXT";
    private const string DONE_BUTTON_TEXT = "LET’S GO!";
    private const float OUTRO_ANIMATION_DURATION = 0.15f;
    private const float INTRO_ANIMATION_DURATION = 0.25f;

    #endregion

    #region Inspector Variables

    [SerializeField] private List<GameObject> _screenArray;
    [SerializeField] private List<GameObject> activeIndicators;
    [SerializeField] private List<GameObject> inActiveIndicators;
    [SerializeField] private WELRERENText _buttonText;
    [SerializeField] private ProfileImage _profileImageScreen2;
    [SerializeField] private ProfileImage _profileImageScreen3;
    [SerializeField] private WELRERENText title;
    [SerializeField] private WELRERENText description;
    [SerializeField] private GameObject panel;
    [SerializeField] private WELRERENImage backgroundOverlay;
    [SerializeField] private WELRERENImage[] _soloBots;
    [SerializeField] private WELRERENImage _bgRaysImage;
    [SerializeField] private RectTransform panelRectTransform;

    [Header("Asset Name References")]
    [SerializeField] private AssetBundleReference<Sprite> _soloBot1;
    [SerializeField] private AssetBundleReference<Sprite> _soloBot2;
    [SerializeField] private AssetBundleReference<Sprite> _soloBot3;
    [SerializeField] private AssetBundleReference<Sprite> _soloBot4;
    [SerializeField] private AssetBundleReference<Sprite> _soloBot5;
    [SerializeField] private AssetBundleReference<Sprite> _soloBot6;
    [SerializeField] private AssetBundleReference<Sprite> _soloBot7;
    [SerializeField] private AssetBundleReference<Sprite> _soloBot8;
    [SerializeField] private AssetBundleReference<Sprite> _soloBot9;
    [SerializeField] private AssetBundleReference<Sprite> _soloBot10;
    [SerializeField] private AssetBundleReference<Sprite> _bgRaysAssetBundleReference;

    #endregion

    #region Private Variables

    /// <summary>
    /// A 1-based page number, reset to 1 on every PostShow. ShowScreen subtracts one from it to
    /// index the arrays, the page list and the indicators.
    /// </summary>
    private int screenIndex;

    private bool isOpenedOverGameboard;
    /// <summary>
    /// The label of the page currently shown. Only ShowScreen updates it, so tracking sent just
    /// before a page switch reports the page being left.
    /// </summary>
    private string track_g = "";

    #endregion

    #region Unity Callback Methods

    /// <summary>
    /// Swiper's event is static, so OnDestroy must remove this subscription or a destroyed popup
    /// would keep receiving swipes.
    /// </summary>
    private void Awake() =>
         Swiper.OnSuccessfullSwipe += PerformScreenSwitchOnSwipe;

    private void OnDestroy() =>
        Swiper.OnSuccessfullSwipe -= PerformScreenSwitchOnSwipe;

    #endregion

    #region Public Callback

    public override BaseScreen Initialize(params object[] parameters)
    {
        // The topmost tweened screen is checked before base.Initialize runs, and the result
        // selects the intro and outro path for this popup.
        if (PSScreenManager.GetTopMostTweenedScreen() is BaseGameboardScreen)
        {
            isOpenedOverGameboard = true;
        }

        return base.Initialize(parameters);
    }

    public override void IntroAnimation()
    {
        if (isOpenedOverGameboard)
        {
            // The panel starts at the info button's world position with zero scale. It then grows
            // to full size while its anchored position tweens to zero over 0.25 seconds.
            RectTransform infoButtonRectTransform = (RectTransform)(PSScreenManager.GetTopMostTweenedScreen() as BaseGameboardScreen).InfoButtonTransform;
            panelRectTransform.position = infoButtonRectTransform.position;
            panelRectTransform.localScale = Vector3.zero;

            panelRectTransform.DOAnchorPos(Vector2.zero, INTRO_ANIMATION_DURATION, false);
            panelRectTransform.DOScale(Vector3.one, INTRO_ANIMATION_DURATION);
        }
        else
        {
            base.IntroAnimation();
        }
    }

    public override void OutroAnimation(Action outroCallback)
    {
        if (isOpenedOverGameboard)
        {
            // This expects the gameboard to still be the topmost tweened screen, so the panel
            // shrinks back into the same info button it grew from.
            RectTransform infoButtonRectTransform = (RectTransform)(PSScreenManager.GetTopMostTweenedScreen() as BaseGameboardScreen).InfoButtonTransform;
            panelRectTransform.DOMove(infoButtonRectTransform.position, OUTRO_ANIMATION_DURATION, false);
            // The callback is tied to OnKill of the scale tween. DOTween raises OnKill when the
            // tween is killed, including the automatic kill after it completes.
            panelRectTransform.DOScale(Vector3.zero, OUTRO_ANIMATION_DURATION).OnKill(() =>
            {
                outroCallback.Invoke();
            });
        }
        else
        {
            AnimationManager.instance.CloseSlideupPopupNew(panel, backgroundOverlay).OnComplete(() =>
            {
                outroCallback?.Invoke();
            });
        }
    }

    public override void PostShow()
    {
        // The page resets to the first one, and ShowScreen runs before the view event, so that
        // event always carries the first page's label.
        screenIndex = 1;
        SetupProfileImage();
        ShowScreen();
        SetupBackground();
        SetupSoloBotImages();

        Track.TrackCounter("dialog",
                             "",
                             "",
                             "solo_intro",
                             "view",
                             track_g,
                             "",
                             "",
                             "");
       
        base.PostShow();
    }

    #endregion

    #region Private Variables

    private void SetupSoloBotImages()
    {
        // Bot image slot i receives reference i, so _soloBots can hold at most ten images. Any
        // reference beyond its length is left unused.
        List<AssetBundleReference<Sprite>> _botReferenceList = new List<AssetBundleReference<Sprite>> { _soloBot1, _soloBot2, _soloBot3, _soloBot4, _soloBot5, _soloBot6, _soloBot7, _soloBot8, _soloBot9, _soloBot10 };

        for (int i = 0; i < _soloBots.Length; i++)
        {
            _soloBots[i].sprite = _botReferenceList[i].GetAsset();
        }
    }

    private void SetupBackground()
    {
        _bgRaysImage.sprite = _bgRaysAssetBundleReference.GetAsset();
    }

    private void SetupProfileImage()
    {
        // Pages two and three both show the current user's profile, looked up by the user's sync
        // id.
        ProfileData currentUserProfileData = ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId);

        _profileImageScreen2.Setup(currentUserProfileData);
        _profileImageScreen3.Setup(currentUserProfileData);
    }

    #endregion

    #region UIButton Callbacks

    public void NextButtonClicked()
    {
        // On the last page the button closes the popup through the back-button path, which sends
        // the close event instead of next.
        if (screenIndex == MAX_SCREEN_COUNT)
        {
            HardwareBackButtonPressed();
            return;
        }

        Track.TrackCounter("dialog",
                             "",
                             "",
                             "solo_intro",
                             "next",
                             track_g,
                             "",
                             "",
                             "");

        NextScreen();
    }
    #endregion

    #region Private Callback

    private void ShowScreen()
    {
        // Example: screenIndex 3 gives index 2. That selects the COLLECT texts, the third page
        // object and the done label.
        int index = screenIndex - 1;

        description.text = DESCRIPTION[index];
        title.text = TITLE[index];
        track_g = trackGArray[index];

        if (index == 2)
        {
            _buttonText.text = DONE_BUTTON_TEXT;
        }
        else
        {
            _buttonText.text = NEXT_BUTTON_TEXT;
        }

        // Every page is hidden first, so only the selected page stays active, even when the index
        // did not change.
        for (int i = 0; i < _screenArray.Count; i++)
        {
            _screenArray[i].SetActive(false);
        }

        _screenArray[index].SetActive(true);

        SetIndicators(screenIndex);
    }

    private void SetIndicators(int index)
    {
        // All indicators are reset before the current one is switched. So inActiveIndicators must
        // be at least as long as activeIndicators, and both must cover MAX_SCREEN_COUNT entries.
        for (int i = 0; i < activeIndicators.Count; i++)
        {
            activeIndicators[i].SetActive(false);
            inActiveIndicators[i].SetActive(true);
        }

        inActiveIndicators[index - 1].SetActive(false);
        activeIndicators[index - 1].SetActive(true);
    }

    private void PerformScreenSwitchOnSwipe(SwipeDirection direction)
    {
        // A right swipe goes forward and any other direction goes back. Both send the same swipe
        // event, carrying the label of the page before the switch.
        if (direction == SwipeDirection.Right)
        {
            Track.TrackCounter("dialog",
                             "",
                             "",
                             "solo_intro",
                             "swipe",
                             track_g,
                             "",
                             "",
                             "");
            NextScreen();
        }
        else
        {
            Track.TrackCounter("dialog",
                             "",
                             "",
                             "solo_intro",
                             "swipe",
                             track_g,
                             "",
                             "",
                             "");
            PreviousScreen();
        }
    }

    private void PreviousScreen()
    {
        // Stops at page 1, so a back swipe on the first page only redraws it.
        if (screenIndex <= MAX_SCREEN_COUNT && screenIndex > 1)
            screenIndex--;

        ShowScreen();
    }

    private void NextScreen()
    {
        // Stops at MAX_SCREEN_COUNT. Unlike the Next button, a forward swipe on page 3 does not
        // close the popup; it only redraws page 3.
        if (screenIndex >= 1 && screenIndex < MAX_SCREEN_COUNT)
            screenIndex++;

        ShowScreen();
    }

    #endregion

    #region Public Callbacks

    public override void HardwareBackButtonPressed()
    {
        // Sends the close event with the current page's label before the base class handles the
        // back action.
        Track.TrackCounter("dialog",
                            "",
                            "",
                            "solo_intro",
                          "close",
                          track_g,
                          "",
                          "",
                          "");
        base.HardwareBackButtonPressed();
    }

    #endregion
}
