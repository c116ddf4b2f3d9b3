/*
 * Builds and drives a gameboard move panel for the solo series. InitPanel fills the pattern, glow,
 * bot and gift-box images and the level label from SoloSeriesManager, initialises the play button,
 * hooks the panel button to OnPanelButtonClicked and caches the play-button type from
 * SoloSeriesUIController. The click handler opens nothing itself; it only records tracking
 * counters. It takes the game id from the currently played game when a solo game is active, and
 * otherwise uses the active solo game id.
 */
using ZallaVan;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;
using StateMachine;
using System.Text;

public class GameboardSoloOptsSoloPanel : MovePanel
{
    #region Faction Sprites

    /// <summary>
    /// Bot portraits one to seven, picked in SetupSoloBotProfileImage by the bot-of-the-day value
    /// plus one; the seventh is also the fallback for any other value.
    /// </summary>
    [SerializeField]
    AssetBundleReference<Sprite> _soloBot1;

    [SerializeField]
    AssetBundleReference<Sprite> _soloBot2;

    [SerializeField]
    AssetBundleReference<Sprite> _soloBot3;

    [SerializeField]
    AssetBundleReference<Sprite> _soloBot4;

    [SerializeField]
    AssetBundleReference<Sprite> _soloBot5;

    [SerializeField]
    AssetBundleReference<Sprite> _soloBot6;

    [SerializeField]
    AssetBundleReference<Sprite> _soloBot7;

    [SerializeField]
    AssetBundleReference<Sprite> _soloPattern1Sprite;

    [SerializeField]
    AssetBundleReference<Sprite> _soloPattern2Sprite;

    [SerializeField]
    AssetBundleReference<Sprite> _giftBoxSprite;

    [SerializeField]
    AssetBundleReference<Sprite> _glowSprite;

    #endregion

    #region GAMEOBJECT_REFERENCES

    [Space]
    [Header("SOLO SERIES GAMEOBJECT REFERENCES")]
    [SerializeField]
    WELRERENText _levelText;

    [SerializeField]
    WELRERENImage _giftBoxImage;

    [SerializeField]
    WELRERENImage _botImage;

    [SerializeField]
    WELRERENImage[] _soloPattern1Images;

    [SerializeField]
    WELRERENImage[] _soloPattern2Images;

    [SerializeField]
    SoloSeriesPlayButtonV2 _soloPlayButton;

    [SerializeField]
    Button _soloPanelButton;

    [SerializeField]
    WELRERENImage _glowImage;

    #endregion

    /// <summary>
    /// Set at the end of InitPanel and read only by the second tracking counter in
    /// OnPanelButtonClicked.
    /// </summary>
    private SoloSeriesPlayButtonType _soloPlayButtonType;

    #region MOVE PANEL IMPLEMENTATION

    public override void OnPanelButtonClicked()
    {
        // Stays empty when no solo game is active, because the first branch below does nothing.
        string gameId = "";
        string activeSoloMpGameId = SoloSeriesManager.instance.GetActiveSoloMpGameId();
        if (string.IsNullOrEmpty(activeSoloMpGameId))
        {
        }
        else
        {
            // Both the manager instance and its current game may be null; either one leaves gameId
            // empty, so the fallback below applies.
            if (StateMachineManager.Instance != null && StateMachineManager.Instance.CurrentlyPlayedGame != null)
            {
                var currentGame = StateMachineManager.Instance.CurrentlyPlayedGame;
                gameId = currentGame.GetGameIdForTracking();
            }
        }

        // When no solo game is active, this reads the same empty or null id that was checked
        // above, so tracking receives no game id.
        if (string.IsNullOrEmpty(gameId))
        {
            gameId = SoloSeriesManager.instance.GetActiveSoloMpGameId();
        }

        // Each click records two counters. The panel number is sent 1-based, so PanelNumber 0 is
        // reported as "1".
        Track.TrackCounter("dialog", gameId, "", "next_game", "solo_series", (PanelNumber + 1).ToString(), "", "", "");

        // Same event as above, with "next_game" moved to the source slot and the cached
        // play-button type added.
        Track.TrackCounter("dialog", gameId, "next_game", SoloSeriesManager.instance.GetSoloSeriesPlayButtonTypeForTracking(_soloPlayButtonType), "solo_series", (PanelNumber + 1).ToString(), "", "", "");

        if (GameboardMoreGamesPopup.IsMoreGamesPromptEnabled)
        {
            // _mpGame comes from the MovePanel base class and gives the game type for the prompt's
            // continue counter.
            Track.TrackCounter("dialog", "", "", "more_games_prompt", "continue", _mpGame.GetGameTypeForTracking(), "", "", "");
        }
    }

