/// <summary>
/// Kind of game panel shown in the home screen's game lists and in the more-games popup.
/// </summary>
public enum MovePanelType
{
    None,
    YourMovePanel,
    AcceptDeclinePanel,
    TheirMovePanel,
    ResultPanel,
    CompletedPanel,
    MotdPanel,
    SoloSeriesPanel,
    DBHPanel
}
