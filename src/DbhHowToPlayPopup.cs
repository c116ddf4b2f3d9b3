/*
 * Runs a four-page tutorial popup. screenIndex holds the page number, 1-based from 1 to 4, and is
 * converted to a 0-based index to pick the title, description, tracking label and image. Images
 * are loaded from bundle references on first view and then cached. The next button and right
 * swipes move forward and other swipes move back, clamped at both ends; the last page shows the
 * done label, and pressing it closes the popup. Each view, step, swipe and close is sent to the
 * tracking counter with the current page's label.
 */
using System.Collections.Generic;
using ZallaVan;
using WellaLor;
using WELREREN;
using UnityEngine;

public class DbhHowToPlayPopup : PopupScreen
{
    private const int MAX_SCREEN_COUNT = 4;

    /// <summary>
    /// Maps the 0-based page to its bundle reference; filled in PostShow, so ShowScreen must not
    /// run before that.
    /// </summary>
    private Dictionary<int, SpriteBundleReference> _spriteReferences = new Dictionary<int, SpriteBundleReference>();
    /// <summary>
    /// Cache of sprites already loaded, so each page's asset is fetched at most once per popup
    /// instance.
    /// </summary>
    private Dictionary<int, Sprite> _sprites = new Dictionary<int, Sprite>();
    private static readonly string[] SPRITE_NAME = {"DBH_HTP_1", "DBH_HTP_2", "DBH_HTP_3", "DBH_HTP_4"};
    private string track_f = "";
    private string track_g = "";

    /// <summary>
    /// TITLE, trackGArray and DESCRIPTION are parallel arrays indexed by the 0-based page, and each
    /// must hold MAX_SCREEN_COUNT entries.
    /// </summary>
    private static readonly string[] TITLE =
        {"FORM 5 WORDS", "USE HINT", "COLLECT BINGO", "UNLOCK FRAMES!"};

    private static readonly string[] trackGArray =
        {"form-5-words", "use-hints", "get-bingo", "unlock-frames"};

    private const string NEXT_BUTTON_TEXT = "NEXT";
    private const string DONE_BUTTON_TEXT = "LET’S GO!";

    private static readonly string[] DESCRIPTION =
    {
        "Play 5,6 and 7 letter words using the same set of letters", 
        "If you are stuck, use HINT to reveal a letter",
        "Fill all squares to collect a Bingo",
        "Play daily to earn Frames of Greatness!"
    };

    #region GAMEOBJECT REFERENCES

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENImage mainImage;

    [SerializeField] private WELRERENText title;
    [SerializeField] private WELRERENText description;
    [SerializeField] private WELRERENText buttonText;
    [SerializeField] private List<GameObject> activeIndicators;
    [SerializeField] private List<GameObject> inActiveIndicators;

    #endregion

    #region PREFAB REFERENCES

    [Space]
    [Header("PREFAB REFERENCES")]
    [SerializeField] private SpriteBundleReference _spriteBundleReference1;
    [SerializeField] private SpriteBundleReference _spriteBundleReference2;
    [SerializeField] private SpriteBundleReference _spriteBundleReference3;
    [SerializeField] private SpriteBundleReference _spriteBundleReference4;
    [SerializeField] private WELRERENImage _bgImage;
    [SerializeField] private SpriteBundleReference _bgImageSpriteBundleReference;

    #endregion

    #region PRIVATE VARIABLES

    /// <summary>
    /// 1-based current page, from 1 to MAX_SCREEN_COUNT; Initialize resets it to 1.
    /// </summary>
    private int screenIndex;

    #endregion

    private void Awake()
    {
        // The swipe subscription lasts from Awake to OnDestroy rather than only while the popup is
        // shown.
        Swiper.OnSuccessfullSwipe += PerformScreenSwitchOnSwipe;
    }

    private void OnDestroy()
    {
        Swiper.OnSuccessfullSwipe -= PerformScreenSwitchOnSwipe;
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Set before the base call so the first page is the one shown when PostShow runs.
        screenIndex = 1;
        return base.Initialize(parameters);
    }

    #region POSTSHOW FUNCTIONS

