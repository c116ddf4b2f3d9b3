using System.Linq;
using common_infra.Unity.Sytezo.DataModels;
using UnityEngine;
using Xunit;

[Collection(StartedGame.Name)]
public class QuestTests
{
    // The started game's new player leaves the tutorial as the Player's does (the quest centre starts when the login
    // flow completes); once the quest list is in, home.
    static void Home()
    {
        World.LeaveTutorial();
        Assert.True(Engine.RunUntil(() => QuestCenterController.instance.QuestList.Count > 0, 3000));
        if (!(FirstScene.Current is HomeScreenV2))
            UIController.instance.ShowHomeScreen();
        Engine.Run(5);
    }

    static QuestViewData Data(QuestCenterPanelV2 panel) => World.Field<QuestViewData>(panel, "QuestData");

    static QuestCenterPanelV2 Panel(string questId) =>
        PSScreenManager.GetTopMostTweenedScreen().GetComponentsInChildren<QuestCenterPanelV2>().Single(p => Data(p).questId == questId);

    // The quest list the quest centre sends shows on the quest screen; a word played completes the first-word
    // quest, and its claim (tapped twice) pays its coins once.
    [Fact]
    public void QuestCentreListShowsAndACompletedQuestsClaimPaysItsCoinsOnce()
    {
        Home();
        var quests = QuestCenterController.instance;

        Object.FindObjectOfType<BottomNavHud>().QuestButtonClicked();
        Engine.Run(10);
        Assert.IsType<QuestCenterScreenV2>(PSScreenManager.GetTopMostTweenedScreen());
        Assert.Equal(QuestViewData.CompositeStatus.IN_PROGRESS, (QuestViewData.CompositeStatus)Data(Panel("lq_first_word")).status);
        Assert.Equal("Play your first word", Data(Panel("lq_first_word")).description);
        // Daily quests open on the install day only where the runtime config says so; by default they wait.
        Assert.Empty(quests.DailyQuestList);
        // The quest list's info button prompts what the tasks are for.
        Object.FindObjectOfType<QuestPanelContainerV2>().InfoButtonClicked();
        Engine.Run(10);
        Assert.Equal("Complete tasks to claim rewards", Object.FindObjectOfType<QuestPromptV2>().GetComponentInChildren<WELREREN.WELRERENText>(true).text);

        Game.GameInstance.UpdateTurnParameters(8, "WORD");
        Assert.True(Engine.RunUntil(() => Data(Panel("lq_first_word")).status == (int)QuestViewData.CompositeStatus.COMPLETED, 300));
        // A banner tells the player the quest is done.
        var banner = Object.FindObjectOfType<QuestCenterInGameNotif>(true);
        Assert.True(banner.gameObject.activeInHierarchy);
        Assert.Equal("Quest completed! Claim reward now!", banner.GetComponentInChildren<TMPro.TMP_Text>(true).text);

        int coins = Economy.Instance.TotalCoins;
        Panel("lq_first_word").ClaimButtonClicked();
        Panel("lq_first_word").ClaimButtonClicked();
        Engine.Run(120);
        Assert.Equal(coins + 20, Economy.Instance.TotalCoins);
        Assert.DoesNotContain(quests.QuestList, q => q.questId == "lq_first_word");
    }

    // Daily quests open on the second day after install (not the first); two swaps complete today's swap quest, and
    // its claim in the daily quest popup that the game board's quest button opens (tapped twice) pays its coins once
    // and shows it claimed.
    [Fact]
    public void DailyQuestClaimInTheGameboardPopupPaysItsCoinsOnceAndShowsItClaimed()
    {
        Home();
        var quests = QuestCenterController.instance;
        long installDay = PSUtil.TimeOffSet;
        PSUtil.TimeOffSet += PSConstants.SECONDS_IN_DAY + PSConstants.SECONDS_IN_HOUR;
        try
        {
            Assert.False(quests.IsDailyQuestUnlocked());
            PSUtil.TimeOffSet += PSConstants.SECONDS_IN_DAY;
            Assert.True(quests.IsDailyQuestUnlocked());
            World.HomeModes().QuickGameButtonClicked();
            Assert.True(Engine.RunUntil(() => FirstScene.Current is GameboardScreen && quests.DailyQuestList.Count == 3, 300));

            Game.GameInstance.SetTotalSwapUsed();
            Game.GameInstance.SetTotalSwapUsed();
            Assert.True(Engine.RunUntil(() => quests.IsAnyDailyQuestRewardClaimable(), 300));

            Object.FindObjectOfType<GameboardTopHUDQuestCenterButton>(true).QuestCenterButtonClicked();
            Engine.Run(30);
            var panel = Object.FindObjectOfType<DailyQuestPopupV2>().GetComponentsInChildren<DailyQuestPanelV2>().Single(p => Data(p).questId == "dq_use_swaps");
            Assert.True(panel.IsTaskCompleted && !panel.HasClaimedReward);

            int coins = Economy.Instance.TotalCoins;
            panel.ClaimButtonClicked();
            panel.ClaimButtonClicked();
            Engine.Run(120);
            Assert.Equal(coins + 15, Economy.Instance.TotalCoins);
            Assert.True(panel.HasClaimedReward);
            Assert.Equal(3, quests.DailyQuestList.Single(q => q.questId == "dq_use_swaps").status);
        }
        finally
        {
            // Back to install day, with the quest list the quest centre gives then (no daily quests), for the other tests.
            PSUtil.TimeOffSet = installDay;
            SytezoQuestsManager.Instance.UpdateAllQuests();
            Engine.RunUntil(() => quests.DailyQuestList.Count == 0, 300);
        }
    }
}
