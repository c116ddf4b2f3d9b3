/*
 * Word-of-the-day popup. After the base show, it fills a letter-tile layout with the current word
 * in upper case, sets up a step section, writes a countdown and sends a "view" tracking counter.
 * Its button handlers speak the word aloud, close the popup, or start a game. Play resumes the
 * first your-move multiplayer game if any exists; otherwise it creates an instant bot game against
 * a random bot.
 */
using System;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WOTDPopupV2: BaseDealsAndSalesPopup
{
    [SerializeField] private WOTDLetterTileLayout _letterTileLayout;
    [SerializeField]private WELREREN.WELRERENText _timerText;
    [SerializeField]private RectTransform _timerTextLayoutRectTransform;
    [SerializeField]private RectTransform _timerMainLayoutRectTransform;
    [SerializeField]private WotdStepSection _wotdStepSection;
    
    /// <summary>
    /// Assigned only in InitUI when a non-empty word exists; otherwise it keeps its prior value.
    /// </summary>
    private DictionaryWord _wotd;
    
    public override void PostShow()
    {
        base.PostShow();
        InitUI();
        SendTracking("view");
    }
    
    private void InitUI()
    {
        // Every link in the chain is checked, so the tiles are filled only when a real word is
        // present.
        if (WotdDataManager.instance != null && WotdDataManager.instance.WotdData.Wotd != null && !string.IsNullOrEmpty(WotdDataManager.instance.WotdData.Wotd.Word))
        {
            _wotd = WotdDataManager.instance.WotdData.Wotd;
            _letterTileLayout.Init(_wotd.Word.ToUpper());
        }

        _wotdStepSection.Init();
        SetupTimerText();
    }

    private void SetupTimerText()
    {
        var remainingTime = WotdDataManager.instance.GetWotdRemainingTime();
        var timerString = new StringBuilder();
        // Only the largest non-zero unit leads. For example, 2 hours and 5 minutes gives "2h 5m",
        // 0 hours and 45 minutes gives "45m", and only 30 seconds gives "30s". When all three are
        // zero, the text is empty.
        if (remainingTime.Hours > 0)
        {
            timerString.Append(remainingTime.Hours);
            timerString.Append("h");
            timerString.Append(" ");
            timerString.Append(remainingTime.Minutes);
            timerString.Append("m");
        }
        else if (remainingTime.Minutes > 0)
        {
            timerString.Append(remainingTime.Minutes);
            timerString.Append("m");
        }
        else if (remainingTime.Seconds > 0)
        {
            timerString.Append(remainingTime.Seconds);
            timerString.Append("s");
        }
        _timerText.text = timerString.ToString();
        
        // Rebuilds the text's layout and then its enclosing layout right away, inner first, so
        // both fit the new string in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_timerTextLayoutRectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(_timerMainLayoutRectTransform);
    }
    
    private void SendTracking(string track_f = "")
    {
        // Only the action label changes between calls; "dialog" and "wotd" tag every event from
        // this popup.
        Track.TrackCounter("dialog", "", "", "wotd", track_f, "", "", "", "");
    }
    
    public void PlayTextToSpeechButtonClicked()
    {
        Util.PlayTextToSpeech(_wotd.Word);
        SendTracking("click");
    }

    public void CloseButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        SendTracking("close");
        // Closing reuses the hardware back-button path, so both routes dismiss the popup the same
        // way.
        HardwareBackButtonPressed();
    }

    public void PlayNowButtonClicked()
    {
        var multiplayerGameDataManager = MultiplayerGameDataManager.instance;
        var yourMoveGames = multiplayerGameDataManager.GetYourMoveMpGamesList();
        // These three values go to CreateNewGame as extra data in this order; the section position
        // is left empty.
        string wotdEntrypoint = "random";
        string page_section = "main";
        string page_section_pos = string.Empty;
        if (yourMoveGames.Count > 0)
        {
            // Index 0 is the first game in the list returned by the manager.
            GameEvents.RaiseOnMultiplayerGameClicked(yourMoveGames[0]);
        }
        else
        {
            var botPlayer = multiplayerGameDataManager.GetRandomBotToPlay();
            // If no bot is available, the handler does nothing and the popup stays open.
            if (botPlayer != null)
            {
                MultiPlayerGame.CreateNewGame(
                    botPlayer, 
                    MultiPlayerGame.GameType.BOT, 
                    MultiPlayerGame.BotGameType.BOT_INSTANT, 
                    true, 
                    MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL,
                    true,
                    false,
                    MultiPlayerGame.GameboardGridType.GbDefault, 
                    false,
                    false,
                    new object[]
                    {
                        wotdEntrypoint,
                        page_section,
                        page_section_pos,
                    });
            }
        }
    }
}
