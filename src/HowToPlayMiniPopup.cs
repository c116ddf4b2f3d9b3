/*
 * Runs a four-page how-to-play popup. Initialize reads the starting page and options, PostShow
 * shows that page, and the Next button, swipes and close or back calls move between pages or close
 * the popup. Each page prefab is loaded and instantiated under the animation panel the first time
 * it is shown, then cached by zero-based index and toggled active so only that page is visible.
 * screenIndex is one-based (1 to 4), while the cache, prefab names and indicator lists use
 * zero-based positions. Over a gameboard the popup grows out of and shrinks back into the board's
 * info button, and when an action sequence was running, closing hands control back to it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;

public class HowToPlayMiniPopup : PopupScreen
{
    /// <summary>
    /// Page instances created so far, keyed by zero-based page index; an existing entry is reused
    /// rather than instantiated again.
    /// </summary>
    private Dictionary<int, GameObject> _howToPlayScreens = new Dictionary<int, GameObject>();
    private const int MAX_SCREEN_COUNT = 4;
    /// <summary>
    /// Indexed by zero-based page index, so position 0 is loaded for screenIndex 1.
    /// </summary>
    private static readonly string[] HTP_MINI_SCREEN_PREFAB_NAMES = new string[]
    {
        "HTPScreen1",
        "HTPScreen2",
        "HTPScreen3",
        "HTPScreen4"
    };

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENText title = null;
    [SerializeField] private WELRERENText description = null;
    [SerializeField] private WELRERENText buttonText = null;
    /// <summary>
    /// activeIndicators and inActiveIndicators pair up by position, one pair per page;
    /// SetIndicators loops over activeIndicators' count and indexes both lists with it.
    /// </summary>
    [SerializeField] private List<GameObject> activeIndicators = null;
    [SerializeField] private List<GameObject> inActiveIndicators = null;
    [SerializeField] private Transform animationPanel = null;
    [SerializeField] private RectTransform panelRectTransform = null;

    private const string NEXT_BUTTON_TEXT = "NEXT";
    private const string DONE_BUTTON_TEXT = "LET’S GO!";
    private const string HOW_TO_PLAY_SEQUENCE = "GameStartSubsequenceShowHowToPlayMiniPopupFTUE";
    private const float OUTRO_ANIMATION_DURATION = 0.15f;
    private const float INTRO_ANIMATION_DURATION = 0.25f;
    
    private const string GAMEBOARD_SPRITE_NAME = "Gameboard";
    private Sprite _gameboardSprite = null;
    /// <summary>
    /// Loads the gameboard sprite from the howtoplay bundle on first access and keeps it; if the
    /// load yields null, the next access tries again.
    /// </summary>
    private Sprite GameboardSprite
    {
        get
        {
            if (_gameboardSprite == null)
            {
                _gameboardSprite = WordOnAssetLoader.LoadAsset(_gameboardSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE,
                    GAMEBOARD_SPRITE_NAME, "howtoplay") as Sprite;
            }

            return _gameboardSprite;
        }
    }

    private Vector2 touchPosition1;
    private Vector2 touchPosition2;
    /// <summary>
    /// track_f holds the close action that CloseButtonClicked reports ("done" after the last page's
    /// button, otherwise "close"); track_g comes from the page currently shown and is sent with
    /// every tracking call.
    /// </summary>
    private string track_f = "";
    private string track_g = "";

    /// <summary>
    /// One-based current page; ShowScreen subtracts one for the cache and prefab-name lookups.
    /// </summary>
    private int screenIndex = 0;
    /// <summary>
    /// Set when an action sequence was in play at Initialize; it makes HardwareBackButtonPressed
    /// report to that sequence instead of simply closing.
    /// </summary>
    private bool isSequenceRunning = false;
    private bool isOpenedOverGameboard = false;
    private bool setLastScreenShownTimeStamp = false;

    /// <summary>
    /// parameters[0], if present, must be a boxed int page number, and parameters[1], if present, a
    /// boxed bool asking PostShow to record when the popup was shown; an unboxing cast throws if
    /// either has another type.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length != 0)
        {
            screenIndex = (int) parameters[0];
        }
        else
        {
            screenIndex = 1; //Default to first screen
        }

        if (parameters.Length > 1)
        {
            setLastScreenShownTimeStamp = (bool) parameters[1];
        }

        if (ActionSequenceManager.Instance != null && ActionSequenceManager.Instance.IsAnySequenceInPlay())
        {
            isSequenceRunning = true;
        }

        // Whether the screen underneath is a gameboard decides which intro and outro animations
        // run.
        if (PSScreenManager.GetTopMostTweenedScreen() is BaseGameboardScreen)
        {
            isOpenedOverGameboard = true;
        }

        return base.Initialize(parameters);
    }

    private void Awake()
    {
        Swiper.OnSuccessfullSwipe += PerformScreenSwitchOnSwipe;
    }

    private void OnDestroy()
    {
        Swiper.OnSuccessfullSwipe -= PerformScreenSwitchOnSwipe;
    }

    public override void PostShow()
    {
        base.PostShow();
        
        // Shows the page chosen in Initialize and creates its instance if none is cached.
        ShowScreen();

        // Marks the how-to-play tutorial as played the first time the popup is shown.
        if (!FTUEManager.Instance.isFTUEPlayed("FTUE_HowToPlay"))
        {
            FTUEManager.Instance.SetFTUEPlayed("FTUE_HowToPlay");
        }

        if (setLastScreenShownTimeStamp)
        {
            LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<HowToPlayMiniPopup>
                (PSUtil.GetCurrentTimestamp(), false);
        }
        Track.TrackCounter("dialog", "",  "", "how_to_play", "view", track_g,"", "", "");
    }

    /// <summary>
    /// Over a gameboard, the panel starts at the info button's position with zero scale, then
    /// tweens to anchored position zero and full scale over 0.25 s; otherwise the base animation
    /// runs.
    /// </summary>
    public override void IntroAnimation()
    {
        if (isOpenedOverGameboard)
        {
            var infoButtonTransform = (PSScreenManager.GetTopMostTweenedScreen() as BaseGameboardScreen).InfoButtonTransform;
            panelRectTransform.position = infoButtonTransform.position;
            panelRectTransform.localScale = Vector3.zero;
            panelRectTransform.DOAnchorPos(Vector2.zero, INTRO_ANIMATION_DURATION);
            panelRectTransform.DOScale(Vector3.one, INTRO_ANIMATION_DURATION);
        }
        else
        {
            base.IntroAnimation();
        }
    }
    /// <summary>
    /// The callback hangs on the scale tween's OnKill, so it runs when that tween ends, whether it
    /// completes or is killed.
    /// </summary>
    public override void OutroAnimation(Action outroCallback)
    {
        if (isOpenedOverGameboard)
        {
            var infoButtonTransform = (PSScreenManager.GetTopMostTweenedScreen() as BaseGameboardScreen).InfoButtonTransform;
            panelRectTransform.DOMove(infoButtonTransform.position, OUTRO_ANIMATION_DURATION);
            panelRectTransform.DOScale(Vector3.zero, OUTRO_ANIMATION_DURATION).OnKill(() => outroCallback());
        }
        else
        {
            base.OutroAnimation(outroCallback);
        }
    }

    /// <summary>
    /// On the last page this sets track_f to "done", which CloseButtonClicked keeps instead of
    /// "close", and closes through the back-button path; on any other page it reports "next" and
    /// moves forward.
    /// </summary>
    public void NextButtonClicked()
    {
        if (screenIndex == MAX_SCREEN_COUNT)
        {
            track_f = "done";
            HardwareBackButtonPressed();
            return;
        }
        Track.TrackCounter("dialog", "", "", "how_to_play", "next", track_g, "", "", "");
        NextScreen();
    }

    /// <summary>
    /// Advances only from pages 1 to 3, so page 4 stays on 4; ShowScreen runs either way and
    /// refreshes the current page.
    /// </summary>
    private void NextScreen()
    {
        if (screenIndex >= 1 && screenIndex < MAX_SCREEN_COUNT)
        {
            screenIndex++;
        }
        ShowScreen();
    }
    
    /// <summary>
    /// Steps back only from pages 2 to 4; on page 1 it just redraws page 1.
    /// </summary>
    private void PreviousScreen()
    {
        if (screenIndex <= MAX_SCREEN_COUNT && screenIndex > 1)
        {
            screenIndex--;
        }
        ShowScreen();
    }

    /// <summary>
    /// Loads the prefab only when that index has no cached instance and returns null for a cached
    /// index, so the caller has to check the cache first, as ShowScreen does.
    /// </summary>
    private GameObject GetScreenPrefabForScreenIndex(int screenIndexToShow)
    {
        GameObject screenToShow = null;
        if (!_howToPlayScreens.ContainsKey(screenIndexToShow))
        {
            screenToShow = (GameObject) WordOnAssetLoader.LoadAsset(screenToShow,
                PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, HTP_MINI_SCREEN_PREFAB_NAMES[screenIndexToShow],
                "howtoplay");
        }

        return screenToShow;
    }

    /// <summary>
    /// Example: screenIndex 4 gives index 3. On first view this loads and instantiates HTPScreen4,
    /// then copies its title, description and track_g and shows the done label on the button.
    /// </summary>
    private void ShowScreen()
    {
        var index = screenIndex - 1;
        GameObject htpScreenPrefab = null;
        if (!_howToPlayScreens.ContainsKey(index))
        {
            var screenToInstantiate = GetScreenPrefabForScreenIndex(index);
            htpScreenPrefab = Instantiate(screenToInstantiate, animationPanel);
            _howToPlayScreens[index] = htpScreenPrefab;
        }
        else
        {
            htpScreenPrefab = _howToPlayScreens[index];
        }

        var htpMiniScreen = htpScreenPrefab.GetComponent<HTPMiniPopupTemplateScreen>();
        description.text = htpMiniScreen.HtpMiniPopupTemplateStruct.description;
        title.text = htpMiniScreen.HtpMiniPopupTemplateStruct.title;
        track_g = htpMiniScreen.HtpMiniPopupTemplateStruct.track_g;
        htpMiniScreen.SetGameboardImage(GameboardSprite);

        // Only the last page (zero-based 3) gets the done label.
        if (index == MAX_SCREEN_COUNT - 1)
        {
            buttonText.text = DONE_BUTTON_TEXT;
        }
        else
        {
            buttonText.text = NEXT_BUTTON_TEXT;
        }

        // Deactivates every cached page except the current one; pages never shown have no entry,
        // so they need no change.
        foreach (KeyValuePair<int, GameObject> parentObject in _howToPlayScreens)
        {
            var screenIndexKey = parentObject.Key;
            var screenObject = parentObject.Value;
            if (screenObject != null)
            {
                screenObject.SetActive(screenIndexKey == index);
            }
        }

        SetIndicators(screenIndex);
    }

    /// <summary>
    /// Takes the one-based page number, resets every dot to inactive, then swaps the pair at index
    /// - 1; for example, page 2 lights activeIndicators[1].
    /// </summary>
    private void SetIndicators(int index)
    {
        for (var i = 0; i < activeIndicators.Count; i++)
        {
            activeIndicators[i].SetActive(false);
            inActiveIndicators[i].SetActive(true);
        }

        inActiveIndicators[index - 1].SetActive(false);
        activeIndicators[index - 1].SetActive(true);
    }

    /// <summary>
    /// A right swipe moves forward and any other direction moves back; both report a "swipe" event
    /// with the current page's track_g before the page changes.
    /// </summary>
    private void PerformScreenSwitchOnSwipe(SwipeDirection direction)
    {
        if (direction == SwipeDirection.Right)
        {
            Track.TrackCounter("dialog", "",  "", "how_to_play",
                "swipe", track_g, "", "", "");
            NextScreen();
        }
        else
        {
            Track.TrackCounter("dialog", "",  "", "how_to_play",
                "swipe", track_g, "", "", "");
            PreviousScreen();
        }
    }

    public void PopupBackgroundTapped()
    {
        // A tap outside the panel closes the popup only when the PopupUi experiment value is 1.
        if (Experiments.PopupUi == 1)
        {
            Track.TrackCounter("dialog", "", "", "how_to_play", "tap_out_close", "", "", "", "");
            HardwareBackButtonPressed();
        }
    }

    /// <summary>
    /// Tracking is skipped while an action sequence drives the popup; otherwise track_f is sent as
    /// "close" unless the last page's button already set "done".
    /// </summary>
    public void CloseButtonClicked()
    {
        if (!isSequenceRunning)
        {
            if (!track_f.Equals("done"))
            {
                track_f = "close";
            }

            Track.TrackCounter("dialog", "",  "", "how_to_play", track_f, track_g, "", "", "");
        }

        HardwareBackButtonPressed();
    }

    /// <summary>
    /// During a sequence, the first press only reports OnButtonPressed and clears the flag. The
    /// popup itself closes, followed by OnGameBoardPopupShowComplete, only while
    /// ShowPostPlayerTurnPopupsSequence is in play; once the flag is clear, a later press closes
    /// normally.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        if (isSequenceRunning)
        {
            GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
            isSequenceRunning = false;
            if (ActionSequenceManager.Instance.IsSequenceInPlay("ShowPostPlayerTurnPopupsSequence"))
            {
                base.HardwareBackButtonPressed();
                GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnGameBoardPopupShowComplete);
            }
        }
        else
        {
            base.HardwareBackButtonPressed();
        }
    }
}
