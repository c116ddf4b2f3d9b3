/// <summary>
/// Popup UI experiment values (Experiments.PopupUi) for the standardized popups. BaseStyle keeps
/// a popup's own layout and animations.
/// </summary>
public static class PopupUiConfig
{
    public const int BaseStyle = 0;
}
