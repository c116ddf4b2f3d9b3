/*
 * Runs the panel for a game where it is the player's turn. It shows either a time-left label or,
 * when the MOTD tag applies, a coin reward. UpdateTime recomputes the inherited _timeSpan from the
 * last play time plus the bot timeout and then reruns InitPanel, which rewrites the label and
 * rechecks the reward. Clicks are tracked, including one FTUE step, and the game is passed to
 * GameEvents.
 */
using System.Text;
using TMPro;
using UnityEngine;
using WELREREN;
using PS.PSRemoteConfig;

public class YourMovePanel : MovePanel 
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private WELRERENText timerText;
    [SerializeField]
    private WELRERENImage coinStackImage;
    [SerializeField]
    private WELRERENText coinsText;

    private Sprite coinStackSprite;
    /// <summary>
    /// Loaded on first access and cached.
    /// </summary>
    private Sprite CoinStackSprite
    {
        get
        {
            if(coinStackSprite == null)
            {
                coinStackSprite = (Sprite)WordOnAssetLoader.LoadAsset(coinStackSprite, PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE,
                                                                            "coin_stack_2", "common", true);
            }
            return coinStackSprite;
        }
    }

    private string GetGameExpiringTime()
    {
        StringBuilder expTextSB = new StringBuilder();
        // Uses the Hours and Minutes components, not totals. For example, 2h 59m gives "2h left"
        // and 45m gives "45m left". A span of a day or more, or under one minute, gives an empty
        // string.
        if(_timeSpan.Days < 1 && _timeSpan.Hours >= 1)
        {
            expTextSB.Append(_timeSpan.Hours);
            expTextSB.Append("h left");
        }
        else if(_timeSpan.Days < 1 && _timeSpan.Hours < 1 && _timeSpan.Minutes >= 1)
        {
            expTextSB.Append(_timeSpan.Minutes);
            expTextSB.Append("m left");
        }
        return expTextSB.ToString();
    }

    public override void InitPanel()
    {
        // Set the time
        timerText.text = GetGameExpiringTime();

        CheckAndShowCoinImage();
    }

    private void CheckAndShowCoinImage()
    {
        // This only turns the reward on. When CanShowMOTDTag is false, the coin image, coin text
        // and timer keep their current active state.
        if(CanShowMOTDTag())
        {
            coinStackImage.gameObject.SetActive(true);
            coinsText.gameObject.SetActive(true);
            
            StringBuilder coinTextSb = new StringBuilder("%REWARD% coins");
            // The reward value is passed through Economy.GetValueForNewEconomy before it is shown.
            coinTextSb.Replace("%REWARD%", Economy.Instance.GetValueForNewEconomy(RuntimeWrapper.MotdRewardValue).ToString());
            coinsText.text = coinTextSb.ToString();
            coinStackImage.sprite = CoinStackSprite;
            timerText.gameObject.SetActive(false);
        }
    }

    public override void OnPanelButtonClicked()
    {
        Track.TrackCounter("main", "footer", "game", "your_move", "", "", "", "", "");
        SendYourMoveClickTracking("open_game");
        if(BaseGameboardScreen.ShouldShowCoinIntroFTUE() && _mpGame.IsFirstRackFromFTUERacksList(3))
        {
            Track.TrackCounter("ftue", "step_4", "game_click", "", "", "", "", "", "");
        }
        GameEvents.RaiseOnMultiplayerGameClicked(_mpGame);
    }

    public void UpdateTime()
    {
        // BotTimeOutInMinutes is multiplied by 60 to add seconds to LastPlayed; for example, a
        // 1440-minute timeout adds 86400.
        long gameTimeOut = _mpGame.LastPlayed + (RuntimeWrapper.BotTimeOutInMinutes * 60);
        _timeSpan = Util.GetExpiringTimeSpan(gameTimeOut);
        InitPanel();
    }
}
