/*
 * Drives the footer panel for the solo series by choosing one of three looks from two inputs:
 * whether SoloSeriesManager reports the series complete, and the static flag
 * _soloSeriesLevelCompleted. OnSoloSeriesLevelCompleteForPanel sets that flag and a panel click
 * clears it. InitPanel runs the setup helpers, and each helper reads those same two inputs, so
 * calling InitPanel again after either input changes redraws the panel consistently. An incomplete
 * series shows the level text, mystery box and end timer. A complete series that was not just
 * finished is greyed and locked and shows the next bot; right after finishing it shows the
 * completed text for the current bot. UpdateTime refreshes only the countdown.
 */
using System.Collections.Generic;
using System.Text;
using Coffee.UIExtensions;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SoloSeriesPanel : MovePanel
{
    private readonly Vector3 PROFILE_PIC_SCALE_UP = new Vector3(0.75f, 0.75f, 0f);
    private readonly Vector3 PROFILE_PIC_ANCHORED_POSITION = new Vector3(28f, 0f);

    private readonly Vector3 NAME_TEXT_ANCHORED_POSITION = new Vector2(240, -39); 
    private readonly int NAME_TEXT_FONT_SIZE = 52;

    
    private readonly Vector3 LEVEL_TEXT_ANCHORED_POSITION = new Vector2(240, 52); 
    private readonly int LEVEL_TEXT_FONT_SIZE = 45;

    private static readonly Color32 NAME_TEXT_COLOR_NORMAL = new Color32(0x4c, 0x4e, 0x7d, 0xff);
    private static readonly Color32 NAME_TEXT_COLOR_SOLO_SERIES_COMPLETE = new Color32(0xf5, 0xf5, 0xff, 0xff);
    
    private static readonly Color32 LEVEL_TEXT_COLOR_NORMAL = new Color32(0x6f, 0x70, 0x96, 0xff);
    private static readonly Color32 LEVEL_TEXT_COLOR_SOLO_SERIES_COMPLETE = new Color32(0xf6, 0xf6, 0xf6, 0xff);

    private static readonly Color32 PANEL_COLOR_NORMAL = new Color32(0xdf, 0xe1, 0xff, 0xff);
    private static readonly Color32 PANEL_COLOR_GREYSCALED = new Color32(0xb0, 0xb2, 0xd6, 0xff);

    /// <summary>
    /// InitBackground matches these colors to background circles by index. Both arrays hold five
    /// entries, so _bgCircleImagesArr must not have more than five images.
    /// </summary>
    private static readonly Color32[] CIRCLE_COLOR_NORMAL_ARRAY = new Color32[5]
    {
            new Color32(0xff, 0xff, 0xff, 0x99),
            new Color32(0xff, 0xff, 0xff, 0x99),
            new Color32(0xff, 0xff, 0xff, 0x99),
            new Color32(0xff, 0xff, 0xff, 0xc4),
            new Color32(0xff, 0xff, 0xff, 0x99)
    };
    
    private static readonly Color32[] CIRCLE_COLOR_GREYSCALED_ARRAY = new Color32[5]
    {
            new Color32(0x95, 0x98, 0xc6, 0x99),
            new Color32(0x95, 0x98, 0xc6, 0x99),
            new Color32(0x95, 0x98, 0xc6, 0x99),
            new Color32(0x95, 0x98, 0xc6, 0xc4),
            new Color32(0x95, 0x98, 0xc6, 0x99)
    };

    [Space]
    [Header("SOLO SERIES GAMEOBJECT REFERENCES")]
    [SerializeField]
    private WELRERENText _levelText;

    [SerializeField]
    private WELRERENText _timerText;

    [SerializeField]
    private GameObject _tickObj;

    [SerializeField]
    private WELRERENText _nameText;

    [SerializeField]
    private GameObject _completedTextObj;

    [SerializeField]
    private GameObject _lockIcon;

    [SerializeField]
    private GameObject _mysteryBoxIcon;

    [SerializeField]
    private Image[] _bgCircleImagesArr;
    
    [SerializeField]
    private Image _panelBackground;

    [SerializeField]
    private UIEffect _greyScaleEffect;
    
    /// <summary>
    /// Static, so every SoloSeriesPanel shares it and it outlives panel rebuilds. It is true from a
    /// call to OnSoloSeriesLevelCompleteForPanel until the next click on a panel.
    /// </summary>
    private static bool _soloSeriesLevelCompleted;
    private static bool _completedPanelSeen;

    /// <summary>
    /// Opens either the active solo game or the solo series screen. An empty active game id sends
    /// the click to the interstitial. Otherwise only the first entry of GetSoloMpGames is compared.
    /// If its id differs, or the list is null or empty, an error is logged and nothing opens.
    /// </summary>
    public override void OnPanelButtonClicked()
    {
        SendYourMoveClickTracking("solo");
        string activeSoloMpGameId = SoloSeriesManager.instance.GetActiveSoloMpGameId();
        bool openSoloSeriesInterstitial = false;
        
        if(string.IsNullOrEmpty(activeSoloMpGameId))
        {
            openSoloSeriesInterstitial = true;
        }
        else
        {
            List<MultiPlayerGame> soloMpGames = MultiplayerGameDataManager.instance.GetSoloMpGames();
            if(soloMpGames != null && soloMpGames.Count > 0)
            {
                MultiPlayerGame activeMpGame = soloMpGames[0];
                if(activeMpGame != null && activeMpGame.GameId.Equals(activeSoloMpGameId))
                {
                    Track.TrackCounter("main", "footer", "game", "solo_series", "", "", "", "", "");
                    GameEvents.RaiseOnMultiplayerGameClicked(activeMpGame);
                }
                else
                {
                    PSGameUtil.LoggerError("SoloSeriesPanel", "OnPanelButtonClicked", "Not able to fetch the active soloMpGame " + activeSoloMpGameId);    
                }
            }
            else
            {
                PSGameUtil.LoggerError("SoloSeriesPanel", "OnPanelButtonClicked", "Not active solo games were found");    
            }
        }

        if(openSoloSeriesInterstitial)
        {
            Track.TrackCounter("main", "footer", "game", "solo_series", "", "", "", "", "");
            // The flag is read here, before it is cleared below, so the screen gets true only when
            // the series is complete and a level completion was reported since the last click.
            bool isSoloSeriesCompleted = SoloSeriesManager.instance.IsSoloSeriesComplete() && _soloSeriesLevelCompleted;
            SoloSeriesUIController.instance.ShowSoloSeriesScreen(isSoloSeriesCompleted);
        }

        // Cleared on every click, including the game-opening path, so the completed look lasts for
        // one click. The panel is not redrawn here; InitPanel has to run again for the change to
        // show.
        if(_soloSeriesLevelCompleted)
        {
            _soloSeriesLevelCompleted = false;
        }
    }

    public override void InitPanel()
    {
        // Profile Image of current bot
        SetupSoloBotProfileImage();

        // Initialize background circle colors and panel color
        InitBackground();

        // init level text
        InitLevelText();

        // init timer
        InitTimerText();

        // Tick Image
        if(SoloSeriesManager.instance.IsSoloSeriesComplete())
        {
            _tickObj.SetActive(true);
        }
        else
        {
            _tickObj.SetActive(false);
        }

        // For Solo series completed, show the completed text after the level has been completed
        if(SoloSeriesManager.instance.IsSoloSeriesComplete() && _soloSeriesLevelCompleted)
        {
            _completedTextObj.SetActive(true);
        }
        else
        {
            _completedTextObj.SetActive(false);
        }

        // Name of the solo bot at this index
        InitSoloBotName();

        // check for lock object
        SetupLockIcon();

        // check if greyscale effect need to be applied
        CheckAndSetGreyscaleEffect();
    }

    /// <summary>
    /// Picks the greyscale palette only for a complete series that was not just finished. For
    /// example, a complete series with the flag false gives PANEL_COLOR_GREYSCALED, while the flag
    /// true keeps the normal colors.
    /// </summary>
    private void InitBackground()
    {
        Color32[] circleColorArr = CIRCLE_COLOR_NORMAL_ARRAY;
        Color32 panelColor = PANEL_COLOR_NORMAL;

        if(SoloSeriesManager.instance.IsSoloSeriesComplete() && !_soloSeriesLevelCompleted)
        {
            panelColor = PANEL_COLOR_GREYSCALED;
            circleColorArr = CIRCLE_COLOR_GREYSCALED_ARRAY;
        }

        // Set background circle color
        for(int i = 0; i < _bgCircleImagesArr.Length; i++)
        {
            Image bgCircleImage = _bgCircleImagesArr[i];
            bgCircleImage.color = circleColorArr[i];
        }

        // Set panel bg colors
        _panelBackground.color = panelColor;
    }

    /// <summary>
    /// Three cases. In the just-finished state the level text is hidden and the mystery box is left
    /// as it was. A complete series that was not just finished shows the start timer string in the
    /// completion color and hides the mystery box. Otherwise the level string and the mystery box
    /// are shown.
    /// </summary>
    private void InitLevelText()
    {
        Color normalLevelTextColor = LEVEL_TEXT_COLOR_NORMAL;
        if(_soloSeriesLevelCompleted && SoloSeriesManager.instance.IsSoloSeriesComplete())
        {
            _levelText.gameObject.SetActive(false);
        }
        else if(!_soloSeriesLevelCompleted && SoloSeriesManager.instance.IsSoloSeriesComplete())
        {
            _levelText.gameObject.SetActive(true);
            _levelText.text = SoloSeriesUIController.instance.GetStartTimerTextString();
            normalLevelTextColor = LEVEL_TEXT_COLOR_SOLO_SERIES_COMPLETE;

            // Mystery Box
            _mysteryBoxIcon.SetActive(false);
        }
        else
        {
            _levelText.gameObject.SetActive(true);
            _levelText.text = SoloSeriesUIController.instance.GetLevelTextString();

            // Mystery Box
            _mysteryBoxIcon.SetActive(true);
        }

        _levelText.color = normalLevelTextColor;
    }

    private void InitTimerText()
    {
        // The end timer is hidden only in the locked state, where the level text shows the start
        // timer instead.
        if(!_soloSeriesLevelCompleted && SoloSeriesManager.instance.IsSoloSeriesComplete())
        {
            _timerText.gameObject.SetActive(false);
        }
        else
        {
            _timerText.gameObject.SetActive(true);
            _timerText.text = SoloSeriesUIController.instance.GetEndTimerTextString();
        }
    }

    private void InitSoloBotName() 
    {
        int botOfTheDayIndex = (int)SoloSeriesManager.instance.GetBotOfTheDay();
        Color32 normalNameColor = NAME_TEXT_COLOR_NORMAL;

        StringBuilder botNameSb = new StringBuilder();
        botNameSb.Append("Daily Showdown");
        botNameSb.Append(" ");
        botNameSb.Append("-");
        botNameSb.Append(" ");

        // In the locked state the name shows the next bot: the index is advanced and wraps after
        // 6, so 2 becomes 3 and 6 becomes 7 and then 0. SetupSoloBotProfileImage applies the same
        // step, so name and picture agree.
        if(!_soloSeriesLevelCompleted && SoloSeriesManager.instance.IsSoloSeriesComplete())
        {
            botOfTheDayIndex = botOfTheDayIndex + 1; 
            if(botOfTheDayIndex > 6)
            {
                botOfTheDayIndex = 0;
            }

            normalNameColor = NAME_TEXT_COLOR_SOLO_SERIES_COMPLETE;
        }

        // The finished text reads "Daily Showdown - " followed by the bot's first name.
        string botFirstName = Util.GetFirstName(SoloSeriesManager.instance.GetSoloBotProfile(botOfTheDayIndex).Name);
        botNameSb.Append(botFirstName);
        _nameText.text = botNameSb.ToString();
        _nameText.color = normalNameColor;
    }

    /// <summary>
    /// Can be called repeatedly. It writes only while the timer is visible, so it does not undo the
    /// hidden state chosen in InitTimerText.
    /// </summary>
    public void UpdateTime()
    {
        if(_timerText.gameObject.activeSelf)
        {
            _timerText.text = SoloSeriesUIController.instance.GetEndTimerTextString();
        }
    }

    /// <summary>
    /// Static, so it can be called without a panel instance. It only sets the flag; the look
    /// changes the next time InitPanel runs.
    /// </summary>
    public static void OnSoloSeriesLevelCompleteForPanel()
    {
        _soloSeriesLevelCompleted = true;
    }

    private void SetupLockIcon()
    {
        // Uses the same condition as CheckAndSetGreyscaleEffect and InitBackground, so in one
        // InitPanel pass the lock icon, greyscale effect and greyed colors turn on and off
        // together.
        if(SoloSeriesManager.instance.IsSoloSeriesComplete() && !_soloSeriesLevelCompleted)
        {
            _lockIcon.SetActive(true);
        }
        else
        {
            _lockIcon.SetActive(false);
        }
    }

    private void CheckAndSetGreyscaleEffect()
    {
        if(SoloSeriesManager.instance.IsSoloSeriesComplete() && !_soloSeriesLevelCompleted)
        {
            _greyScaleEffect.enabled = true;
        }
        else
        {
            _greyScaleEffect.enabled = false;
        }
    }

    private void SetupSoloBotProfileImage() 
    {
        // The index from GetBotOfTheDay is cast to int before the same next-bot wrap used in
        // InitSoloBotName.
        int botIndex = (int)SoloSeriesManager.instance.GetBotOfTheDay();
        
        // if the solo series is finished, set the next day bot if player has not completed the series
        if(SoloSeriesManager.instance.IsSoloSeriesComplete() && !_soloSeriesLevelCompleted)
        {
            botIndex = botIndex + 1;
            if(botIndex > 6) 
            {
                botIndex = 0;
            }
        }

        ProfileData botProfileData = SoloSeriesManager.instance.GetSoloBotProfile(botIndex);
        movePanelObjects.profileImage.Setup(botProfileData);
    }
}
