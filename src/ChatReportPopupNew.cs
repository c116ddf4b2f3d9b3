/*
 * Popup for reporting a chat opponent. It optionally asks for an email, sends the report through
 * the support mail manager, and mutes the opponent. PostShow decides whether the email section is
 * visible and sets the confirm button's colours. OnInputValueChanged keeps those colours in step
 * with the email field, and OnInputValueChangedInReport flags over-long messages. The colours are
 * only visual: ConfirmButtonClicked repeats the offline and email checks itself before building
 * and sending the report JSON.
 */
using System;
using System.Text;
using Obsario;
using WELREREN;
using TMPro;
using UnityEngine;

public class ChatReportPopupNew : BaseSystemPopup
{
    [SerializeField] private WELRERENInputField emailInputField;
    [SerializeField] private WELRERENInputField reportInputField;
    [SerializeField] private WELRERENText _reportText;
    [SerializeField] private WELRERENText _reportInfoText;
    [SerializeField] private GameObject _emailSection;
    [SerializeField] private WELRERENGradient _buttonGradient;
    [SerializeField] private PSTrueShadow _buttonDepth;
    [SerializeField] private GameObject _excedeedLength;
    private MultiPlayerGame _mpGame = null;

    private const string BLOCK_TEXT = "{NAME} will not be able to message you but you can continue playing with this player.";
    private const string TOASTER_TEXT_EMPTY_EMAIL = "Please enter your Email ID";
    private const string TOASTER_STRING_VALID_EMAIL = "Please enter valid Email ID";
    /// <summary>
    /// Message length at which the exceeded-length object is shown. For example, 146 characters
    /// keeps it hidden and 147 shows it.
    /// </summary>
    private const int REPORT_TEXT_LIMIT = 147;
    private const string REPORT_TEXT = "REPORT {NAME}?";
    private const string NAME_TEXT = "{NAME}";

    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length == 1)
        {
            _mpGame = parameters[0] as MultiPlayerGame;
        }

        trackO = "block_confirm";
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();

        // The email section is shown only when the user or game email is missing and no email was
        // stored under PLAYERPREF_EMAIL by an earlier report. In every other case an existing
        // address is reused.
        if (string.IsNullOrEmpty(UserWrapper.Instance.Email) || string.IsNullOrEmpty(Game.GameInstance.Email))
        {
            if(PlayerPrefs.HasKey("PLAYERPREF_EMAIL"))
            {
                _emailSection.SetActive(false);
            }
            else
            {
                _emailSection.SetActive(true);
            }
        }
        else
        {
            _emailSection.SetActive(false);
        }

        _reportText.text = REPORT_TEXT.Replace(NAME_TEXT, Util.GetFirstName(_mpGame.OpponentPlayer.PlayerName).ToUpper());
        _reportInfoText.text = BLOCK_TEXT.Replace(NAME_TEXT, Util.GetFirstName(_mpGame.OpponentPlayer.PlayerName));

        // OnInputValueChanged greys the button whenever the email field is empty, even when the
        // section is hidden. The check below re-enables it for the hidden case, where no email is
        // needed.
        OnInputValueChanged();

        if (!_emailSection.activeSelf)
        {
            PerformEnabledButtonAction();
        }


        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "", "block_confirm", "view", "",
            _mpGame.GetOpponentRefIdForTracking());
    }

    private bool CheckForEmailValidity(string email)
    {
        return System.Text.RegularExpressions.Regex.IsMatch(email, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
    }

    public void OnInputValueChanged()
    {
        // An empty field always greys the button. A non-empty field greys it only while the email
        // section is visible and the address fails the pattern.
        if (string.IsNullOrEmpty(emailInputField.text) || (_emailSection.activeSelf && !CheckForEmailValidity(emailInputField.text)))
        {
            PerformDisableButtonAction();
        }
        else
        {
            PerformEnabledButtonAction();
        }
    }

    // Disable button state
    private void PerformDisableButtonAction()
    {
        _buttonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Neutrals,
            WELRERENIndexInPalette._5);
        _buttonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Neutrals,
            WELRERENIndexInPalette._4);
        _buttonGradient.OnThemedSetup();
        _buttonDepth.ThemedColor = new WELRERENColorInPalette(WELRERENColorType.Neutrals,
            WELRERENIndexInPalette._3);
        _buttonDepth.OnThemedSetup();
    }

    // Enable button state

    private void PerformEnabledButtonAction()
    {
        _buttonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Green,
            WELRERENIndexInPalette._5);
        _buttonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Green,
            WELRERENIndexInPalette._3);
        _buttonGradient.OnThemedSetup();
        _buttonDepth.ThemedColor = new WELRERENColorInPalette(WELRERENColorType.Green,
            WELRERENIndexInPalette._1);
        _buttonDepth.OnThemedSetup();
    }

    public void OnInputValueChangedInReport()
    {
        int length = reportInputField.text.Length; 

        if (length >= REPORT_TEXT_LIMIT)
        {
            _excedeedLength.SetActive(true);
        } 
        else 
        {
            _excedeedLength.SetActive(false);
        }
    }

    public void ConfirmButtonClicked()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
        }
        // check for email only if it is set
        else if (_emailSection.activeSelf && (string.IsNullOrEmpty(emailInputField.text) ||
                                              string.IsNullOrWhiteSpace(emailInputField.text) ||
                                              !CheckForEmailValidity(emailInputField.text)))
        {
            string toasterText = TOASTER_STRING_VALID_EMAIL;
            if (string.IsNullOrWhiteSpace(emailInputField.text))
            {
                toasterText = TOASTER_TEXT_EMPTY_EMAIL;
            }
            UIController.instance.ShowToaster(toasterText, Toaster.Type.WARNING, 2f,
                null);
        }
        else
        {
            // The reported email is taken in this order: the typed address, which is also saved
            // for later reports; then the saved PLAYERPREF_EMAIL; then the user email, or the game
            // email when the user email is empty.
            string emailInCurrentSessionForPopup = "";
            
            if (_emailSection.activeSelf)
            {
                emailInCurrentSessionForPopup = emailInputField.text;
                PlayerPrefs.SetString("PLAYERPREF_EMAIL", emailInCurrentSessionForPopup);
                PlayerPrefs.Save();
            }
            else
            {
                if (PlayerPrefs.HasKey("PLAYERPREF_EMAIL"))
                {
                    emailInCurrentSessionForPopup = PlayerPrefs.GetString("PLAYERPREF_EMAIL");
                }
                else
                {
                    emailInCurrentSessionForPopup = string.IsNullOrEmpty(UserWrapper.Instance.Email) ? Game.GameInstance.Email : UserWrapper.Instance.Email;
                }
            }
            
            JSONObject reportObject = new JSONObject();
            // Field keys and fixed values are sent exactly as written here. The message is sent
            // whole even if it is over REPORT_TEXT_LIMIT, which only drives the warning object.
            reportObject.AddField("ce", emailInCurrentSessionForPopup);
            reportObject.AddField("cn", Game.GameInstance.Name);
            reportObject.AddField("msg", reportInputField.text);
            reportObject.AddField("t", "");
            reportObject.AddField("r", UserWrapper.Instance.SyncId);
            reportObject.AddField("issue", "Feedback");
            reportObject.AddField("bi", "");
            reportObject.AddField("g", "20");
            reportObject.AddField("pnp", Game.GameInstance.IsPayer ? "1" : "0");
            reportObject.AddField("c", "0");
            // Only the second dot-separated part of the app version is sent. For example, "1.2.3"
            // sends "2".
            reportObject.AddField("v", Application.version.Split('.')[1]);
            reportObject.AddField("o", SystemInfo.operatingSystem);
            reportObject.AddField("m", SystemInfo.deviceName + "," + SystemInfo.deviceModel);
            reportObject.AddField("a", UserWrapper.Instance.AdvertiserId);
            reportObject.AddField("cc", Game.GameInstance.Country);
            StringBuilder customDeskCommunicationStringBuilder = new StringBuilder();
                            // Builds a string such as
                            // "game_id-G;connect_type^fb:coins^C:DaysSinceInstall^D:TotalTurnsPlayed^T:chat_reporter".
                            // The first pair ends with ';' and the later ones are joined by ':'.
                            customDeskCommunicationStringBuilder.Append("game_id-").Append(_mpGame.GameId).Append(";");
                            customDeskCommunicationStringBuilder.Append("connect_type^").Append(Util.IsFbLoggedIn()?"fb":"g");
                            customDeskCommunicationStringBuilder.Append(":").Append("coins^").Append(Economy.instance.TotalCoins.ToString());
                            customDeskCommunicationStringBuilder.Append(":").Append("DaysSinceInstall^").Append(Game.GameInstance.CalculateDaysSinceInstall().ToString());
                            customDeskCommunicationStringBuilder.Append(":").Append("TotalTurnsPlayed^").Append(Game.GameInstance.TotalTurnCount.ToString());
                            customDeskCommunicationStringBuilder.Append(":").Append("chat_reporter");
                            
                            reportObject.AddField("p", customDeskCommunicationStringBuilder.ToString());

            FreshdeskSupportMailManager.instance.SendFreshDeskEmail(reportObject);
            // Mutes only when the opponent is not already in the muted list, so a report never
            // toggles an existing block off.
            if (!ChatManager.instance.ChatManagerLocalData.MutedPlayersList.Contains(_mpGame.OpponentPlayer.PlayerId))
            {
                ChatManager.instance.MuteOpponent(_mpGame.OpponentPlayer.PlayerId);
            }
            // The report text itself is passed as a tracking value with the confirm event.
            Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "", "block_confirm", "confirm",
                reportInputField.text, _mpGame.GetOpponentRefIdForTracking());
            HardwareBackButtonPressed();
        }
    }
    
    public void ClosePopup()
    {
        Track.TrackCounter("dialog", _mpGame.GetGameIdForTracking(), "", "block_confirm", "close", "",
            _mpGame.GetOpponentRefIdForTracking());
        HardwareBackButtonPressed();
    }
}
