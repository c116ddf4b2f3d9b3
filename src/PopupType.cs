/// <summary>
/// Popup UI experiment variants (Experiments.PopupUi) for the opponent stats popup.
/// </summary>
public enum PopupType
{
    Type1 = 1
}