    //here we also set instruction text
    public override void PostShow()
    {
        _bgImage.sprite = _bgImageSpriteBundleReference.GetAsset();
        _spriteReferences.Add(0, _spriteBundleReference1);
        _spriteReferences.Add(1, _spriteBundleReference2);
        _spriteReferences.Add(2, _spriteBundleReference3);
        _spriteReferences.Add(3, _spriteBundleReference4);
        // The references are registered before ShowScreen, which looks up the current page in
        // _spriteReferences.
        base.PostShow();
        ShowScreen();
        // track_g was just set by ShowScreen, so the view event carries the first page's label.
        Track.TrackCounter("dialog", "", "", "how_to_play_dbh", "view", track_g);
    }

    #endregion

    #region NEXT AND PREV BUTTON FUNCIONS

    public void NextButtonClicked()
    {
        // On the last page the button closes the popup, and no next event is sent.
        if (screenIndex == MAX_SCREEN_COUNT)
        {
            track_f = "close";
            HardwareBackButtonPressed();
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "how_to_play_dbh", "next", track_g);
            NextScreen();
        }
    }

    private void NextScreen()
    {

        // Steps forward only from pages 1 to 3; on page 4 the same page is redrawn.
        if (screenIndex >= 1 && screenIndex < MAX_SCREEN_COUNT)
        {
            screenIndex++;
        }

        ShowScreen();
    }

    private void PreviousScreen()
    {
        // Steps back only from pages 2 to 4; on page 1 the same page is redrawn.
        if (screenIndex <= MAX_SCREEN_COUNT && screenIndex > 1)
        {
            screenIndex--;
        }

        ShowScreen();
    }

    #endregion

    private Sprite GetScreenSpriteForScreenIndex(int screenIndexToShow)
    {
        return _spriteReferences[screenIndexToShow].GetAsset();
    }

    #region SHOW SCREEN AND INDICATORS

    private void ShowScreen()
    {
        // This local 0-based index shadows the field: field value 1 maps to entry 0, and 4 maps to
        // entry 3.
        var screenIndex = this.screenIndex - 1;
        Sprite sprite = null;
        if (_sprites.ContainsKey(screenIndex))
        {
            sprite = _sprites[screenIndex];
        }
        else
        {
            sprite = GetScreenSpriteForScreenIndex(screenIndex);
            _sprites.Add(screenIndex, sprite);
        }

        mainImage.sprite = sprite;
        description.text = DESCRIPTION[screenIndex];
        title.text = TITLE[screenIndex];
        track_g = trackGArray[screenIndex];

        // Index 3, the fourth page, gets the done label; every other page gets NEXT.
        if (screenIndex == MAX_SCREEN_COUNT - 1)
        {
            buttonText.text = DONE_BUTTON_TEXT;
        }
        else
        {
            buttonText.text = NEXT_BUTTON_TEXT;
        }

        // Passes the 1-based field, which SetIndicators turns back into a 0-based index.
        SetIndicators(this.screenIndex);
    }

    private void SetIndicators(int index)
    {
        // All pages are first marked inactive and then the current one is flipped; both lists are
        // read with the same index, so inActiveIndicators needs at least as many entries as
        // activeIndicators.
        for (var i = 0; i < activeIndicators.Count; i++)
        {
            activeIndicators[i].SetActive(false);
            inActiveIndicators[i].SetActive(true);
        }

        inActiveIndicators[index - 1].SetActive(false);
        activeIndicators[index - 1].SetActive(true);
    }

    #endregion

    private void PerformScreenSwitchOnSwipe(SwipeDirection direction)
    {
        // A right swipe counts as forward and every other direction as back; both log the same
        // swipe event before moving.
        if (direction == SwipeDirection.Right)
        {
            Track.TrackCounter("dialog", "", "", "how_to_play_dbh", "swipe", track_g);
            NextScreen();
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "how_to_play_dbh", "swipe", track_g);
            PreviousScreen();
        }
    }

    #region BUTTON CLICK

    public void PopupBackgroundTapped()
    {
        // Tapping outside closes the popup only under the Test experiment value; otherwise the tap
        // does nothing.
        if (Experiments.PopupUi == (int)PopupUi.Test)
        {
            Track.TrackCounter("dialog", "", "", "how_to_play_dbh", "tap_out_close");
            HardwareBackButtonPressed();
        }
    }

    public void CloseButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "how_to_play_dbh", "close", track_g);
        HardwareBackButtonPressed();
    }

    #endregion
}
