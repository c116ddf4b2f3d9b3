/*
 * Popup that looks up a word's definitions and lets the player share it or challenge with it.
 * Initialize takes the word and an opponent flag. PostShow then fetches the word, sets up the
 * share button for that flag and marks the dictionary tutorial as played. If the fetch has to wait
 * on the network, the popup hides behind a loading logo and a 4-second timer waits to close it
 * with an error; the success callback cancels that timer. Closing by button, back key or
 * background tap all goes through HardwareBackButtonPressed, which reports the close to
 * game-action listeners.
 */
using ObsaRioInRoomPurchaseUnity;
using System.Text;
using TMPro;
using UnityEngine;
using static Util;

public class DictionaryPopup : WellaLor.PopupScreen
{
    private const string SHARE = "Share";
    private const string CHALLENGE = "Challenge";
    /// <summary>
    /// Seconds to wait for a pending word fetch before giving up.
    /// </summary>
    private const float TIME_FOR_TIMEOUT = 4f;
    /// <summary>
    /// GetShareText fills in %WORD% and %LINK%.
    /// </summary>
    private const string SHARE_TEXT_USER = "Bet you can’t make the word %WORD% on Word Bingo! %LINK% \nPlay Word Bingo now to improve your vocabulary!";
    private const string SHARE_TEXT_OPPONENT = "I just learnt the word %WORD%.\nImprove your vocabulary too by playing Word Bingo! Download now: %LINK% \nPlay Word Bingo now to improve your vocabulary!";

    private readonly Vector2 SHARE_ICON_USER_POSITION = new Vector2(100f, 0f);
    private readonly Vector2 SHARE_ICON_OPPONENT_POSITION = new Vector2(74f, 0f);

    private readonly Vector4 SHARE_TEXT_MARGIN_USER = new Vector4(57f, 0f, 0f, 0f);
    private readonly Vector4 SHARE_TEXT_MARGIN_OPPONENT = new Vector4(100f, 0f, 0f, 0f);

    [SerializeField] private WOTDWordHolder _wordHolder = null;
    [SerializeField] private WELREREN.WELRERENText _meaning = null;
    [SerializeField] private WELREREN.WELRERENText _shareButtonText = null;
    [SerializeField] private RectTransform _shareIconRT = null;

    [SerializeField] private GameObject _loadingLogo = null;
    [SerializeField] private GameObject _popup = null;

