/// <summary>
/// Notification channels; the name is the channel id LocalNotificationManager registers
/// ("WordBingo" and "WordBingoChannel1".."WordBingoChannel4").
/// </summary>
public enum LocalNotifChannelID
{
    WordBingo,
    WordBingoChannel1,
    WordBingoChannel2,
    WordBingoChannel3,
    WordBingoChannel4,
}
