/// <summary>
/// Tracking words of the home screen panels, their bundles and the argument positions the panel
/// container reads.
/// </summary>
public static class Utility
{
    public const string RCS_MAIN = "main";
    public const string RCS_FOOTER = "footer";
    public const string RCS_GAME = "game";
    public const string RCS_MOTD = "motd";
    public const string RCS_RESULT = "result";
    public const string RCS_RESULTS = "results";
    public const string RCS_CLICK = "click";
    public const string RCS_REMATCH = "rematch";

    public const string HOME_SCREEN_BUNDLE = WordOnAssetLoader.HOMESCREEN_BUNDLE;
    public const string SOLO_SERIES_BUNDLE = WordOnAssetLoader.SOLO_SERIES_BUNDLE;

    public const int PARAM_INDEX_ZERO = 0;
    public const int PARAM_INDEX_ONE = 1;
}
