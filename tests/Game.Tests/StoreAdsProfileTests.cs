using System.Linq;
using System.Reflection;
using common_infra.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[Collection(StartedGame.Name)]
public class StoreAdsProfileTests
{
    static WellaLor.BaseScreen Top => PSScreenManager.GetTopMostBaseScreen();

    // The started game's new player goes on as the Player's taps take them (guest login, then skip the
    // tutorial board; the ad SDK starts at the login's end), synced with the server stand-in.
    public StoreAdsProfileTests()
    {
        Assert.True(Engine.RunUntil(() =>
        {
            NewPlayer.Act();
            return UserWrapper.loginDone && !string.IsNullOrEmpty(Game.GameInstance.RefId);
        }, 3000), "not signed in; top " + Top?.GetType().Name);
        Engine.RunUntil(() =>
        {
            NewPlayer.Act();
            return FTUEManager.Instance.isFTUEPlayed(FTUEManager.ACTION_SEQ_NAME_ONBOARDING) && !(FirstScene.Current is GameboardFtueScreenV2);
        }, 600);
        if (Top == null)
            ShowHome();
        Engine.Run(30);
    }

    static void ShowHome()
    {
        PSScreenManager.ShowScreen<HomeScreenV2>();
        Engine.Run(30);
    }

    static void ClosePopup()
    {
        if (Top is WellaLor.PopupScreen popup)
            popup.CheckHide();
        Engine.Run(30);
    }

    // The runtime config as the game downloads it ("key,value" under "r"), answered for this one sync.
    static void SetRuntime(string keyValue)
    {
        var server = UnityEngine.Networking.WebTransport.InProcess;
        UnityEngine.Networking.WebTransport.InProcess = ex =>
        {
            if (!ex.url.EndsWith("/runtime.json"))
                return server(ex);
            ex.responseCode = 200;
            ex.responseBody = System.Text.Encoding.UTF8.GetBytes("{\"lu\": 8, \"r\": \"" + keyValue + "\"}");
            return true;
        };
        try
        {
            string[] kv = keyValue.Split(',');
            RuntimeWrapper.Instance.SyncToServer("none", true);
            Assert.True(Engine.RunUntil(() => RuntimeWrapper.GetRuntimeString(kv[0]) == kv[1], 300));
        }
        finally
        {
            UnityEngine.Networking.WebTransport.InProcess = server;
        }
    }

    // The experiments running, as the server answers exp/fetch; the game allocates and reports back (exp/update).
    static void RunExperiments(string config)
    {
        GameServerHost.Server.ExperimentConfig = config;
        ExperimentWrapper.Instance.SyncToServer("none", true);
        Engine.Run(30);
    }

    // The no-ads times as the game's save keeps them (unlock, purchase; -1 for none).
    static void RestoreNoAds(long unlockTs, long purchaseTs)
    {
        var data = new JSONObject();
        data.AddField("nadk", PSUtil.StringifyInnerJson(new JSONObject("{\"nafut\":" + unlockTs + ",\"nappt\":" + purchaseTs + "}")));
        NoAdsManager.Instance.RestoreContent(data);
    }

    // Coins: the master inventory's "Coins" item granted goes to the wallet; spending takes coins off.
    [Fact]
    public void CoinsGrantedAsAnItemAndSpentChangeTheWallet()
    {
        int before = Economy.Instance.TotalCoins;
        InventoryManager.Instance.GrantItem("Coins", 50);
        Assert.Equal(before + 50, Economy.Instance.TotalCoins);
        Economy.Instance.SubtractCoins(20, "spend", "test");
        Assert.Equal(before + 30, Economy.Instance.TotalCoins);
        Assert.True(InventoryManager.Instance.IsItemAddedToInventory("Coins"));
    }

