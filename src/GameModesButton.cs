/*
 * Configures one button on the game modes screen from its serialized type. It sets the optional
 * sub text, label and icon, and decides which jewel notification to show. For the GameModes button
 * that means "New" for a freshly unlocked mode, or a dot when a mode is available and the screen
 * was last shown on an earlier date. Locked or completed buttons get a dimmed label and a hidden
 * icon.
 */
using WELREREN;
using System;
using TMPro;
using UnityEngine;

public class GameModesButton : MonoBehaviour
{
    #region Private Fields

    [SerializeField]
    private GameModesButtonType _buttonType;
    [SerializeField]
    private WELRERENText _subText;
    [SerializeField]
    private JewelNotif _jewelNotif;

    [SerializeField]
    private WELRERENText _buttonText;
    [SerializeField]
    private WELRERENImage _buttonIcon;

    private const string RANDOM_OPPONENT = "New Game";
    private const string QUICK_GAME = "Quick Game";
    #endregion
    #region Public Properties

    public GameModesButtonType ButtonType => _buttonType;

    #endregion
    #region Public Methods

    /// <summary>
    /// An empty buttonText keeps the existing label, and a null icon keeps the existing sprite.
    /// </summary>
    public void Init(string buttonSubText = "", string buttonText = "", bool locked = false, bool completed = false, Sprite buttonIcon = null)
    {
        if(_subText != null)
        {
            _subText.text = buttonSubText;
        }

        if(!string.IsNullOrEmpty(buttonText))
        {
            _buttonText.text = buttonText;
        }

        if(_jewelNotif != null)
        {
            // The jewel is hidden first, so only the current call's conditions can show it again.
            _jewelNotif.Hide();
        }

        if(buttonIcon != null)
        {
            _buttonIcon.sprite = buttonIcon;
        }

        //Show jewel notif if a game mode is new or available again on a new day
        if (_buttonType == GameModesButtonType.GameModes)
        {
            
            // A timestamp of 0 means the screen has no recorded previous showing, which blocks the
            // dot below.
            long lastGameModesScreenShownTimestamp = LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<GameModesScreen>();
            DateTime lastGameModesScreenShownDateTime = PSUtil.ConvertTimestampToDateTime(lastGameModesScreenShownTimestamp);
            /*If DSD or dbh is just unlocked*/
            if (SoloSeriesManager.instance != null && SoloSeriesManager.instance.CanShowFtue()
                || DbhDataManager.instance.IsDailyBingoHuntUnlocked() && !FTUEManager.Instance.isFTUEPlayed("DBH_Unlocked"))
            {
                _jewelNotif.Show(JewelNotifType.Text, "New");
            }
            else if((SoloSeriesManager.instance != null && SoloSeriesManager.instance.IsSoloSeriesUnlocked() && SoloSeriesManager.instance.IsTimeConditionSatisfiedForSoloUnlock()
                || DbhDataManager.instance.IsDailyBingoHuntUnlocked()) && lastGameModesScreenShownTimestamp > 0
                && lastGameModesScreenShownDateTime.Date < PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp()).Date)
            {
                _jewelNotif.Show(JewelNotifType.Dot, "");
            }
        }
        else if(_buttonType == GameModesButtonType.DailyShowdown)
        {
            if (SoloSeriesManager.instance != null && SoloSeriesManager.instance.CanShowFtue())
            {
                _jewelNotif.Show(JewelNotifType.Text, "New");
            }
        }
        else if(_buttonType == GameModesButtonType.QuickGame)
        {
            // The QuickGame type always overrides any passed label.
            _buttonText.text = QUICK_GAME;
        }
        // The non-short-circuit | gives the same result as || here. Either flag sets the label
        // alpha to 17 percent and hides the icon.
        if(locked | completed)
        {
            _buttonText.themedColor.overrideAlphaValue = true;
            _buttonText.themedColor.alphaPercent = 17;
            _buttonIcon.gameObject.SetActive(false);
        }
        else
        {
            _buttonText.themedColor.overrideAlphaValue = false;
            _buttonIcon.gameObject.SetActive(true);
        }
        // This re-applies the theme so the alpha override or its removal takes effect.
        _buttonText.OnThemedSetup();
    }
    #endregion
}
