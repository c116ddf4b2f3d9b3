using System;
using System.Linq;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using DynamicLinks = Firebase.DynamicLinks.DynamicLinks;

// The Player's start and nothing more: its new player taps from the first frame, as the Player's does.
public class PlayerStart
{
    public PlayerStart() => World.Start();
}

public class InviteTests : IClassFixture<PlayerStart>
{
    const string InviteText = "Can you beat me in a game of Word Bingo?\nDownload now for free! ";

    static bool s_signedIn;

    // The started game's new player goes on as a guest named "Guest" and leaves the tutorial, tapping as soon as each
    // screen waits, as the Player does (the invite links are made for a named player); then home.
    static void SignedIn()
    {
        if (!s_signedIn)
            Assert.True(Engine.RunUntil(() => { NewPlayer.Act(); return !string.IsNullOrEmpty(Game.GameInstance.RefId) && FTUEManager.Instance.isFTUEPlayed(FTUEManager.ACTION_SEQ_NAME_ONBOARDING); }, 3000));
        s_signedIn = true;
        Engine.Run(60);
        UIController.instance.ShowHomeScreen();
        Engine.Run(5);
    }

    // The text the device's share sheet was given by the share calls made since `from`.
    static string Shared(int from) =>
        (string)Assert.Single(DeviceLog.Calls.Skip(from), c => c.Method == "putExtra" && ((string)c.Args[1]).StartsWith(InviteText)).Args[1];

    // The deep link a shared dynamic link carries (its "link" parameter).
    static string DeepLink(string dynamicLink) =>
        Uri.UnescapeDataString(new Uri(dynamicLink).Query.TrimStart('?').Split('&').Single(p => p.StartsWith("link=")).Substring(5));

    // The friends tab lists the player's friends: without the add-friends experiment (FriendScreen), once the player
    // connects Facebook there, a card for the Facebook friend who plays, whom the device's contacts module finds on the
    // server; with it (FriendsScreenV2), the player's friends. Its invite opens the share sheet with the invite text and
    // the player's friends-screen link, which names the player as the inviter.
    [Fact]
    public void FriendsTabListsFriendsAndInviteSharesThePlayersLink()
    {
        SignedIn();
        string ann = World.OtherUser("Ann Lee", "US", new JObject { ["lt"] = "1", ["fbId"] = "fb-ann" });
        World.OtherUser("Bo Kay", "US", new JObject { ["lt"] = "1", ["fbId"] = "fb-bo" });
        FacebookTestHooks.SetFriends("fb-guest", "fb-ann", "fb-cy");
        FacebookTestHooks.LogInNextAs("fb-guest", "Guest", "guest@example.com");
        UnityEngine.Object.FindObjectsOfType<BottomNavHud>().Single(b => b.gameObject.activeInHierarchy).FriendsButtonClicked();
        Engine.Run(10);
        Assert.IsType<FriendScreen>(FirstScene.Current).ConnectFaceBookClicked();
        Assert.True(Engine.RunUntil(() => ProfileManager.profileManager.CheckIfProfileExists(ann), 1200));
        UIController.instance.ShowHomeScreen();
        Engine.Run(5);
        UnityEngine.Object.FindObjectsOfType<BottomNavHud>().Single(b => b.gameObject.activeInHierarchy).FriendsButtonClicked();
        Engine.Run(10);
        var card = Assert.Single(Assert.IsType<FriendScreen>(FirstScene.Current).GetComponentsInChildren<FriendPanel>());
        Assert.Equal("Ann", World.Field<WELREREN.WELRERENText>(card, "name").text);
        UIController.instance.ShowHomeScreen();
        Engine.Run(5);
        GameServerHost.Server.ExperimentConfig = "add_friends:1:0:1:1:{0,1}";
        ExperimentWrapper.Instance.SyncToServer("none", true);
        Assert.True(Engine.RunUntil(() => Experiments.Friends == 1, 300));
        // The player's first friend, added from a recommended card on the tab, fades in on the friends list.
        UnityEngine.Object.FindObjectsOfType<BottomNavHud>().Single(b => b.gameObject.activeInHierarchy).FriendsButtonClicked();
        Engine.Run(10);
        Assert.Empty(FriendsDataManager.FriendsDataManagerInstance.InGameFriendsList);
        FirstScene.Current.GetComponentInChildren<RecommendedFriendCard>(false).AddFriendButtonClicked();
        Engine.Run(120);
        Assert.Equal(1f, FirstScene.Current.GetComponentInChildren<FriendPanelV2>(false).GetComponent<CanvasGroup>().alpha);
        UIController.instance.ShowHomeScreen();
        Engine.Run(5);
        ProfileManager.profileManager.profileMap["opp-invite-friend"] = new ProfileData("opp-invite-friend", "", "Ann Lee");
        FriendsDataManager.FriendsDataManagerInstance.AddFriend("opp-invite-friend");
        Engine.Run(10);

        UnityEngine.Object.FindObjectsOfType<BottomNavHud>().Single(b => b.gameObject.activeInHierarchy).FriendsButtonClicked();
        Engine.Run(10);
        var screen = Assert.IsType<FriendsScreenV2>(FirstScene.Current);
        Assert.Contains(FriendsSectionScroll.FriendsCardDataModelList, f => f.SyncId == "opp-invite-friend" && f.ProfileData.Name == "Ann Lee");
        Assert.Equal(FriendsSectionScroll.FriendsCardDataModelList.Count, screen.GetComponentsInChildren<FriendPanelV2>().Length);

        int from = DeviceLog.Calls.Count;
        screen.InviteButtonClicked();
        string link = PlayerPrefs.GetString("friends_screen");
        Assert.StartsWith("https://links.wordgame.example/", link);
        Assert.Equal(InviteText + "\n" + link, Shared(from));
        Assert.Contains(DeviceLog.Calls.Skip(from), c => c.Method == "startActivity");
        Assert.Equal("https://share.wordgame.example/misc_web_server/wordon/WebPages/wobi.html?data=" + UserWrapper.Instance.SyncId +
            ":fb-guest:Guest:3&tracker=bt4yfly&campaign=friends_screen_staging", DeepLink(link));
    }