    // An item the master inventory does not list grants nothing; the wallet keeps no more than the coin maximum.
    [Fact]
    public void UnknownItemGrantsNothingAndTheWalletStopsAtTheMaximum()
    {
        int before = Economy.Instance.TotalCoins;
        InventoryManager.Instance.GrantItem("NoSuchItem", 50);
        Assert.Equal(before, Economy.Instance.TotalCoins);
        Assert.False(InventoryManager.Instance.IsItemAddedToInventory("NoSuchItem"));

        Economy.Instance.AddCoins(IAPScriptableObject.DEFAULT_COIN_MAX_VALUE);
        Assert.Equal(IAPScriptableObject.DEFAULT_COIN_MAX_VALUE, Economy.Instance.TotalCoins);
        Economy.Instance.Coins = before;
    }

    // Store: the footer's store button shows the store with a row for each coin pack.
    [Fact]
    public void StoreButtonShowsTheStoreWithEveryCoinPack()
    {
        ShowHome();
        Object.FindObjectOfType<BottomNavHud>(true).StoreButtonClicked();
        Engine.Run(30);
        Assert.IsType<StoreScreenV2>(Top);
        Assert.Equal(IAPManager.CoinPackages.Count, StoreScreenV2.instance.GetComponentsInChildren<IapPanel>(true).Length);
        ShowHome();
    }

    // Mini store: the popup the game opens when coins run short lists the coin packs too.
    [Fact]
    public void MiniStoreListsTheCoinPacks()
    {
        ShowHome();
        UIController.instance.ShowMiniStorePopup();
        Engine.Run(30);
        var mini = Assert.IsType<MiniStorePoupV2>(Top);
        Assert.NotEmpty(mini.GetComponentsInChildren<IapPanel>(true));
        ClosePopup();
    }

    // No-ads pack: bought (the billing hook approves it), ads are off; the pack lapses 365 days after purchase.
    [Fact]
    public void NoAdsPackTurnsAdsOffForAYear()
    {
        long now = PSUtil.GetCurrentTimestamp();
        RestoreNoAds(now, -1);
        try
        {
            PurchasingTestHooks.ApproveNextPurchase(NoAdsManager.Instance.GetNoAdsIapPackageFromPackageType(NoAdsPackageType.Basic).productId);
            NoAdsManager.Instance.PurchaseNoAdsPack(NoAdsPackageType.Basic, null);
            Engine.Run(10);
            Assert.True(NoAdsManager.Instance.IsNoAdsPackageActive());
            Assert.IsType<NoAdsPackPurchaseGratificationPopup>(Top);
            ClosePopup();

            RestoreNoAds(now - 400L * PSConstants.SECONDS_IN_DAY, now - 366L * PSConstants.SECONDS_IN_DAY);
            Assert.False(NoAdsManager.Instance.IsNoAdsPackageActive());
        }
        finally
        {
            RestoreNoAds(-1, -1);
        }
    }

    // Rewarded ads (watch to earn in the store), on for the player through the server stand-in's w2e_ads experiment:
    // each video watched pays the W2E reward up to the runtime's cap, then the store cools down and a click
    // pays nothing but tells the time left.
    [Fact]
    public void RewardedVideosInTheStorePayUntilTheCapThenCoolDown()
    {
        SetRuntime("w2e_cooldown,2#1#6:2#1#6");   // payer:non-payer, each videos#window hours#cooldown hours
        try
        {
            Assert.Equal(1, Experiments.W2EAds);
            Assert.Contains("w2e_ads:1:1", GameServerHost.Server.UserExperiments[UserWrapper.Instance.SyncId]);
            ShowHome();
            Object.FindObjectOfType<BottomNavHud>(true).StoreButtonClicked();
            Engine.Run(30);
            var panel = StoreScreenV2.instance.GetComponentsInChildren<W2ePanel>(true).Single();
            int reward = Economy.Instance.GetValueForNewEconomy(Game.GameInstance.IsPayer ? RuntimeWrapper.W2ERewardForPayer : RuntimeWrapper.W2ERewardForNonPayer);
            for (int i = 0; i < 2; i++)
            {
                Assert.True(Engine.RunUntil(() => GamesAdsManager.instance.CanShowRewardedVideoAd(), 900));
                int before = Economy.Instance.TotalCoins;
                panel.W2eButtonClicked();
                Assert.True(Engine.RunUntil(() => Economy.Instance.TotalCoins == before + reward, 900));
            }
            Assert.True(Engine.RunUntil(() => GamesAdsManager.instance.CanShowRewardedVideoAd(), 900));
            int capped = Economy.Instance.TotalCoins;
            panel.W2eButtonClicked();
            Engine.Run(300);
            Assert.Equal(capped, Economy.Instance.TotalCoins);
            Assert.StartsWith("More videos in", ToasterV2.instance.toasterText.text);
            Assert.InRange(GamesAdsManager.instance.GetTimeLeftInRewardedVideoCooldown(), 5 * PSConstants.SECONDS_IN_HOUR, 6 * PSConstants.SECONDS_IN_HOUR);
        }
        finally
        {
            SetRuntime("w2e_cooldown,1#1#1:2#1#1");
            GamesAdsDataManager.Instance.LocalData.RewardedVideosShownBeforeCooldownResetCountControl = 0;
            GamesAdsDataManager.Instance.LocalData.RewardedVideoCooldownStartTimeControl = 0;
            ShowHome();
        }
    }

