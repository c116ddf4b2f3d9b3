using System.Linq;
using System.Reflection;
using Firebase.Database;
using UnityEngine;
using Xunit;

[Collection(StartedGame.Name)]
public class SocialAndRewardsTests
{
    static bool s_signedIn;

    // The started game taken on as the Player's new player takes it on (a guest, signed in with the server),
    // until the home screen or the player's saved game is back from the server; then home, as the tutorial's exit
    // would show it.
    static void SignedIn()
    {
        if (!s_signedIn)
            Engine.RunUntil(() => { NewPlayer.Act(); return FirstScene.Current is HomeScreenV2 || !string.IsNullOrEmpty(Game.GameInstance.RefId); }, 3000);
        s_signedIn = true;
        if (!(FirstScene.Current is HomeScreenV2))
            UIController.instance.ShowHomeScreen();
        Engine.Run(5);
        Assert.False(string.IsNullOrEmpty(UserWrapper.Instance.SyncId));
    }

    static T Top<T>() where T : WellaLor.BaseScreen => Assert.IsType<T>(PSScreenManager.GetTopMostBaseScreen());

    // The player goes home, closes the popup home may show first, and taps the chat button on the card of the game
    // (waiting on the opponent).
    static void ChatFromItsCard(MultiPlayerGame game)
    {
        UIController.instance.ShowHomeScreen();
        Engine.Run(30);
        (PSScreenManager.GetTopMostBaseScreen() as WellaLor.PopupScreen)?.CheckHide();
        Engine.Run(30);
        World.Tap(FirstScene.Current.GetComponentsInChildren<TheirMovePanelV2>().Single(p => p.MpGame.GameId == game.GameId).ChatButtonClicked);
    }

