using System.Text;
using WELREREN;
using UnityEngine;

/// <summary>
/// Active-game card for a game where it is the player's move; it shows the time left before the
/// game expires.
/// </summary>
public class YourMovePanelV2 : MovePanelV2
{
    [SerializeField] private WELRERENText _timerText;

    protected override void InitUI()
    {
        base.InitUI();
        if (_timerText != null)
        {
            _timerText.text = GetGameExpiringTime();
        }
    }

    /// <summary>
    /// Hours below one day, minutes below one hour; otherwise empty. Example: 5h 20m gives "5h left".
    /// </summary>
    private string GetGameExpiringTime()
    {
        StringBuilder expTextSB = new StringBuilder();
        if (_timeSpan.Days < 1 && _timeSpan.Hours >= 1)
        {
            expTextSB.Append(_timeSpan.Hours);
            expTextSB.Append("h left");
        }
        else if (_timeSpan.Days < 1 && _timeSpan.Hours < 1 && _timeSpan.Minutes >= 1)
        {
            expTextSB.Append(_timeSpan.Minutes);
            expTextSB.Append("m left");
        }
        return expTextSB.ToString();
    }

    public override void OnPanelButtonClicked()
    {
        Track.TrackCounter("main", "footer", "game", "your_move", "", "", "", "", "");
        SendActiveGameCardClickActionsTracking("open_game", "click");
        base.OnPanelButtonClicked();
    }

    public override void ChatButtonClicked()
    {
        base.ChatButtonClicked();
        SendActiveGameCardClickActionsTracking("open_game", "chat");
    }
}