    // With no experiment running every variant is control: no rewarded ads are offered.
    [Fact]
    public void WithoutTheExperimentNoRewardedAdIsOffered()
    {
        string standIns = GameServerHost.Server.ExperimentConfig;
        RunExperiments("");
        try
        {
            Assert.Equal(0, Experiments.W2EAds);
            Assert.False(GamesAdsManager.instance.CanShowRewardedVideoAd());
        }
        finally
        {
            RunExperiments(standIns);
        }
    }

    // An experiment's new version with fewer variants than the player's: the player moves to one the new version has.
    [Fact]
    public void ExperimentsNewVersionWithFewerVariantsMovesThePlayer()
    {
        string standIns = GameServerHost.Server.ExperimentConfig;
        try
        {
            RunExperiments(standIns + "two_arms:1:0:1:1:{0,1};");
            Assert.Equal(1, ExperimentWrapper.Instance.GetChosenVariant("two_arms"));
            RunExperiments(standIns + "two_arms:2:0:1:1:{1};");
            Assert.Equal(0, ExperimentWrapper.Instance.GetChosenVariant("two_arms"));
        }
        finally
        {
            RunExperiments(standIns);
        }
    }

    // Forced upgrade: a runtime minimum build above the installed one shows the force-upgrade popup; none without it.
    [Fact]
    public void RuntimeMinimumBuildAboveTheAppShowsForceUpgrade()
    {
        SetRuntime("afun," + (Util.GetVersionCode() + 1));
        try
        {
            Assert.True(UIController.instance.CheckAndShowForceUpgradePopup());
            Engine.Run(10);
            Assert.IsType<ForceUpgradePopup>(Top);
            ClosePopup();
        }
        finally
        {
            SetRuntime("afun,");
        }
        Assert.False(UIController.instance.CheckAndShowForceUpgradePopup());
    }

    // QA menu: the debug console's menu opens the QA dashboard; its best-match menu lists the matchmaking candidates.
    [Fact]
    public void DebugMenuOpensTheQaDashboardWhoseBestMatchMenuListsTheCandidates()
    {
        IngameDebugConsole.DebugLogManager.ClickDebugMenu();
        Engine.Run(10);
        var dashboard = Assert.IsType<QADashBoard>(Top);
        dashboard.MenuItems.Single(m => m.type == QAMenuItemsType.BestMatch).SubMenuEntry.onClick.Invoke();
        Engine.Run(10);
        var matches = RandomPlayersDataManager.instance.GetLocalBestMatchList();
        Assert.NotEmpty(matches);
        var rows = dashboard.GetComponentsInChildren<DebugBestMatchPanel>().Select(p => World.Field<WELREREN.WELRERENText>(p, "Name").text);
        Assert.Equal(matches.Select(p => p.Name).OrderBy(n => n), rows.OrderBy(n => n));
        ClosePopup();
    }

