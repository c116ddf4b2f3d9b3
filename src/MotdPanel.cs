/*
 * Shows a panel offering a game against the opponent in the base panel's data, labelled with a
 * coin reward. Clicking it starts that game and then raises the destroy event keyed by the Motd's
 * SyncId, which the container handles by removing this panel.
 */
using System.Text;
using WELREREN;
using TMPro;
using UnityEngine;

public class MotdPanel : MovePanel
{
    [Space, Header("GAMEOBJECT REFERENCES"), SerializeField]
    private WELRERENText motdRewardText;
    [SerializeField] private WELRERENImage coinStackImage;
    private Sprite coinStackSprite= null;

    /// <summary>
    /// Loads the coin stack sprite on first read and caches it, so later reads skip the loader.
    /// </summary>
    private Sprite CoinStackSprite {
        get
        {
            if (coinStackSprite == null)
            {
                coinStackSprite = (Sprite)WordOnAssetLoader.LoadAsset(coinStackSprite,
                    PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "coin_stack_2", "common", true);
            }

            return coinStackSprite;
        }
    }

    public override void OnPanelButtonClicked()
    {
        SendYourMoveClickTracking(Utility.RCS_MOTD);
        Track.TrackCounter(Utility.RCS_MAIN, Utility.RCS_FOOTER, Utility.RCS_GAME, Utility.RCS_MOTD, "", "", "", "", "");
        
        //start new game , remove motd panel
        string source = Utility.RCS_MOTD;
        string pageId = Utility.RCS_MAIN;
        string typeOfFriend = FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(_oppProfileData.RefId);
        // Bot opponents get the bot variant of the game type, and everyone else gets the regular
        // one.
        var gameType = _oppProfileData.IsBot ? MultiPlayerGame.GameType.BOT_MATCH_OF_THE_DAY : MultiPlayerGame.GameType.MATCH_OF_THE_DAY;
        MultiPlayerGame.CreateNewGame(_oppProfileData, gameType, MultiPlayerGame.BotGameType.NONE, true,
            MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, false, false,
            MultiPlayerGame.GameboardGridType.GbDefault, false, false, source, pageId, typeOfFriend);
        // Raised after the game is created; MovePanelContainer listens for it and destroys the
        // panel stored under this SyncId.
        GameEvents.RaiseOnGamePanelDestroyed(_motd.SyncId);
    }

    public override void InitPanel()
    {
        // The placeholder is replaced by the value Economy returns for the reward, so a value of
        // 50 gives "50 coins".
        StringBuilder sb = new StringBuilder("%REWARD% coins");
        sb.Replace("%REWARD%",Economy.Instance.GetValueForNewEconomy(RuntimeWrapper.MotdRewardValue).ToString());
        motdRewardText.text = sb.ToString();
        
        coinStackImage.sprite = CoinStackSprite;
    }
}
