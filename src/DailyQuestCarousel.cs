/*
 * Fills the daily-quest carousel card and handles its play button. Init picks the first unclaimed
 * quest from QuestCenterController's daily list. It then writes that quest's description, and a
 * completed/total counter, into paired main and shadow texts. The play button opens a multiplayer
 * game that is waiting on the player's move and has been accepted. It falls back to a new instant
 * bot game when there are no such games or none is accepted.
 */
using common_infra.Unity.Sytezo.DataModels;
using System.Text;
using TMPro;
using UnityEngine;

public class DailyQuestCarousel : MonoBehaviour
{
    /// <summary>
    /// %TARGET% in each template is replaced by the quest's required progress.
    /// </summary>
    private const string SWAP_TEXT_DESCRIPTION = "Complete %TARGET% swaps";
    private const string WIN_TEXT_DESCRIPTION = "Win %TARGET% games";
    private const string MOVES_TEXT_DESCRIPTION = "Play %TARGET% moves";
    private const string TARGET = "%TARGET%";

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELREREN.WELRERENText _dqTaskDescriptionText = null;
    [SerializeField] private WELREREN.WELRERENText _dqTaskDescriptionTextShadow = null;

    [SerializeField] private WELREREN.WELRERENText _dqTaskProgressText = null;
    [SerializeField] private WELREREN.WELRERENText _dqTaskProgressShadowText = null;

    private QuestViewData _dailyQuestToShow = null;

    /// <summary>
    /// Leaves _dailyQuestToShow null when every quest is claimed; InitUI then shows no description.
    /// </summary>
    public void Init()
    {
        var dqList = QuestCenterController.instance.DailyQuestList;
        var count = dqList.Count;
        
        _dailyQuestToShow = null;
        // List order decides the pick: the first entry whose status is not CLAIMED wins.
        for (int i = 0; i < count; i++)
        {
            var quest = dqList[i];
            if (quest.status == (int) QuestStatus.CLAIMED)
                continue;
            _dailyQuestToShow = quest;
            break;
        }
        
        InitUI();
    }

    private void InitUI()
    {
        SetupDailyQuestDescription();
        SetupDailyQuestProgress();
    }

    private void SetupDailyQuestDescription()
    {
        var dqDesc = new StringBuilder();
        if (_dailyQuestToShow == null)
        {
            _dqTaskDescriptionText.text = string.Empty;
            _dqTaskDescriptionTextShadow.text = string.Empty;
            return;
        }
        // questType is a string holding an enum member name; Enum.Parse throws if it names no
        // QuestTypes member.
        QuestTypes dailyQuestTypes = (QuestTypes)System.Enum.Parse(typeof(QuestTypes), _dailyQuestToShow.questType);
        dqDesc.Append(GetDescriptionStringForDailyQuest(dailyQuestTypes));
        // Example: a dailyQuestsWinGames quest with reqProgress 5 reads "Win 5 games".
        dqDesc.Replace(TARGET, _dailyQuestToShow.reqProgress.ToString());

        _dqTaskDescriptionText.text = dqDesc.ToString();
        _dqTaskDescriptionTextShadow.text = dqDesc.ToString();
    }

    private void SetupDailyQuestProgress()
    {
        var progressText = new StringBuilder();
        var totalQuests = QuestCenterController.instance.DailyQuestList.Count;
        var totalQuestsCompleted = QuestCenterController.instance.GetTotalDailyQuestsCompletedToday();

        // Built as completed/total, e.g. "2/3" when two of three quests are done today.
        progressText.Append(totalQuestsCompleted);
        progressText.Append("/");
        progressText.Append(totalQuests);

        _dqTaskProgressText.text = _dqTaskProgressShadowText.text = progressText.ToString();
    }

    private string GetDescriptionStringForDailyQuest(QuestTypes dailyQuestTypes)
    {
        // Quest types outside the three handled cases yield an empty description.
        string dailyQuestDesc = string.Empty;
        switch (dailyQuestTypes)
        {
            case QuestTypes.dailyQuestsUseSwaps:
                dailyQuestDesc = SWAP_TEXT_DESCRIPTION;
                break;
            case QuestTypes.dailyQuestsWinGames:
                dailyQuestDesc = WIN_TEXT_DESCRIPTION;
                break;
            case QuestTypes.dailyQuestsPlayMoves:
                dailyQuestDesc = MOVES_TEXT_DESCRIPTION;
                break;
        }
        return dailyQuestDesc;
    }

    public void PlayButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Track.TrackCounter("main", "footer", "game", "dq_carousel", "", "", "", "", "");

        var yourMoveMpGames = MultiplayerGameDataManager.instance.GetYourMoveMpGamesList();
        // No games are waiting on the player's move, so a bot game is started instead.
        if (yourMoveMpGames == null || yourMoveMpGames.Count == 0)
        {
            //Play vs Bot
            CreateNewInstantBotGame();
            return;
        }

        MultiPlayerGame gameToBeShownFirst = yourMoveMpGames[0];

        if (!gameToBeShownFirst.IsAcceptedGame())
        {
            int notAcceptedCount = 0;
            int totalGamesToBePlayed = yourMoveMpGames.Count;
            // Each accepted game overwrites the choice, so the last accepted game in list order is
            // the one opened.
            for (int i = 0; i < totalGamesToBePlayed; i++)
            {
                MultiPlayerGame gameToBeChecked = yourMoveMpGames[i];

                if (!gameToBeChecked.CurrentPlayer.AcceptedGame)
                {
                    notAcceptedCount++;
                    continue;
                }

                gameToBeShownFirst = gameToBeChecked;
            }

            // Falls back to a bot game only when not one game in the list is accepted.
            if (notAcceptedCount == totalGamesToBePlayed)
            {
                CreateNewInstantBotGame();
                return;
            }
        }

        GameEvents.RaiseOnMultiplayerGameClicked(gameToBeShownFirst);
    }

    private void CreateNewInstantBotGame()
    {
        var multiPlayerGameDataManager = MultiplayerGameDataManager.instance;
        var botToPlay = multiPlayerGameDataManager.GetRandomBotToPlay();
        // When no bot is available, nothing is created and the click has no further effect.
        if (botToPlay != null)
        {
            string source = "dq_carousel";
            string trackPanel = "main";
            string trackSubPanel = "instant_bot";
            MultiPlayerGame.CreateNewGame(botToPlay, MultiPlayerGame.GameType.BOT, MultiPlayerGame.BotGameType.BOT_INSTANT,
                true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, true, false, MultiPlayerGame.GameboardGridType.GbDefault,
                false, false, source, trackPanel, trackSubPanel);
        }
    }
}
