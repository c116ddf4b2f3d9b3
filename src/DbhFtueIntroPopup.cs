/*
 * Runs the intro tutorial for the daily game mode. CheckPopupRequirements gates it on a non-zero
 * experiment value, the mode being unlocked and neither tutorial flag being set. Once shown,
 * PostShow fills the serialized images from their asset bundle references and starts a coroutine
 * that, a frame later, asks the static delegate for the button's world position, moves the
 * spotlight there and lifts the dialogue above it. Tapping the spotlight opens the game mode,
 * while tapping outside closes through the back-button path.
 */
using ZallaVan;
using WELREREN;
using System.Collections;
using UnityEngine;

/// <summary>
/// Intro tutorial that spotlights the daily game mode button.
/// </summary>
public class DbhFtueIntroPopup : BaseFtuePopup
{
    /// <summary>
    /// A subscriber returns the button's world position, which the spotlight is moved to.
    /// </summary>
    public delegate Vector3 OnDailyShowdownPositionRequested();

    /// <summary>
    /// Added to the spotlight's anchored y to place the dialogue above it, in the spotlight's
    /// anchored units.
    /// </summary>
    private const float DIALOGUE_Y_OFFSET = 490f;

    [Space]
    [Header("GAMEOBJECT_REFERENCES")]

    [SerializeField]
    private WELRERENImage profileImage1;

    [SerializeField]
    private WELRERENImage profileImage2;

    [SerializeField]
    private WELRERENImage profileImage3;

    [SerializeField]
    private WELRERENImage frameImage1;

    [SerializeField]
    private WELRERENImage frameImage2;

    [SerializeField]
    private WELRERENImage frameImage3;

    [SerializeField]
    private WELRERENImage profile1Glow;

    [SerializeField]
    private WELRERENImage profile2Glow;

    [SerializeField]
    private WELRERENImage profile3Glow;

    [SerializeField]
    private WELRERENImage globeImage1;

    [SerializeField]
    private WELRERENImage globeImage2;

    [SerializeField]
    private WELRERENImage owlImage;

    [SerializeField]
    private WELRERENImage leafImage1;

    [SerializeField]
    private WELRERENImage leafImage2;

    [Space]
    [Header("ASSETBUNDLE_REFERENCES")]

    [SerializeField]
    private AssetBundleReference<Sprite> profileImage1Reference;

    [SerializeField]
    private AssetBundleReference<Sprite> profileImage2Reference;

    [SerializeField]
    private AssetBundleReference<Sprite> profileImage3Reference;

    [SerializeField]
    private AssetBundleReference<Sprite> frameImage1Reference;

    [SerializeField]
    private AssetBundleReference<Sprite> frameImage2Reference;

    [SerializeField]
    private AssetBundleReference<Sprite> frameImage3Reference;

    [SerializeField]
    private AssetBundleReference<Sprite> globeImageReference;

    [SerializeField]
    private AssetBundleReference<Sprite> owlImageReference;

    [SerializeField]
    private AssetBundleReference<Sprite> leafImageReference;

    [SerializeField]
    private AssetBundleReference<Sprite> profileGlowBundleReference;

    /// <summary>
    /// With several subscribers, only the last one's returned position reaches the caller.
    /// </summary>
    public static OnDailyShowdownPositionRequested OnGameModeButtonPositionRequested;

    /// <summary>
    /// The nullable result is null when nothing is subscribed.
    /// </summary>
    public Vector3? RaiseOnGameModeButtonPositionRequested()
    {
        return OnGameModeButtonPositionRequested?.Invoke();
    }

    public static bool CheckPopupRequirements()
    {
        // A zero experiment value turns the tutorial off before the unlock check runs.
        if (Experiments.DbhOptsV2 == 0)
        {
            return false;
        }

        // A missing data manager counts as locked.
        bool dbhUnlocked = DbhDataManager.instance != null && DbhDataManager.instance.IsDailyBingoHuntUnlocked();

        // Shown only if neither this intro nor the older daily tutorial has played.
        return dbhUnlocked && !FTUEManager.Instance.isFTUEPlayed("dbhFtue") && !FTUEManager.Instance.isFTUEPlayed("dbhIntroFtue");
    }

    public override void PostShow()
    {
        base.PostShow();
        // Sprites are assigned after base.PostShow, so the base show logic runs before the images
        // are filled.
        LoadSprites();
        StartCoroutine(PositionSpotlight());
        // Marked played as soon as it's shown, not on close.
        FTUEManager.Instance.SetFTUEPlayed("dbhIntroFtue");

        Track.TrackCounter("dialog", "", "", "dbh_intro", "view");
    }

    private void LoadSprites()
    {
        profileImage1.sprite = profileImage1Reference.GetAsset();
        profileImage2.sprite = profileImage2Reference.GetAsset();
        profileImage3.sprite = profileImage3Reference.GetAsset();

        frameImage1.sprite = frameImage1Reference.GetAsset();
        frameImage2.sprite = frameImage2Reference.GetAsset();
        frameImage3.sprite = frameImage3Reference.GetAsset();

        // One glow sprite is shared by all three profiles; the globe and leaf sprites are likewise
        // each shared by two images.
        profile1Glow.sprite = profileGlowBundleReference.GetAsset();
        profile2Glow.sprite = profileGlowBundleReference.GetAsset();
        profile3Glow.sprite = profileGlowBundleReference.GetAsset();

        globeImage1.sprite = globeImageReference.GetAsset();
        globeImage2.sprite = globeImageReference.GetAsset();

        owlImage.sprite = owlImageReference.GetAsset();

        leafImage1.sprite = leafImageReference.GetAsset();
        leafImage2.sprite = leafImageReference.GetAsset();
    }

    private IEnumerator PositionSpotlight()
    {
        // Wait for the first frame for the daily showdown button to be properly positioned
        yield return new WaitForEndOfFrame();
        // Throws if no listener is subscribed, since .Value of a null result fails.
        Vector3 dailyShowdownButtonPosition = RaiseOnGameModeButtonPositionRequested().Value;
        // The world position is set first so the anchored y read next reflects the button's spot.
        spotLightRect.position = dailyShowdownButtonPosition;
        // Example: spotlight anchored y of 100 puts the dialogue at 590, keeping its current x.
        Vector3 dialoguePosition = new Vector3(popupRect.anchoredPosition.x, spotLightRect.anchoredPosition.y + DIALOGUE_Y_OFFSET);
        popupRect.anchoredPosition = dialoguePosition;
    }

    public void SpotlightTapped()
    {
        // The popup starts hiding before the game-mode click is raised.
        CheckHide();
        // Tapping the spotlight closes the popup and opens the game mode as if its button was
        // clicked.
        GameModesSection.RaiseOnGameModeButtonClicked(false);
        Track.TrackCounter("dialog", "", "", "dbh_intro", "game_modes");
    }

    public override void DismissPopup()
    {
        // Tap-out is tracked separately from the spotlight tap before the shared back-button
        // close.
        Track.TrackCounter("dialog", "", "", "dbh_intro", "tap_out_close");
        HardwareBackButtonPressed();
    }
}
