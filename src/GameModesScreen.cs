/*
 * Shows the game modes screen. On PostShow it initialises the bingo hunt and daily showdown cards,
 * builds availableGameModes from their out flags, records when the screen was shown, and tracks
 * the view. The back button tracks the exit and returns to the home screen.
 */
using DBH;
using WellaLor;
using System.Text;
using UnityEngine;

public class GameModesScreen : TweenedScreen
{
    /// <summary>
    /// This is static so the cards' play handlers can track it. Its possible values are "", "dbh_",
    /// "daily_showdown" and "dbh_daily_showdown".
    /// </summary>
    public static string availableGameModes = string.Empty;
    private bool _playSheenOnSoloCard = false;

    [SerializeField]
    private GameModeCardDBH _gameModeCardDbh;
    [SerializeField]
    private GameModeCardDailyShowdown _gameModeCardDailyShowdown;

    public override BaseScreen Initialize(params object[] parameters)
    {
        if(parameters.Length != 0)
        {
            // When parameters are passed, the first one must be a bool. It decides whether the
            // solo card plays its sheen.
            _playSheenOnSoloCard = (bool) parameters[0];
        }

        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        bool dbhAvailable;
        _gameModeCardDbh.Init(out dbhAvailable);
        bool dailyShowdownAvailable;
        _gameModeCardDailyShowdown.Init(out dailyShowdownAvailable, _playSheenOnSoloCard);

        StringBuilder s = new StringBuilder();
        if (dbhAvailable) 
        {
            s.Append("dbh");
            s.Append("_");
        }

        if (dailyShowdownAvailable) 
        {
            s.Append("daily_showdown");
        }

        availableGameModes = s.ToString();

        // The timestamp is stored after the cards are set up. Game modes buttons compare against
        // it on later days to decide whether to show a dot.
        LastScreenShownTimes.Instance.SetLastScreenShownTimestamp<GameModesScreen>(PSUtil.GetCurrentTimestamp(), false);
        Track.TrackCounter("dialog", "", availableGameModes, "game_modes", "view", "", "", "", "");
    }

    public override void HardwareBackButtonPressed()
    {
        UIController.instance.ShowHomeScreen();
        Track.TrackCounter("dialog", "", availableGameModes, "game_modes", "back", "", "", "", "");
    }
}