    // Settings: the header's settings button opens settings; the sound switch turns sound off and on (its knob takes
    // the state's colour); how to play opens its slides.
    [Fact]
    public void SettingsSwitchSoundAndShowHowToPlay()
    {
        ShowHome();
        Object.FindObjectOfType<TopNavHud>(true).SettingsButtonClicked();
        Engine.Run(30);
        var settings = Assert.IsType<SettingsScreen>(Top);
        bool on = SoundController.instance.GetSoundsState();
        var toggle = World.Field<WELRERENToggleSwitch>(settings, "soundToggle");
        settings.SoundToggleClicked();
        Engine.Run(30);
        Assert.Equal(!on, SoundController.instance.GetSoundsState());
        Assert.Equal((on ? toggle.disabledColor : toggle.enabledColor).ToString(), toggle.knob.GetComponent<UnityEngine.UI.Image>().color.ToString());
        settings.SoundToggleClicked();
        Assert.Equal(on, SoundController.instance.GetSoundsState());
        settings.HowToPlayClicked();
        Engine.Run(30);
        Assert.IsType<HowToPlayMiniPopup>(Top);
        ClosePopup();
    }

    // Support: a support mail reaches the server, and the player is told it went.
    [Fact]
    public void SupportMailReachesTheServer()
    {
        int before = GameServerHost.Server.SupportMails.Count;
        var mail = new JSONObject();
        mail.AddField("subject", "Help");
        FreshdeskSupportMailManager.instance.SendFreshDeskEmail(mail);
        Assert.True(Engine.RunUntil(() => GameServerHost.Server.SupportMails.Count > before, 120));
        Assert.Equal("Help", (string)GameServerHost.Server.SupportMails.Last()["subject"]);
        Assert.True(Engine.RunUntil(() => ToasterV2.instance != null && ToasterV2.instance.toasterText.text == "Player successfully reported", 120));
    }

    // Stats: the game's save read back on a device whose decimal mark is a comma keeps the words the player formed
    // ("12:40:") and a creation time stored in exponent form.
    [Fact]
    public void SavedStatsReadBackOnACommaDeviceKeepTheFormedWords()
    {
        var saved = Game.GameInstance.SaveContent(0);
        saved.SetField(Game.UNIQUE_WORDS_FORMED, "12:40:");
        saved.SetField(Game.CREATED, "1.6E+09");
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try { Game.GameInstance.RestoreContent(saved, 0); }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        Assert.Equal(1600000000L, Game.GameInstance.Created);
        Assert.Equal(new[] { 12, 40 }, Game.GameInstance.UniqueWordsFormed);
    }

    // Privacy: the server's privacy answer names no law for this player, so nothing is asked or blocked.
    [Fact]
    public void PrivacyWithNoLawAsksNothingAndBlocksNothing()
    {
        PSPrivacyHelper.Instance.CheckAndRequestForPrivacyStatus();
        Engine.Run(30);
        Assert.False(PSPrivacyHelper.Instance.IsPrivacyAcceptanceRequired());
        Assert.False(PSPrivacyHelper.Instance.BlockGameplay());
    }

    // The header's picture opens the profile; its edit button opens the profile popup (EditProfilePopupV2, or
    // EditProfilePopupV3 for players in the server's pop_up_ui experiment, added to the server stand-in's own for the player's act).
    static void OnProfilePopup<T>(System.Action<T> act) where T : WellaLor.PopupScreen
    {
        string standIns = GameServerHost.Server.ExperimentConfig;
        if (typeof(T) == typeof(EditProfilePopupV3))
            RunExperiments(standIns + ";pop_up_ui:1:9:1:1:{0,1}");
        try
        {
            ShowHome();
            Object.FindObjectOfType<TopNavHud>(true).ProfilePictureClicked();
            Engine.Run(30);
            Assert.IsType<ProfileScreen>(Top).EditProfileClicked();
            Engine.Run(30);
            act(Assert.IsType<T>(Top));
        }
        finally
        {
            RunExperiments(standIns);
            ShowHome();
        }
    }

