/*
 * Shows how long the word of the day has left as text on a game board button, and opens its popup
 * on tap unless an action sequence is playing. The text is set only when Init is called and isn't
 * refreshed by this class.
 */
using WELREREN;
using System.Text;
using TMPro;
using UnityEngine;

public class GameboardWotdButton : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENText _timerText;

    public void Init()
    {
        SetupTimer();
    }

    private void SetupTimer()
    {
        System.TimeSpan timeSpan = WotdDataManager.instance.GetWotdRemainingTime();
        StringBuilder sb = new StringBuilder();

        // For 2 h 5 m left this shows "2h 5m"; a span under an hour shows, for example, "0h 45m".
        if (timeSpan.Hours >= 0 && timeSpan.Minutes >= 0)
        {
            sb.Append(timeSpan.Hours);
            sb.Append("h");
            sb.Append(" ");
            sb.Append(timeSpan.Minutes);
            sb.Append("m");
        }
        else if(timeSpan.Minutes > 0)
        {
            sb.Append(timeSpan.Minutes);
            sb.Append("m");
        }
        else if(timeSpan.Seconds > 0)
        {
            sb.Append(timeSpan.Seconds);
            sb.Append("s");
        }

        _timerText.text = sb.ToString();
    }

    public void WotdButtonClicked()
    {
        if (ActionSequenceManager.Instance.IsAnySequenceInPlay()) return;

        PSScreenManager.ShowPopup<WotdGameboardPopup>();
    }
}