    private string _word;
    private bool _isOpponent;
    private DictionaryWord _dictionaryWord;
    private System.Action<DictionaryWord> _onWordFetched;

    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        // Expects the word as parameter 0 and a boxed bool as parameter 1; otherwise _word and
        // _isOpponent keep their previous values.
        if (parameters.Length > 1 && parameters[0] is string)
        {
            _word = parameters[0] as string;
            _isOpponent = (bool)parameters[1];
        }

        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();
        GetWordAndInitWordHolder();
        InitShareButton();
        CheckAndSetDictionaryFtue();
    }

    private void GetWordAndInitWordHolder()
    {
        // The callback is stored in _onWordFetched so OnDestroy can remove the same delegate from
        // DictionaryManager's success event. A null return means the word is not ready yet and the
        // callback will deliver it later.
        var word = DictionaryManager.instance.GetWordInfo(_word.ToLower(), _onWordFetched = (word) =>
        {
            ToggleLoadingLogo(false);
            TogglePopup(true);
            _dictionaryWord = word;
            InitWordAndMeaning();
        });

        if (word == null)
        {
            // Offline with nothing returned: notify and close at once rather than wait for the
            // timeout.
            if (!UIController.instance.CheckForInternet(false))
            {
                GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
                HardwareBackButtonPressed();
            }
            else
            {
                ToggleLoadingLogo(true);
                TogglePopup(false);
                // Invoked by name, so renaming CheckAndShowTryAgainNotif silently breaks this
                // timeout.
                Invoke("CheckAndShowTryAgainNotif", TIME_FOR_TIMEOUT);
            }
        }
        else
        {
            InitWordAndMeaning();
        }
    }

    private void CheckAndSetDictionaryFtue()
    {
        if (!FTUEManager.Instance.isFTUEPlayed("Dictionary"))
        {
            FTUEManager.Instance.SetFTUEPlayed("Dictionary");
        }
    }

    private void InitShareButton()
    {
        if (_isOpponent)
        {
            _shareButtonText.margin = SHARE_TEXT_MARGIN_OPPONENT;
            _shareIconRT.anchoredPosition = SHARE_ICON_OPPONENT_POSITION;
            _shareButtonText.text = CHALLENGE;
        }
        else
        {
            _shareButtonText.margin = SHARE_TEXT_MARGIN_USER;
            _shareIconRT.anchoredPosition = SHARE_ICON_USER_POSITION;
            _shareButtonText.text = SHARE;
        }
    }

    private void CheckAndShowTryAgainNotif()
    {
        // The timeout only acts if the fetch has not delivered a word by now.
        if (_dictionaryWord == null)
        {
            TogglePopup(false);
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Error, "Oops! Some error occured. Please try again after some time.");
            ToggleLoadingLogo(false);
            HardwareBackButtonPressed();
        }
    }

    private void InitWordAndMeaning()
    {
        // Cancels the pending timeout, so a word that arrives before it fires does not also
        // trigger the error and close.
        CancelInvoke();
        _wordHolder.Init(_dictionaryWord);

        // With no examples, the meaning text is left as it was.
        if (_dictionaryWord.Examples != null && _dictionaryWord.Examples.Length > 0)
        {
            var meaning = new StringBuilder();
            for (int i = 0; i < _dictionaryWord.Examples.Length; i++)
            {
                // Each definition becomes one bullet line of the form "• <definition>" followed by
                // a newline.
                meaning.Append("•");
                meaning.Append(" ");
                meaning.Append(_dictionaryWord.Examples[i].Defintion);
                meaning.Append("\n");
            }

            _meaning.text = meaning.ToString();
        }
    }

    private void ToggleLoadingLogo(bool showLoadingLogo)
    {
        _loadingLogo.SetActive(showLoadingLogo);
    }

    private void TogglePopup(bool showPopup)
    {
        _popup.SetActive(showPopup);
        // A view event is sent each time the popup content is shown.
        if (showPopup)
        {
            SendTracking("view");
        }
    }

    /*TOP AND BOTTOM BUTTON CLICKS*/
    public void SoundButtonClicked()
    {
        Util.PlayTextToSpeech(_word);
        SendTracking("sound");
    }

    public void ShareButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // A share from the player's own view is tracked as "view"; one from an opponent's view is
        // tracked as "challenge".
        var track_f = "view";

        if (_isOpponent)
        {
            track_f = "challenge";
        }

        var shareText = GetShareText(_isOpponent);
        SendTracking(track_f);
        Util.ShareTo("", shareText, "", "", "dictionary");
    }

    private string GetShareText(bool isOpponent)
    {
        var finalString = new StringBuilder(isOpponent ? SHARE_TEXT_OPPONENT : SHARE_TEXT_USER);
        finalString.Replace("%WORD%", _word);
        // PlayerPrefs.GetString returns an empty string when the key is unset, which leaves the
        // link blank.
        finalString.Replace("%LINK%", PlayerPrefs.GetString("dicitionary"));

        return finalString.ToString();
    }

    private void SendTracking(string track_f)
    {
        Track.TrackCounter("dialog", "", "", "dictionary", track_f, "", "", "", "");
    }

    public void CloseButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        SendTracking("close");

        HardwareBackButtonPressed();
    }

    public override void HardwareBackButtonPressed()
    {
        // Inside the turn-playing sequence, the board is also told its popup step is done so the
        // sequence can continue.
        if (ActionSequenceManager.Instance.IsSequenceInPlay("PlayTurnSequence") && ActionSequenceManager.Instance.IsAnySequenceInPlay())
        {
            GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnGameBoardPopupShowComplete);
        }

        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnDictionaryPopupClosed);
        base.HardwareBackButtonPressed();
    }

    public void PopupBackgroundTapped()
    {
        // Background taps close the popup only in experiment variant 1.
        if (Experiments.PopupUi == 1)
        {
            SendTracking("tap_out_close");
            HardwareBackButtonPressed();
        }
    }

    private void OnDestroy()
    {
        CancelInvoke();
        // A fetch that fails or times out leaves the callback subscribed; a later fetch must not
        // run it on this destroyed popup.
        DictionaryManager.instance.OnSuccessfullWordFetched -= _onWordFetched;
    }
}