    // Profile: the photo upload card's tap opens the device's gallery, and the photo picked there (the file
    // WORDGAME_GALLERY_IMAGE names, outside the game's data folder) shows on the open popup's upload card, whose
    // update button turns on, and is uploaded under the player's id as the player's custom picture and shows on
    // the home bar and the profile.
    [Fact]
    public void PickedPhotoShowsOnTheUploadCardAndIsUploaded() => OnProfilePopup<EditProfilePopupV2>(popup =>
    {
        string path = System.IO.Path.Combine(System.IO.Directory.CreateTempSubdirectory().FullName, "beach.png");
        System.IO.File.WriteAllBytes(path, new Texture2D(64, 48).EncodeToPNG());
        var upload = popup.GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.enabled && b.GetComponent<EditProfilePopupProfileImage>() != null);
        string syncId = UserWrapper.Instance.SyncId;
        try
        {
            System.Environment.SetEnvironmentVariable("WORDGAME_GALLERY_IMAGE", path);
            World.Tap(() => upload.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current)));
            Assert.True(Engine.RunUntil(() => World.Field<WELREREN.WELRERENImage>(upload.GetComponent<EditProfilePopupProfileImage>(), "playerImage").sprite?.texture.width == 64, 30));
            Assert.Same(popup, Top);
            Assert.True(World.Field<bool>(popup, "_updateProfileButtonActive"));
            Assert.True(Engine.RunUntil(() => GameServerHost.Server.Uploads.TryGetValue("profile_pics/" + syncId + ".jpg", out var up) && up.SequenceEqual(new Texture2D(64, 48).EncodeToJPG())
                && GameServerHost.Server.GameSaves.TryGetValue(syncId, out var save) && (string)save[Game.PROFILE_PIC_TYPE_SET] == "CUSTOM", 300));
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("WORDGAME_GALLERY_IMAGE", null);
        }
        Assert.All(new[] { World.Field<ProfileImage>(Object.FindObjectOfType<TopNavHud>(true), "_profileImage"), World.Field<ProfileImage>(Object.FindObjectOfType<ProfileScreen>(true), "profileImageFixed") },
            shown => Assert.Equal(64, World.Field<WELREREN.WELRERENImage>(shown, "playerImage").sprite.texture.width));
    });

    // Profile: a new name and a picture swiped to (the card after the photo upload's), saved in the profile popup,
    // reach the server's save.
    [Fact]
    public void ProfileEditSavesTheNewNameToTheServer() => OnProfilePopup<EditProfilePopupV2>(popup =>
    {
        string syncId = UserWrapper.Instance.SyncId;
        World.Field<ProfilesScroll>(popup, "profilesScroll").GetComponentInChildren<UnityEngine.UI.Extensions.HorizontalScrollSnap>(true).OnSelectionChangeEndEvent.Invoke(1);
        World.Field<WELREREN.WELRERENInputField>(popup, "inputField").text = "Robin";
        popup.OnInputValueChanged();
        popup.UpdateProfileButtonClicked();
        Assert.Equal("Robin", Game.GameInstance.Name);
        Assert.True(Engine.RunUntil(() => GameServerHost.Server.GameSaves.TryGetValue(syncId, out var save) && (string)save["nm"] == "Robin" && (string)save[Game.PROFILE_PIC_NAME] == "Bean", 300));
    });

    // A cancelled Apple sign-in from the profile popup takes the loading screen down: the popup is on top again.
    [Fact]
    public void CancelledAppleSignInReturnsToTheProfilePopup() => OnProfilePopup<EditProfilePopupV3>(popup =>
    {
        popup.AppleLogin();
        Assert.IsType<LoadingScreen>(Top);
        Engine.Run(30);
        Assert.Same(popup, Top);
    });
}
