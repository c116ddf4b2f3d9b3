/// <summary>
/// Kind of card in the home screen's active games strip.
/// </summary>
public enum ActiveGamesPanelType
{
    None,
    YourMove,
    AcceptDecline,
    TheirMove,
    Result
}
