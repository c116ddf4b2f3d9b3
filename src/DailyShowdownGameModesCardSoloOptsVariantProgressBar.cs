/*
 * Drives the alternate solo-series progress bar on the daily showdown card. InitUi sets the gift
 * box sprite, then starts a coroutine that does the rest. The coroutine reads the level count, the
 * active level and the completion flag from SoloSeriesManager. It hides surplus checkpoints, marks
 * each level's checkpoint as completed or active, and sets the bar fill as a percentage. Because
 * InitUi starts a coroutine, the component's GameObject must be active when it is called.
 */
using WELREREN;
using ZallaVan;
using System.Collections;
using UnityEngine;

public class DailyShowdownGameModesCardSoloOptsVariantProgressBar : MonoBehaviour
{
    #region Private Fields

        [SerializeField]
        private SoloSeriesCheckPoint[] _soloSeriesCheckPoints;
        [SerializeField]
        private ProgressBar _progressBar;

        [SerializeField]
        private RectTransform _blurRectTransform;

        [SerializeField]
        private WELRERENImage _giftBoxImage;

        [SerializeField]
        private AssetBundleReference<Sprite> _giftBoxAssetBundleReference;
    #endregion // Private Fields

    #region Public

    public void InitUi()
    {
        _giftBoxImage.sprite = _giftBoxAssetBundleReference.GetAsset();

        StartCoroutine(SetupProgressBar());
    }

    #endregion

    #region Private
    /// <summary>
    /// A negative game count ends the coroutine before any checkpoint or fill is touched.
    /// Checkpoint states are set only after the wait for the end of the current frame.
    /// </summary>
    private IEnumerator SetupProgressBar()
    {
        int totalGameLevels = SoloSeriesManager.instance.GetNoOfGamesToPlay();
        if (totalGameLevels < 0)
        {
            yield break;
        }

        /*If all solo games completed for the day then set the active game level to the last level*/
        int activeGameLevel = SoloSeriesManager.instance.GetActiveGameLevel();
        bool allLevelsComplete = SoloSeriesManager.instance.IsSoloSeriesComplete();
        // Example: with 5 levels, active level 3 and the series not complete, this gives 2. Once
        // the series is complete it gives 5, whatever the active level is.
        int lastCompletedGameLevel = allLevelsComplete ? totalGameLevels : activeGameLevel - 1;

        /*Hide extra progress bar indicators*/
        for (int checkPointIndex = totalGameLevels; checkPointIndex < _soloSeriesCheckPoints.Length; checkPointIndex++)
        {
            _soloSeriesCheckPoints[checkPointIndex].DisableCheckPoint();
        }

        /*Setup progress bar indicators*/
        _blurRectTransform.gameObject.SetActive(false);
        yield return new WaitForEndOfFrame();
        for (int level = 0; level < totalGameLevels; level++)
        {
            int currentLevelNo = level + 1;
            // A level counts as completed when the whole series is done or its number is below the
            // active level. Levels above the active one get no call and keep their existing look.
            bool currentIndicatorLevelCompleted = allLevelsComplete || (currentLevelNo < activeGameLevel);
            if(currentIndicatorLevelCompleted)
            {
                _soloSeriesCheckPoints[level].SetCompletedState(false);
                continue;
            }
            if (currentLevelNo == activeGameLevel)
            {
                _soloSeriesCheckPoints[level].SetActiveLevelState(false);
                // Only the active level's checkpoint receives the blur transform that was hidden
                // above.
                _soloSeriesCheckPoints[level].SetupBlurEffect(_blurRectTransform, false);
                
            }
        }

        /*Setup Progress bar fill amount*/
        float fillAmount = 100f * lastCompletedGameLevel / totalGameLevels;
        _progressBar.SetFillAmount(fillAmount);
    }
    #endregion
}
