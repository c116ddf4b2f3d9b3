/*
 * Popup that shows the word of the day as tiles with its first example's definition, plus share,
 * speech and close actions. PostShow fills the UI and then reports a view. Every action reports
 * through SendTracking with its own label.
 */
using WellaLor;
using WELREREN;
using UnityEngine;

public class WOTDPopup : PopupScreen
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private WOTDWordHolder wordHolder;

    [SerializeField]
    private WELRERENText meaning;

    public const string DEEP_LINK_SHARE_TEXT =
        "Having a dull-brain day? I learned a new word %WOTD%. Let’s have a match to play this on Word Bingo!";

    private DictionaryWord _wotd;

    private string _shareText;

    public override void PostShow()
    {
        base.PostShow();
        InitUI();
        SendTracking("view");
    }

    private void InitUI()
    {
        if (WotdDataManager.instance != null && WotdDataManager.instance.WOTD != null && !string.IsNullOrEmpty(WotdDataManager.instance.WOTD.Word))
        {
            _wotd = WotdDataManager.instance.WOTD;
            _shareText = DEEP_LINK_SHARE_TEXT.Replace("%WOTD%", _wotd.Word);
            wordHolder.Init(_wotd);
            if (_wotd.Examples != null && _wotd.Examples.Length != 0)
            {
                // Unlike the carousel card, the definition is shown here without quotes.
                meaning.text = _wotd.Examples[0].Defintion;
            }
        }
    }

    public void CloseButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        SendTracking("close");
        HardwareBackButtonPressed();
    }

    /// <summary>
    /// Background taps close the popup only in the BasicPopupRefactor experiment arm and are
    /// ignored in any other arm.
    /// </summary>
    public void PopupBackgroundTapped()
    {
        if (Experiments.PopupUi == (int) Experiments.PopupUiTypes.BasicPopupRefactor)
        {
            SendTracking("tap_out_close");
            HardwareBackButtonPressed();
        }
    }

    public void ChallengeButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // Shares the text built by InitUI, passing the string stored under the home_screen
        // preference key as the first argument.
        Util.ShareTo(PlayerPrefs.GetString("home_screen"), _shareText, "", "", "");
        SendTracking("share");
    }

    public void PlayTTSButtonClicked()
    {
        Util.PlayTextToSpeech(_wotd.Word);
        SendTracking("click");
    }

    /// <summary>
    /// All popup events share the dialog and wotd fields and differ only in the last label.
    /// </summary>
    private void SendTracking(string track_f = "")
    {
        Track.TrackCounter("dialog", "", "", "wotd", track_f);
    }
}
