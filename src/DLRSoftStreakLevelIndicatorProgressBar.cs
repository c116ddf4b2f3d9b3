/*
 * Sets up the level indicator bar under the streak card for a given streak level. Init stores the
 * level and sizes the bar. It then hides the empty indicators for that level, labels and recolors
 * the first indicator with the level's target day count, and shows the end gift box unless the
 * level is Level5.
 */
using WELREREN;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DLRSoftStreakLevelIndicatorProgressBar : MonoBehaviour
{
    /// <summary>
    /// Bar width for each level, shrinking from 367 at Level1 to 0 at Level5.
    /// </summary>
    private static readonly Dictionary<DLRSoftStreakProgressLevels, float>
        SOFT_STREAK_LEVEL_TO_PROGRESS_BAR_SIZE_MAP = new() {
            { DLRSoftStreakProgressLevels.Level1, 367 },
            { DLRSoftStreakProgressLevels.Level2, 266 },
            { DLRSoftStreakProgressLevels.Level3, 167 },
            { DLRSoftStreakProgressLevels.Level4, 66 },
            { DLRSoftStreakProgressLevels.Level5, 0 },
        };

    /// <summary>
    /// Yellow fill and darker yellow shadow applied to the first indicator's images.
    /// </summary>
    private static readonly Color32 INDICATOR_COLOR_YELLOW = new(254, 167, 58, 255);
    private static readonly Color32 INDICATOR_SHADOW_COLOR_YELLOW = new(191, 126, 44, 255);
    private static WELRERENColorInPalette INDICATOR_TEXT_COLOR = new(WELRERENColorType.Miscellaneous, WELRERENIndexInPalette._22);

    [Space]
    [Header("GAMEOBBJECT REFERENCES")]
        [SerializeField] private RectTransform _levelProgressBarRt;
    [SerializeField] private GameObject[] _emptyProgressLevelIndicators;
    [SerializeField] private WELRERENText _firstIndicatorLevelText;
    [SerializeField] private WELRERENImage _firstLevelIndicatorImage;
    [SerializeField] private WELRERENImage _firstLevelIndicatorShadowImage;
    [SerializeField] private GameObject _giftBox;

    private DLRSoftStreakProgressLevels _dlrSoftStreakProgressLevel;

    public void Init(int currentProgress, DLRSoftStreakProgressLevels dlrSoftStreakProgressLevel)
    {
        _dlrSoftStreakProgressLevel = dlrSoftStreakProgressLevel;
        SetupLevelIndicatorProgressBarWidth();
        CheckAndHideEmptyLevelIndicators();
        SetupFirstLevelIndicator();
        CheckAndShowLastIndicatorGiftBox();
    }

    private void SetupLevelIndicatorProgressBarWidth()
    {
        var levelProgressBarSize = SOFT_STREAK_LEVEL_TO_PROGRESS_BAR_SIZE_MAP[_dlrSoftStreakProgressLevel];
        _levelProgressBarRt.sizeDelta = new Vector2(levelProgressBarSize, _levelProgressBarRt.sizeDelta.y);
    }

    /// <summary>
    /// Higher levels hide more of the three empty indicators: none at Level1, index 2 at Level2,
    /// indices 2 and 1 at Level3, and all three at Level4 and Level5. Level2 and above need at
    /// least three entries in the array. This method only deactivates indicators and never
    /// re-enables one hidden earlier.
    /// </summary>
    private void CheckAndHideEmptyLevelIndicators()
    {
        if (_dlrSoftStreakProgressLevel == DLRSoftStreakProgressLevels.Level2)
        {
            _emptyProgressLevelIndicators[2].SetActive(false);
        }
        else if (_dlrSoftStreakProgressLevel == DLRSoftStreakProgressLevels.Level3)
        {
            _emptyProgressLevelIndicators[2].SetActive(false);
            _emptyProgressLevelIndicators[1].SetActive(false);
        }
        else if (_dlrSoftStreakProgressLevel == DLRSoftStreakProgressLevels.Level4 ||
                 _dlrSoftStreakProgressLevel == DLRSoftStreakProgressLevels.Level5)
        {
            _emptyProgressLevelIndicators[2].SetActive(false);
            _emptyProgressLevelIndicators[1].SetActive(false);
            _emptyProgressLevelIndicators[0].SetActive(false);
        }
    }

    private void SetupFirstLevelIndicator()
    {
        // Shows the level's target day count as text. For example, Level3 prints "15", since a
        // whole-number float formats without decimals.
        _firstIndicatorLevelText.text =
            DLRSoftStreakCard.SOFT_STREAK_LEVEL_TO_TEXT_LEVEL_MAP[_dlrSoftStreakProgressLevel].ToString();
        _firstIndicatorLevelText.themedColor = INDICATOR_TEXT_COLOR;
        _firstIndicatorLevelText.OnThemedSetup();

        _firstLevelIndicatorImage.color = INDICATOR_COLOR_YELLOW;
        _firstLevelIndicatorShadowImage.color = INDICATOR_SHADOW_COLOR_YELLOW;
    }

    /// <summary>
    /// Unlike the fill bar's gift box, this one is hidden at Level5 whatever the progress is.
    /// </summary>
    private void CheckAndShowLastIndicatorGiftBox()
    {
        if (_dlrSoftStreakProgressLevel == DLRSoftStreakProgressLevels.Level5)
        {
            _giftBox.SetActive(false);
        }
        else
        {
            _giftBox.SetActive(true);
        }
    }
}
