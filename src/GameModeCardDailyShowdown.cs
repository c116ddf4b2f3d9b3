/*
 * Sets up the daily showdown card from SoloSeriesManager state. Experiments.SoloOpts chooses
 * between the Control layout and the variant layout for the progress bar, background, sheen and
 * description text. Init runs a fixed sequence: progress bar, bot image, background, bot text,
 * footer, play button, locked overlay, and optionally a sheen delayed by 0.5 seconds. Through its
 * out parameter it reports the card as available when the series is unlocked and not complete.
 */
using ZallaVan;
using WELREREN;
using System;
using UnityEngine;
using Coffee.UIExtensions;
using Database;

public class GameModeCardDailyShowdown : MonoBehaviour
{
    #region Private Fields

    [SerializeField]
    private WELRERENImage _backgroundPattern;
    [SerializeField]
    private WELRERENImage _botImage;
    [SerializeField]
    private WELRERENText _descriptionText;
    [SerializeField]
    private DailyShowdownProgressBar _dailyShowdownProgressBar;
    [SerializeField]
    private SoloSeriesPlayButton _soloSeriesPlayButton;
    [SerializeField]
    private WELRERENText _footerText;
    [SerializeField]
    private GameObject _lockedState;
    
    [SerializeField]
    private SpriteBundleReference _backgroundPatternSpriteBundleReference;
    #region Stuff for SOLO_OPTS
    /// <summary>
    /// The seven bot sprites are chosen by bot of the day in SetupSoloBotImage, in both variants.
    /// </summary>
    [SerializeField]
    private SpriteBundleReference _soloBot1SpriteBundleReference;
    [SerializeField]
    private SpriteBundleReference _soloBot2SpriteBundleReference;
    [SerializeField]
    private SpriteBundleReference _soloBot3SpriteBundleReference;
    [SerializeField]
    private SpriteBundleReference _soloBot4SpriteBundleReference;
    [SerializeField]
    private SpriteBundleReference _soloBot5SpriteBundleReference;
    [SerializeField]
    private SpriteBundleReference _soloBot6SpriteBundleReference;
    [SerializeField]
    private SpriteBundleReference _soloBot7SpriteBundleReference;

    [SerializeField]
    private WELRERENGradient _artBgGradient;

    [SerializeField]
    private WELRERENImage _artBgAsset;

    [SerializeField]
    private GameObject _background;

    /// <summary>
    /// Every image in each pattern array receives the same sprite from its bundle reference.
    /// </summary>
    [SerializeField]
    private WELRERENImage[] _pattern1Images;
    [SerializeField]
    private WELRERENImage[] _pattern2Images;

    [SerializeField]
    private DailyShowdownGameModesCardSoloOptsVariantProgressBar _dailyShowdownSoloOptsProgressBar;
    [SerializeField]
    private UIShiny _uiShinyVariant;
    [SerializeField]
    private UIShiny _uiShinyControl;

    [SerializeField]
    private AssetBundleReference<Sprite> _soloBotBgArtAssetBundleReference;
    [SerializeField]
    private AssetBundleReference<Sprite> _soloBgPattern1AssetBundleReference;
    [SerializeField]
    private AssetBundleReference<Sprite> _soloBgPattern2AssetBundleReference;
    #endregion

    private const string ENDS_IN_TEXT = "Ends in {TIME}";
    private const string STARTS_IN_TEXT = "Starts in {TIME}";
    private const string LOCKED_TEXT = "Play {MOVES} moves to unlock";
    #endregion
    #region Public Methods

    public void Init(out bool available, bool playSheenAnimation = false)
    {
        // Availability ignores the time unlock condition, while the locked overlay below checks
        // it. The card can therefore report available while the overlay is shown.
        available = SoloSeriesManager.instance.IsSoloSeriesUnlocked() && !SoloSeriesManager.instance.IsSoloSeriesComplete();

        /* Setup Progress Bar */
        if (Experiments.SoloOpts == SoloOptsVariant.Control)
        {
            _dailyShowdownProgressBar.gameObject.SetActive(true);
            _dailyShowdownProgressBar.Init();
        }
        else
        {
            _dailyShowdownSoloOptsProgressBar.gameObject.SetActive(true);
            _dailyShowdownSoloOptsProgressBar.InitUi();
        }
        /* Setup Solo Bot Image */
        SetupSoloBotImage();

        SetupSoloBackground();

        SetupSoloBotText();

        /* Setup Footer Text */
        SetupFooterText();

        /* Setup Play Button Colors */
        _soloSeriesPlayButton.Init(SoloSeriesManager.instance.IsSoloSeriesComplete());

        /* If Locked state  */
        if (!SoloSeriesManager.instance.IsSoloSeriesUnlocked() || !SoloSeriesManager.instance.IsTimeConditionSatisfiedForSoloUnlock())
        {
            // The overlay is only ever turned on here, never off.
            _lockedState.SetActive(true);
        }

        if(playSheenAnimation)
        {
            // Invoke locates the method by its name string, so the string must stay equal to
            // PlaySheenAnimation's name.
            Invoke("PlaySheenAnimation", 0.5f);
        }
    }