    public override void InitPanel()
    {
        SetupImages();
        SetupSoloBotProfileImage();
        SetupGiftBox();
        SetupLevelText();
        // The listener is added and the button type is read only after every image and the level
        // text are in place.
        _soloPlayButton.Init();
        _soloPanelButton.onClick.AddListener(OnPanelButtonClicked);
        _soloPlayButtonType = SoloSeriesUIController.instance.GetSoloSeriesPlayButtonType();
    }

    #endregion

    #region  Sprite Setup

    private void SetupImages()
    {
        // Every image in each array gets the same sprite; an empty array is simply skipped.
        foreach (var image in _soloPattern1Images)
        {
            image.sprite = _soloPattern1Sprite.GetAsset();
        }

        foreach (var image in _soloPattern2Images)
        {
            image.sprite = _soloPattern2Sprite.GetAsset();
        }

        _glowImage.sprite = _glowSprite.GetAsset();

    }

    private void SetupLevelText()
    {
        var totalLevels = SoloSeriesManager.instance.GetNoOfGamesToPlay();
        var currentLevel = SoloSeriesManager.instance.GetActiveGameLevel();

        var levelText = new StringBuilder();
        // For example, active level 3 of 5 games gives "LEVEL 3 OF 5".
        levelText.Append("LEVEL ");
        levelText.Append(currentLevel);
        levelText.Append(" OF ");
        levelText.Append(totalLevels);

        _levelText.text = levelText.ToString();
    }

    private void SetupGiftBox()
    {
        var totalLevels = SoloSeriesManager.instance.GetNoOfGamesToPlay();
        var currentLevel = SoloSeriesManager.instance.GetActiveGameLevel();
        // The gift box is turned on only on the last level, when the current level equals the
        // total; on earlier levels this method leaves it unchanged.
        if (totalLevels == currentLevel)
        {
            _giftBoxImage.gameObject.SetActive(true);
            _giftBoxImage.sprite = _giftBoxSprite.GetAsset();
        }
    }


    private void SetupSoloBotProfileImage()
    {
        // The bot-of-the-day enum is shifted to 1-based. Enum value 0 maps to case 1 and
        // _soloBot1, and value 6 maps to case 7. Any value outside 0 to 6 falls to default and
        // also shows _soloBot7.
        int soloBotIndex = (int)SoloSeriesManager.instance.GetBotOfTheDay() + 1;
        switch (soloBotIndex)
        {
            case 1:
                _botImage.sprite = _soloBot1.GetAsset();
                break;
            case 2:
                _botImage.sprite = _soloBot2.GetAsset();
                break;
            case 3:
                _botImage.sprite = _soloBot3.GetAsset();
                break;
            case 4:
                _botImage.sprite = _soloBot4.GetAsset();
                break;
            case 5:
                _botImage.sprite = _soloBot5.GetAsset();
                break;
            case 6:
                _botImage.sprite = _soloBot6.GetAsset();
                break;
            case 7:
                _botImage.sprite = _soloBot7.GetAsset();
                break;
            default:
                _botImage.sprite = _soloBot7.GetAsset();
                break;
        }
    }
    #endregion
}
