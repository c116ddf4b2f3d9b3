/*
 * Shows a first-time popup that points a spotlight at the daily showdown button.
 * CheckPopupRequirements decides whether it may appear. PostShow marks the intro as played, logs a
 * view, and fills each image from its asset bundle reference. It then starts a coroutine that
 * places the spotlight and the dialogue panel. The button's position comes from whichever
 * component registered onDailyShowdownPositionRequested. Tapping the spotlight hides the popup and
 * raises the game-mode click.
 */
using System.Collections;
using System.Collections.Generic;
using ZallaVan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using WellaLor;

public class DailyShowdownFtuePopup : BaseFtuePopup
{
    //================================================================================================================
    // Delegates
    
    public delegate Vector3 OnDailyShowdownPositionRequested();
    /// <summary>
    /// A handler must be registered before PositionSpotlight runs, because a null result makes its
    /// .Value call throw. If several handlers are registered, the last one's return value is used.
    /// </summary>
    public static OnDailyShowdownPositionRequested onDailyShowdownPositionRequested;

    //================================================================================================================
    // Serialized fields

    // Sprite references

    [Space, Header("SPRITE REFERENCES")]
	[SerializeField] AssetBundleReference<Sprite> _platformSprite;
	[SerializeField] AssetBundleReference<Sprite> _owlDoctorSprite;
    [SerializeField] AssetBundleReference<Sprite> _bot1Sprite;
    [SerializeField] AssetBundleReference<Sprite> _bot2Sprite;
    [SerializeField] AssetBundleReference<Sprite> _bot3Sprite;
    [SerializeField] AssetBundleReference<Sprite> _bot4Sprite;
    [SerializeField] AssetBundleReference<Sprite> _bot5Sprite;
    [SerializeField] AssetBundleReference<Sprite> _bot6Sprite;
    [SerializeField] AssetBundleReference<Sprite> _bot7Sprite;
    [SerializeField] AssetBundleReference<Sprite> _soloPattern1Sprite;
    [SerializeField] AssetBundleReference<Sprite> _soloPattern2Sprite;


    // Image references

    [Space, Header("IMAGE REFERENCES")]
	[SerializeField] WELRERENImage _platformImage;
	[SerializeField] WELRERENImage _owlDoctorImage;
    [SerializeField] WELRERENImage _bot1Image;
    [SerializeField] WELRERENImage _bot2Image;
    [SerializeField] WELRERENImage _bot3Image;
    [SerializeField] WELRERENImage _bot4Image;
    [SerializeField] WELRERENImage _bot5Image;
    [SerializeField] WELRERENImage _bot6Image;
    [SerializeField] WELRERENImage _bot7Image;
    [SerializeField] WELRERENImage[] _pattern1Images;
    [SerializeField] WELRERENImage[] _pattern2Images;

    [SerializeField] RectTransform _spotlightRectTransform;
    [SerializeField] RectTransform _panelRectTransform;

    //================================================================================================================
    // Constants;
    private const float DIALOGUE_Y_OFFSET = 538f;

    //================================================================================================================
    // Public methods

    public Vector3? RaiseOnDailyShowdownPositionRequested()
    {
        return onDailyShowdownPositionRequested?.Invoke();
    }

    /// <summary>
    /// Returns false when the PopupUi experiment is 0, and otherwise needs an existing
    /// SoloSeriesManager that reports CanShowFtue.
    /// </summary>
    public static bool CheckPopupRequirements()
    {
        if (Experiments.PopupUi == 0)
        {
            return false;
        }
        return SoloSeriesManager.instance != null && SoloSeriesManager.instance.CanShowFtue();
    }

	//_______________________________________________________________________________________________________________________________

	public override BaseScreen Initialize(params object[] parameters)
	{
		// Assigned before delegating to the base, so it is already set while base initialisation
		// runs.
		trackO = "solo_series_ftue";
		return base.Initialize(parameters);
	}

	public override void PostShow()
	{
		// The guard means the played flag is written only the first time.
		if (!FTUEManager.Instance.isFTUEPlayed("FTUE_Solo_series_intro"))
		{
			FTUEManager.Instance.SetFTUEPlayed("FTUE_Solo_series_intro");
		}

		Track.TrackCounter("dialog", "", "","solo_series_ftue", "view");
		
		LoadSprites();

		StartCoroutine(PositionSpotlight());
    }

	private IEnumerator PositionSpotlight()
	{
		// We need to wait for one frame so that the Solo series UI is properly positioned
		yield return new WaitForEndOfFrame();

		// The spotlight is moved in world space to the returned position of the daily showdown
		// button.
		Vector3 dailyShowdownButtonPosition = RaiseOnDailyShowdownPositionRequested().Value;
		_spotlightRectTransform.position = dailyShowdownButtonPosition;

		// Keeps the panel's x and sets its y to the spotlight's anchored y plus 538. For example,
		// a spotlight at y -400 puts the panel at 138.
		Vector3 dialoguePosition = new Vector3(_panelRectTransform.anchoredPosition.x, _spotlightRectTransform.anchoredPosition.y + DIALOGUE_Y_OFFSET);
		_panelRectTransform.anchoredPosition = dialoguePosition;
	}

	private void LoadSprites()
	{
		_platformImage.sprite = _platformSprite.GetAsset();
		_owlDoctorImage.sprite = _owlDoctorSprite.GetAsset();
		_bot1Image.sprite = _bot1Sprite.GetAsset();
		_bot2Image.sprite = _bot2Sprite.GetAsset();
		_bot3Image.sprite = _bot3Sprite.GetAsset();
		_bot4Image.sprite = _bot4Sprite.GetAsset();
		_bot5Image.sprite = _bot5Sprite.GetAsset();
		_bot6Image.sprite = _bot6Sprite.GetAsset();
		_bot7Image.sprite = _bot7Sprite.GetAsset();
		
		// Every image in each array gets the same pattern sprite, and GetAsset is called once per
		// image.
		foreach (WELRERENImage patternImage in _pattern1Images)
		{
			patternImage.sprite = _soloPattern1Sprite.GetAsset();
		}

		foreach (WELRERENImage patternImage in _pattern2Images)
		{
			patternImage.sprite = _soloPattern2Sprite.GetAsset();
		}
	}

	public void SpotlightTapped()
	{
        CheckHide();
        // The popup hides before the game-mode click is raised with true.
        GameModesSection.RaiseOnGameModeButtonClicked(true);

        Track.TrackCounter("dialog", "", "","solo_series_ftue", "game_modes");
    }
}
