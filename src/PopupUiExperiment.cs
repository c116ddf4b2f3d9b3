/// <summary>
/// Popup UI experiment values (Experiments.PopupUi) for the screen manager. Inactive keeps the
/// original popups.
/// </summary>
public static class PopupUiExperiment
{
    public const int Inactive = 0;
}