    /// <summary>
    /// The shiny effect for the current variant is enabled and played, with a loopDelay of 12
    /// between repeats.
    /// </summary>
    private void PlaySheenAnimation()
    {
        if (Experiments.SoloOpts == SoloOptsVariant.Control)
        {
            _uiShinyControl.enabled = true;
            _uiShinyControl.loopDelay = 12;
            _uiShinyControl.Play();
        }
        else
        {
            _uiShinyVariant.enabled = true;
            _uiShinyVariant.loopDelay = 12;
            _uiShinyVariant.Play();
        }
    }

    private void SetupSoloBackground()
    {
        if (Experiments.SoloOpts == SoloOptsVariant.Control)
        {
            _backgroundPattern.gameObject.SetActive(true);
            _backgroundPattern.sprite = _backgroundPatternSpriteBundleReference.GetAsset();
            _background.SetActive(false);
        }
        else
        {
            _background.SetActive(true);
            _backgroundPattern.gameObject.SetActive(false);

            // Moving the background to first sibling draws it behind the card's other UI, since UI
            // draws in hierarchy order.
            _background.transform.SetAsFirstSibling();
            // The art background gradient is disabled in the variant, leaving the art sprite set
            // below.
            _artBgGradient.enabled = false;

            _artBgAsset.sprite = _soloBotBgArtAssetBundleReference.GetAsset();

            for(int imageIter = 0; imageIter < _pattern1Images.Length; imageIter++)
            {
                _pattern1Images[imageIter].sprite = _soloBgPattern1AssetBundleReference.GetAsset();
            }

            for(int imageIter = 0; imageIter < _pattern2Images.Length; imageIter++)
            {
                _pattern2Images[imageIter].sprite = _soloBgPattern2AssetBundleReference.GetAsset();
            }
        }

    }

    private void SetupFooterText()
    {
        string footerText = string.Empty;

        TimeSpan remainingTimeForSoloSeries = SoloSeriesManager.instance.GetRemainingTimeForSoloSeries();

        string timeText = TimeManager.GetTimeFormatted(remainingTimeForSoloSeries, TimeManager.TimerFormat.HRSMNoSeparator, forceShowHrs: true);
        // There are four outcomes. Unlocked, time satisfied and complete shows "Starts in".
        // Unlocked, time satisfied and not complete shows "Ends in". Locked shows the moves left.
        // Unlocked but time not satisfied also shows "Starts in". Both time texts use the same
        // remaining time.
        if (SoloSeriesManager.instance.IsSoloSeriesUnlocked() && SoloSeriesManager.instance.IsTimeConditionSatisfiedForSoloUnlock())
        {
            if (SoloSeriesManager.instance.IsSoloSeriesComplete())
            {
                footerText = STARTS_IN_TEXT.Replace("{TIME}", timeText);
            }
            else
            {
                footerText = ENDS_IN_TEXT.Replace("{TIME}", timeText);
            }
        }
        else
        {
            if (!SoloSeriesManager.instance.IsSoloSeriesUnlocked())
            {
                // The moves left come from the first unlock condition only. For example, 40 unlock
                // moves minus 15 turns gives "Play 25 moves to unlock".
                footerText = LOCKED_TEXT.Replace("{MOVES}", (RuntimeWrapper.SoloUnlockCondition[0].unlockMoves - Game.GameInstance.TotalTurnCount).ToString());
            }
            else
            {
                footerText = STARTS_IN_TEXT.Replace("{TIME}", timeText);
            }
        }

        _footerText.text = footerText;
    }

    private void SetupSoloBotImage()
    {
        // The bot of the day is cast to int and shifted by one so the cases run from 1. For
        // example, 0 selects bot 1, and any result outside 1 to 7 falls back to bot 7.
        int botOfTheDay = (int) SoloSeriesManager.instance.GetBotOfTheDay() + 1;
        switch (botOfTheDay)
        {
            case 1 : 
                _botImage.sprite = _soloBot1SpriteBundleReference.GetAsset();
                break;
        
            case 2 : 
                _botImage.sprite = _soloBot2SpriteBundleReference.GetAsset();
                break;
            
            case 3 : 
                _botImage.sprite = _soloBot3SpriteBundleReference.GetAsset();
                break;
            
            case 4 : 
                _botImage.sprite = _soloBot4SpriteBundleReference.GetAsset();
                break;
            
            case 5 : 
                _botImage.sprite = _soloBot5SpriteBundleReference.GetAsset();
                break;
            
            case 6 : 
                _botImage.sprite = _soloBot6SpriteBundleReference.GetAsset();
                break;
            
            case 7 : 
                _botImage.sprite = _soloBot7SpriteBundleReference.GetAsset();
                break;
            
            default :
                _botImage.sprite = _soloBot7SpriteBundleReference.GetAsset();
                break;
        }
    }

    private void SetupSoloBotText()
    {
        string botDialogue;

        if (Experiments.SoloOpts == SoloOptsVariant.Control)
        {
            // In Control, the bot's RefId looks up its SoloStat, and the text index picks one line
            // from soloBotTextArr. That index must be within the array's bounds.
            SoloStat botProfile = SoloStat.GetSoloBotInfo(SoloSeriesManager.instance.GetSoloBotProfile(-1).RefId);
            int botDialogueIndex = SoloSeriesManager.instance.GetSoloBotTextIndex();
            botDialogue = botProfile.soloBotTextArr[botDialogueIndex];
        }
        else
        {
            botDialogue = SoloSeriesManager.instance.GetSoloBotDescriptionTextForSoloOptsVariant();
        }
        _descriptionText.text = botDialogue;
    }
    #endregion
}