    [Fact]
    public void ChatMessageSentReachesTheDatabaseAndPushesToTheOpponent()
    {
        SignedIn();
        var game = World.AcceptedChallenge("Ann Lee");
        string opp = game.GetOpponentRefId();
        // The chat opens once the player has played a word: from the chat button on the game's card at home.
        string word = World.NextWord(game, out int row);
        World.PlayOnBoard(word, row);
        Assert.True(Engine.RunUntil(() => game.CurrentPlayer.GameStatus == StateMachine.StateMachineManager.GameStates.WaitForTurnState, 600));
        World.ClaimDailyLogin();
        // The opponent last played two hours ago.
        foreach (var g in MultiplayerGameDataManager.instance.GetTheirMoveMpGameList().Where(g => g.GameId == game.GameId))
            g.OpponentPlayer.LastPlayedTimeStamp = PSUtil.GetCurrentTimestamp() - 2 * PSConstants.SECONDS_IN_HOUR - 30;
        ChatFromItsCard(game);
        // The board opens on the chat, and offers the next games over it: the player closes them.
        Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is GameboardMoreGamesPopup, 600));
        World.Tap(() => Top<GameboardMoreGamesPopup>().CloseMoreGamesPopup(false));
        Engine.Run(10);
        var chat = Top<ChatScreen>();
        // Its header counts every minute since, not only those past the hour.
        Assert.Equal("Played 120 min ago", World.Field<WELREREN.WELRERENText>(chat, "_oppLastPlayedStatus").text);
        World.Field<WELREREN.WELRERENInputField>(chat, "_welrerenInputfield").text = " Good move ";
        chat.SendButtonClicked();
        Engine.Run(10);

        var push = Assert.Single(GameServerHost.Server.ChatPushes, p => (string)p["oppSyncId"] == opp);
        Assert.EndsWith(": Good move", (string)push["message"]);
        // The opponent's device reads its chat node as ChatManager reads one: the messages added from a server time on.
        var stored = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>();
        FirebaseDatabase.DefaultInstance.GetReference("chats/chat_st/" + opp).OrderByChild("st").StartAt(1)
            .ChildAdded += (sender, args) => stored.Add((System.Collections.Generic.Dictionary<string, object>)args.Snapshot.Value);
        Engine.Run(5);
        Assert.Equal("Good move", (string)Assert.Single(stored)["msg"]);

        // At home, the opponent's reply (their client's push to the player's chat node) shows as a banner.
        UIController.instance.ShowHomeScreen();
        Engine.Run(10);
        // The player claims the day's login reward that home shows first (its popup holds banners back while shown).
        if (PSScreenManager.GetTopMostBaseScreen() is DailyLoginPopupV2 login)
        {
            login.ClaimButtonClicked();
            Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is HomeScreenV2, 600));
        }
        string me = UserWrapper.Instance.SyncId;
        FirebaseDatabase.DefaultInstance.GetReference("chats/chat_st/" + me).Push().SetRawJsonValueAsync(new Newtonsoft.Json.Linq.JObject { ["chatId"] = ChatManager.instance.GetChatId(opp),
            ["senderSyncId"] = opp, ["msg"] = "Thanks", ["ts"] = PSUtil.GetCurrentTimestamp(), ["st"] = new Newtonsoft.Json.Linq.JObject { [".sv"] = "timestamp" } }.ToString());
        Engine.Run(10);
        var banner = Object.FindObjectOfType<CommonInGameNotif>(true);
        Assert.True(banner.gameObject.activeInHierarchy);
        Assert.Equal("Ann messaged you!", banner.GetComponentInChildren<TMPro.TMP_Text>(true).text);
    }

    // One push an opponent within the interval; another opponent still gets theirs.
    [Fact]
    public void ChatPushesToOneOpponentWaitForTheInterval()
    {
        SignedIn();
        ChatManager.instance.SendChatPushNotif("opp-push-1", "Me : hi");
        ChatManager.instance.SendChatPushNotif("opp-push-1", "Me : again");
        ChatManager.instance.SendChatPushNotif("opp-push-2", "Me : hi");
        Engine.Run(10);
        Assert.Equal(new[] { "opp-push-1", "opp-push-2" },
            GameServerHost.Server.ChatPushes.Select(p => (string)p["oppSyncId"]).Where(id => id.StartsWith("opp-push")));
    }

    // Block from the chat options (for players in the pop_up_ui experiment; the chat the game's card at home opens once
    // the player has played a word) mutes the opponent here and on the server; the same button then unblocks.
    [Fact]
    public void BlockingAnOpponentMutesThemAndTheSameButtonUnblocks()
    {
        SignedIn();
        var game = World.AcceptedChallenge("Bo Chen");
        string opp = game.GetOpponentRefId(), me = UserWrapper.Instance.SyncId;
        World.InExperiment("pop_up_ui:1:0:1:1:{0,1};", () => Experiments.PopupUi == 1, () =>
        {
            string word = World.NextWord(game, out int row);
            World.PlayOnBoard(word, row);
            // Waiting for the opponent, the board first offers the next games (the first time, until the player takes
            // one): the player takes the quick game, then goes home.
            Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is MoreGamesPopupNew, 600));
            World.Tap(Top<MoreGamesPopupNew>().GetComponentInChildren<MoreGamesQuickGamePanel>(true).PanelTapped);
            Engine.Run(60);
            ChatFromItsCard(game);
            // The board opens on the chat, and offers the next games over it: the player taps them away.
            Assert.True(Engine.RunUntil(() => PSScreenManager.GetTopMostBaseScreen() is MoreGamesPopupNew, 600));
            World.Tap(Top<MoreGamesPopupNew>().DismissPopup);
            Engine.Run(10);
            var chat = Top<ChatScreen>();

            World.Tap(chat.OptionsButtonClicked);
            World.Tap(Top<ChatBlockOrReportPopupNew>().BlockButtonClicked);
            Engine.Run(10);
            Assert.True(ChatManager.instance.CheckIfPlayerExistsInMutedPlayersList(opp));
            Assert.Contains(opp, GameServerHost.Server.MutedPlayers[me]);

            World.Tap(chat.OptionsButtonClicked);
            World.Tap(Top<ChatBlockOrReportPopupNew>().BlockButtonClicked);
            Engine.Run(10);
            Assert.False(ChatManager.instance.CheckIfPlayerExistsInMutedPlayersList(opp));
            Assert.DoesNotContain(opp, GameServerHost.Server.MutedPlayers[me]);
        });
    }

    // The opponent's picture on the board (for players in the profile_revamp experiment) opens their profile, whose
    // add friend button keeps them as a friend here and on the server.
    [Fact]
    public void AddingAFriendFromTheOpponentsProfileKeepsThemOnTheServer()
    {
        SignedIn();
        var game = World.AcceptedChallenge("Cy Diaz");
        string opp = game.GetOpponentRefId();
        World.InExperiment("profile_revamp:1:0:1:1:{0,1};", () => Experiments.ProfileRevamp == 1, () =>
        {
            World.Tap(FirstScene.Current.GetComponentInChildren<GameboardTopHUD>(true).OpponentImageClicked);
            Engine.Run(10);
            World.Tap(Top<OpponentProfileStatsPopupV2>().AddFriendButtonClicked);
            Engine.Run(10);
            Assert.True(FriendsDataManager.FriendsDataManagerInstance.CheckIfPlayerIsFriend(opp));
            Assert.Contains(opp, GameServerHost.Server.Friends[UserWrapper.Instance.SyncId]);
        });
    }

    // A friend already added, or no id, sends nothing more.
    [Fact]
    public void AFriendIsAddedOnce()
    {
        SignedIn();
        var friends = FriendsDataManager.FriendsDataManagerInstance;
        friends.AddFriend("opp-once");
        friends.AddFriend("opp-once");
        friends.AddFriend("");
        Engine.Run(10);
        Assert.Single(friends.InGameFriendsList, "opp-once");
        Assert.Single(GameServerHost.Server.Friends[UserWrapper.Instance.SyncId], "opp-once");
        Assert.DoesNotContain("", friends.InGameFriendsList);
    }

    // Another player who published their profile to the open search is found by a prefix of their name; a prefix
    // nobody has shows the no-result text.
    [Fact]
    public void SearchFindsAPlayerByNamePrefix()
    {
        SignedIn();
        var other = Newtonsoft.Json.Linq.JObject.Parse(Game.GameInstance.GetMiniProfile().ToString());
        other["syncId"] = "opp-search";
        other["nm"] = other["fnm"] = "Zorabel";
        other["ls"] = 2000;
        GameServerHost.Server.SearchProfiles["opp-search"] = other;
        PSScreenManager.ShowScreen<SearchScreen>();
        var screen = Assert.IsType<SearchScreen>(FirstScene.Current);
        var input = World.Field<WELREREN.WELRERENInputField>(screen, "_searchInputfield");

        input.text = "Zora";
        screen.SearchButtonClicked();
        Engine.Run(10);
        Assert.Equal("Zorabel", ProfileManager.profileManager.GetProfile("opp-search").Name);
        Assert.True(World.Field<GameObject>(screen, "_showingResultLabelSection").activeSelf);

        // A later search answering an older copy of the player's profile leaves the newer one the game keeps.
        other["nm"] = other["fnm"] = "Zoradine";
        other["ls"] = 1000;
        input.text = "Zor";
        screen.SearchButtonClicked();
        Engine.Run(10);
        Assert.Equal("Zorabel", ProfileManager.profileManager.GetProfile("opp-search").Name);
        Assert.Equal(2000, ProfileManager.profileManager.GetProfile("opp-search").LastSync);

        input.text = "Xqxq";
        screen.SearchButtonClicked();
        Engine.Run(10);
        Assert.True(World.Field<WELREREN.WELRERENText>(screen, "_noResultText").gameObject.activeSelf);
    }

    // A leaderboard is saved on every transition of its state machine (no history states or events are kept):
    // the status the machine moved to is the one the leaderboard keeps.
    [Fact]
    public void LeaderboardTransitionSavesTheNewStatus()
    {
        SignedIn();
        var data = LeaderBoardDataManager.Instance;
        var machine = StateMachine.LeaderBoardStateMachineManager.Instance;
        var lb = new LeaderBoard();
        data.CurrentLeaderBoard = lb;
        try
        {
            machine.FireLeaderBoardEvent(lb, StateMachine.LeaderBoardStateMachineManager.Events.Begin);
            Assert.NotEqual(StateMachine.LeaderBoardStateMachineManager.LeaderBoardStates.NotSet, lb.LeaderBoardStatus);
        }
        finally
        {
            data.CurrentLeaderBoard = null;
        }
    }

    // The quest centre is a native module: until it hands over its quests, the player gets a notice, not a screen.
    [Fact]
    public void QuestCentreNotReadyShowsANotice()
    {
        SignedIn();
        Assert.Empty(QuestCenterController.instance.QuestList);
        QuestCenterController.instance.ShowQuestCenterScreen();
        Assert.IsNotType<QuestCenterScreenV2>(FirstScene.Current);
        Assert.Equal("Quests Center will be ready soon", ToasterV2.instance.toasterText.text);

        // Tapped again while the notice fades out: the old notice goes, the new one stays.
        var first = ToasterV2.instance;
        Assert.True(Engine.RunUntil(() => !first.IsInvoking("HideToaster"), 300));
        QuestCenterController.instance.ShowQuestCenterScreen();
        var second = ToasterV2.instance;
        Assert.True(Engine.RunUntil(() => first == null, 60));
        Assert.True(second != null && second.gameObject.activeSelf);
    }
}