    // A player who has played the tutorial games opens an invite: a game against the inviter starts (kept on the
    // server, the board shown). The same link again is expired and starts nothing; the player's own link starts nothing.
    [Fact]
    public void OpeningAnInviteStartsAGameAgainstTheInviterOnce()
    {
        SignedIn();
        FTUEManager.Instance.SetFTUEPlayed(FTUEManager.ACTION_SEQ_NAME_2);
        string invite = "https://share.wordgame.example/misc_web_server/wordon/WebPages/wobi.html?data=opp-inviter::Ann:3&tracker=bt4yfly&campaign=friends_screen_staging";
        DynamicLinks.OpenLink(invite);
        Engine.Run(30);
        var game = StateMachine.StateMachineManager.Instance.CurrentlySelectedGame;
        Assert.Equal("opp-inviter", game.GetOpponentRefId());
        Assert.Equal("Ann", game.GetOpponentName());
        Assert.True(GameServerHost.Server.Games.ContainsKey(game.GameId));
        Assert.IsType<GameboardScreen>(FirstScene.Current);

        int games = GameServerHost.Server.Games.Count;
        DynamicLinks.OpenLink(invite);
        DynamicLinks.OpenLink(PlayerPrefs.GetString("friends_screen"));
        Engine.Run(30);
        Assert.Equal(games, GameServerHost.Server.Games.Count);
        // The expired link's error banner shows.
        var banner = UnityEngine.Object.FindObjectOfType<ErrorInGameNotif>(true);
        Assert.True(banner.gameObject.activeInHierarchy);
        Assert.Equal("Link Expired", banner.GetComponentInChildren<TMPro.TMP_Text>(true).text);
    }

    // A banner tapped away, then the next one on the same panel: the first banner's close, still waiting when it was
    // tapped, does not hide the next one early.
    [Fact]
    public void TappedBannerLeavesTheNextBannerUp()
    {
        SignedIn();
        GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline.");
        Engine.Run(30);
        var banner = UnityEngine.Object.FindObjectOfType<ErrorInGameNotif>(true);
        Assert.True(banner.gameObject.activeInHierarchy);
        banner.GetComponentInChildren<UnityEngine.UI.Button>(true).onClick.Invoke();
        Engine.Run(30);
        Assert.False(banner.gameObject.activeInHierarchy);
        GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline.");
        Engine.Run(60);
        Assert.True(banner.gameObject.activeInHierarchy);
    }

    // The create screen lists the best matches as cards, among them a player of the server the matchmaking module
    // found for the game's next request (the periodic update's, five minutes on); its challenge-a-friend shares the
    // create screen's link.
    [Fact]
    public void CreateScreenListsBestMatchesAndSharesItsInvite()
    {
        SignedIn();
        // A player abroad: the staging build asks for the global buckets.
        string other = World.OtherUser("Flo Gee", "IN");
        PSUtil.TimeOffSet += 301;
        Assert.True(Engine.RunUntil(() => ProfileManager.profileManager.profileMap.ContainsKey(other), 4000));
        PSScreenManager.ShowScreen<CreateScreen>("home");
        Engine.Run(5);
        var screen = Assert.IsType<CreateScreen>(FirstScene.Current);
        var matches = RandomPlayersDataManager.instance.GetLocalBestMatchList();
        Assert.Contains(matches, p => p.RefId == other);
        Assert.Equal(matches.Count, screen.GetComponentsInChildren<BestMatchCardSmall>().Length);

        int from = DeviceLog.Calls.Count;
        screen.ChallengeFriendClicked();
        Assert.Equal(InviteText + "\n" + PlayerPrefs.GetString("create_screen"), Shared(from));
        Assert.EndsWith("campaign=create_screen_staging", DeepLink(PlayerPrefs.GetString("create_screen")));
    }
}
