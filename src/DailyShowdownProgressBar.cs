/*
 * Builds the control-variant progress bar for the daily showdown card. It instantiates one
 * indicator prefab per level under the checkpoints container and then sets the bar fill. While the
 * solo series is locked, it shows five numbered, uncompleted indicators and an empty bar. Once
 * unlocked, it shows one indicator per game, each flagged completed according to the active level
 * and the completion state. Every Init call instantiates new indicators and never removes old
 * ones.
 */
using ZallaVan;
using UnityEngine;

public class DailyShowdownProgressBar : MonoBehaviour
{
    #region Private Fields
    [SerializeField]
    private ProgressBar _progressBar;
    [SerializeField]
    private RectTransform _checkPointsSection;
    [SerializeField]
    private GameObjectBundleReference _levelIndicatorGameObjectBundleReference;

    /// <summary>
    /// The same scale is applied to every instantiated indicator, in both the locked and unlocked
    /// paths.
    /// </summary>
    private static readonly Vector3 PROGRESS_BAR_INDICATOR_SCALE = new Vector3(2.67f, 2.67f, 1);
    #endregion // Private Fields

    #region Public
    public void Init()
    {
        /*Show LOCKED state*/
        if (SoloSeriesManager.instance.IsSoloSeriesUnlocked() == false)
        {
            // The locked state always shows five indicators, independent of GetNoOfGamesToPlay.
            for (int checkPointIndex = 0; checkPointIndex < 5; checkPointIndex++)
            {
                GameObject progressBarIndicator = Instantiate(_levelIndicatorGameObjectBundleReference.GetAsset(), _checkPointsSection);
                progressBarIndicator.transform.localScale = PROGRESS_BAR_INDICATOR_SCALE;
                progressBarIndicator.SetActive(true);

                DailyShowdownProgressBarIndicator levelIndicator = progressBarIndicator.GetComponent<DailyShowdownProgressBarIndicator>();
                // Passing only the level number leaves levelCompleted at its default of false, so
                // each locked indicator shows its number instead of a tick.
                levelIndicator.Init(checkPointIndex + 1);
            }
            float lockedFillAmount = 0;
            _progressBar.SetFillAmount(lockedFillAmount);
            return;
        }

        /*Show UNLOCKED state*/
        int totalLevelIndicators = SoloSeriesManager.instance.GetNoOfGamesToPlay();
        int activeGameLevel = SoloSeriesManager.instance.GetActiveGameLevel();
        bool allLevelsComplete = SoloSeriesManager.instance.IsSoloSeriesComplete();
        // Example: with 4 games and active level 2 this is 1, giving a fill of 25. If the series
        // is complete it is 4, giving 100.
        int lastCompletedGameLevel = allLevelsComplete ? totalLevelIndicators : activeGameLevel - 1;

        for (int checkPointIndex = 0; checkPointIndex < totalLevelIndicators; checkPointIndex++)
        {
            GameObject progressBarIndicator = Instantiate(_levelIndicatorGameObjectBundleReference.GetAsset(), _checkPointsSection);
            int levelNo = checkPointIndex + 1;
            // This uses the same completed rule as the fill value: everything when the series is
            // complete, otherwise only levels below the active one.
            bool currentIndicatorLevelCompleted = allLevelsComplete || (levelNo < activeGameLevel);
            progressBarIndicator.transform.localScale = PROGRESS_BAR_INDICATOR_SCALE;
            progressBarIndicator.SetActive(true);

            DailyShowdownProgressBarIndicator levelIndicator = progressBarIndicator.GetComponent<DailyShowdownProgressBarIndicator>();
            levelIndicator.Init(levelNo, currentIndicatorLevelCompleted);
        }

        /*Setup Progress bar fill amount*/
        float fillAmount = 100f * lastCompletedGameLevel / totalLevelIndicators;
        _progressBar.SetFillAmount(fillAmount);
    }

    #endregion
}
