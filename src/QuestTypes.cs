/// <summary>
/// Quest kinds; the quest data names them by these names (parsed with Enum.Parse).
/// </summary>
public enum QuestTypes
{
    fbConnect,
    inviteFbMessenger,
    installGame,
    purchaseCoins,
    playMoves,
    useSwap,
    winGame,
    achieveBingo,
    chatWithFriend,
    completeGameInTime,
    completeModGame,
    completeQuickGame,
    playConsecutiveDays,
    startGameInTime,
    dailyQuestsPlayMoves,
    dailyQuestsUseSwaps,
    dailyQuestsWinGames,
}
