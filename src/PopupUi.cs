/// <summary>
/// Variants of the popup UI experiment (Experiments.PopupUi) read by the daily bingo hunt UI:
/// Prod keeps the original popups, Test shows the new ones.
/// </summary>
public enum PopupUi
{
    Prod = 0,
    Test = 1
}
