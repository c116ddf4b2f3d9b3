/// <summary>
/// Report dialog opened from the chat block-or-report popup; it works as ChatReportPopupNew.
/// </summary>
public class ChatReportPopup : ChatReportPopupNew
{
}
