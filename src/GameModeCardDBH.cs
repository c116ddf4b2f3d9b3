/*
 * Sets up the daily bingo hunt card on the game modes screen and handles its play button. Init
 * reads DbhDataManager for the unlocked, completed-today and streak-broken states. It sets the
 * art, the progress rope, the button text and colours, the footer countdown or moves-to-unlock
 * text, the description and the layout spacing. Through its out parameter it reports whether the
 * card is playable. PlayButtonClicked rechecks connectivity and unlock, then either shows the
 * streak popup, creates a new game, or resumes a stored game state. It finally plays the tap sound
 * and tracks the tap using GameModesScreen.availableGameModes, which PostShow fills after calling
 * Init.
 */
using ZallaVan;
using WELREREN;
using System;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameModeCardDBH : MonoBehaviour
{
    #region Private Fields
    [SerializeField]
    private DbhProgressRope _progressRope;
    [SerializeField]
    private WELRERENText _PlayButtonText;
    [SerializeField]
    private WELRERENGradient _buttonGradient;
    [SerializeField]
    private PSTrueShadow _buttonDepth;
    [SerializeField]
    private WELRERENText _footerText;
    [SerializeField]
    private WELRERENImage _backgroundImage;
    [SerializeField]
    private WELRERENImage _ArtImage;
    [SerializeField]
    private GameObject _lockedState;
    [SerializeField]
    private Button _button;
    [SerializeField]
    private WELRERENText _descriptionText;
    [SerializeField]
    private HorizontalLayoutGroup _horizontalLayoutGroup;

    private const string DBH_NORMAL_DESCRIPTION_TEXT = "Play daily and set your streak to earn frames of greatness";
    private const string PLAY_BUTTON_TEXT = "Play";
    private const string COMPLETED_BUTTON_TEXT = "Collected";
    /// <summary>
    /// %NO_OF_DAYS% is replaced in SetupDescriptionText. The {MOVES} and {TIME} tokens below are
    /// replaced in Init.
    /// </summary>
    private const string DBH_STREAK_BROKEN_TEXT = "Your daily hunt streak of %NO_OF_DAYS% days is broken. Reclaim now";
    private const string LOCKED_STATE_FOOTER_TEXT = "Play {MOVES} Moves to unlock";
    private const string UNLOCKED_STATE_FOOTER_END_TEXT = "Ends in {TIME}";
    private const string UNLOCKED_STATE_FOOTER_START_TEXT = "Starts in {TIME}";
    [SerializeField]
    private SpriteBundleReference _dbhCardBackgroundSpriteBundleReference;

    [SerializeField]
    private SpriteBundleReference _dbhArtSpriteBundleReference;
    #endregion
    #region Public Methods

    /// <summary>
    /// available ends up true only on the unlocked, not-completed-today path. A missing
    /// DbhDataManager returns at once, leaving the card untouched.
    /// </summary>
    public void Init(out bool available)
    {
        if (DbhDataManager.instance == null)
        {
            available = false;
            return;
        }
        else
        {
            // Assigning false here ensures the out parameter is definitely assigned on every path,
            // because only one branch later sets it to true.
            available = false;
        }

        _backgroundImage.sprite = _dbhCardBackgroundSpriteBundleReference.GetAsset();
        _ArtImage.sprite = _dbhArtSpriteBundleReference.GetAsset();
        _PlayButtonText.text = PLAY_BUTTON_TEXT;

        // The first flag is true while today's hunt is not yet completed.
        _progressRope.SetupLevelIndicators(!DbhDataManager.instance.IsDailyBingoHuntCompletedForTheDay(), true, true);

        // The button starts disabled and is enabled only in the playable branch.
        _button.interactable = false;
        if (DbhDataManager.instance.IsDailyBingoHuntUnlocked())
        {
            _lockedState.SetActive(false);
            if (DbhDataManager.instance.IsDailyBingoHuntCompletedForTheDay())
            {
                _PlayButtonText.text = COMPLETED_BUTTON_TEXT;
                _buttonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._5);
                _buttonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._4);
                _buttonGradient.OnThemedSetup();
                _buttonDepth.ThemedColor = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._3);
                _buttonDepth.OnThemedSetup();
                // The restart timestamp becomes a DateTime, and DateTime.Now is subtracted to get
                // the remaining TimeSpan. The hours are always shown. Completed days read "Starts
                // in" and playable days read "Ends in", both counted to the same restart time.
                _footerText.text = UNLOCKED_STATE_FOOTER_START_TEXT.Replace("{TIME}", TimeManager.GetTimeFormatted(PSUtil.ConvertTimestampToDateTime(DbhDataManager.instance.GetTimeLeftForDbhToRestart()) - DateTime.Now, TimeManager.TimerFormat.HRSMNoSeparator, forceShowHrs: true));
            }
            else
            {
                _PlayButtonText.text = PLAY_BUTTON_TEXT;
                _buttonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._5);
                _buttonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._3);
                _buttonGradient.OnThemedSetup();
                _buttonDepth.ThemedColor = new WELRERENColorInPalette(WELRERENColorType.Green, WELRERENIndexInPalette._1);
                _buttonDepth.OnThemedSetup();
                _footerText.text = UNLOCKED_STATE_FOOTER_END_TEXT.Replace("{TIME}", TimeManager.GetTimeFormatted(PSUtil.ConvertTimestampToDateTime(DbhDataManager.instance.GetTimeLeftForDbhToRestart()) - DateTime.Now, TimeManager.TimerFormat.HRSMNoSeparator, forceShowHrs: true));
                available = true;
                _button.interactable = true;
                // The description is set only on the playable path. In the other states it keeps
                // its previous text.
                SetupDescriptionText();
            }
        }
        else
        {
            _lockedState.SetActive(true);

            // Example: with an unlock threshold of 50 and 20 turns played, the footer reads "Play
            // 30 Moves to unlock".
            _footerText.text = LOCKED_STATE_FOOTER_TEXT.Replace("{MOVES}", (RuntimeWrapper.DailyBingoHuntRuntimes.dbhUnlock - Game.GameInstance.TotalTurnCount).ToString());
        }

        // The spacing depends only on the streak flag and is applied whether the card is locked or
        // not.
        if (DbhDataManager.instance.DbhData.IsStreakBroken)
        {
            _horizontalLayoutGroup.spacing = 150;
        }
        else
        {
            _horizontalLayoutGroup.spacing = 0;
        }
    }

    /// <summary>
    /// Example: if GetCurrentProgress returns 4, the text reads "Your daily hunt streak of 4 days
    /// is broken. Reclaim now".
    /// </summary>
    private void SetupDescriptionText()
    {
        if(DbhDataManager.instance.DbhData.IsStreakBroken)
        {
            int streakDays = DbhDataManager.instance.GetCurrentProgress();

            StringBuilder stringBuilder = new StringBuilder(DBH_STREAK_BROKEN_TEXT);
            stringBuilder.Replace("%NO_OF_DAYS%", streakDays.ToString());
            _descriptionText.text = stringBuilder.ToString();
        }
        else
        {
            _descriptionText.text = DBH_NORMAL_DESCRIPTION_TEXT;
        }
    }

    /// <summary>
    /// The offline and locked early returns skip both the tap sound and the tracking call.
    /// </summary>
    public void PlayButtonClicked()
    {
        if(UIController.instance.CheckForInternet(false) == false)
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.", null, null, false);
            return;
        }

        if (!DbhDataManager.instance.IsDailyBingoHuntUnlocked()) return;

        if (DbhDataManager.instance.DbhData.IsStreakBroken)
        {
            DbhStreakDummyPopup.CheckAndShowPopup();
        }
        else
        {
            DbhSpGame dbhSpGame = DbhDataManager.instance.DbhSpGame;
            // A missing GameId or TempId is treated as having no game in progress, so a new game
            // is created. Otherwise the stored state is re-entered through the state machine.
            if (string.IsNullOrEmpty(dbhSpGame.GameId) || string.IsNullOrEmpty(dbhSpGame.TempId))
            {
                dbhSpGame = DbhDataManager.instance.CreateDailyBingoHuntGame();
            }
            else 
            {
                DbhStateMachine.Instance.ChangeState(dbhSpGame.CurrentState);
            }
        }

        SoundController.instance.PlayTapSound();
        // The static availableGameModes string reports which cards were playable when the screen
        // was shown.
        Track.TrackCounter("dialog", "", GameModesScreen.availableGameModes, "game_modes", "dbh",  DbhDataManager.instance.GetCurrentProgress().ToString(), "", "", "");
    }
    #endregion
}
