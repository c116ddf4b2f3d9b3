/*
 * Builds the row of level indicators along a rope and drives their animations.
 * SetupLevelIndicators chooses how many slots to show and which levels they hold, instantiates one
 * indicator prefab per slot and stores them in _levelIndicators; the other public methods then
 * walk that list to fade slots, tick them or find one. A second, day-reset path clones the rope,
 * strips its children and fills the clone with five fresh indicators. These go into
 * _duplicateLevelIndicators or _duplicateLevelIndicatorsV2, which the fade methods animate
 * alongside the originals. Setup must run before the methods that loop up to _totalLevels.
 */
using System.Collections.Generic;
using DG.Tweening;
using ZallaVan;
using WELREREN;
using UnityEngine;

public class DbhProgressRope : MonoBehaviour
{
    #region Variables
    
    #region Constants
    
    /// <summary>
    /// Slot counts: three for progress 1 or the game mode card, five otherwise.
    /// </summary>
    private const int MIN_INDICATORS_TO_SHOW = 3;
    private const int MAX_INDICATORS_TO_SHOW = 5;
   
    /// <summary>
    /// Subtracted from half the rope width to place a three-slot row; see SetupLevelIndicators.
    /// </summary>
    private const float OFFSET_FOR_CENTER_ALIGNMENT = 108f;
    /// <summary>
    /// Stagger between slots in PlayIndicatorFadeInAnimation: slot i waits i times this value, so
    /// five slots start at 0, 0.02, 0.04, 0.06 and 0.08 s.
    /// </summary>
    private const float DELAY_INDICATOR_FADE_IN = 0.02f;
    
    #endregion
    
    #region Serialized Fields

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private RectTransform _ropeRT;
    [SerializeField] private RectTransform _streakHolder;
    [SerializeField] private WELRERENImage _ropeImage;
    
    [Space]
    [Header("BUNDLE REFERENCES")]
    [SerializeField] private GameObjectBundleReference _levelIndictorPrefabReference;
    [SerializeField] private AssetBundleReference<GameObject> _newLevelIndicatorePrefabReference;
    [SerializeField] private AssetBundleReference<Sprite> _vinesSprite;
    
    #endregion
    
    #region Private Fields
    
    /// <summary>
    /// Slot index treated as current, and enlarged by Init when that is requested.
    /// </summary>
    private int _centerIndex;
    private int _totalLevels;
    /// <summary>
    /// Progress used to build the duplicate ropes; FadeOutLevelsTillCurrentProgress fades duplicate
    /// slots at or below it.
    /// </summary>
    private int _duplicateRopeCurrentProgress;
        
    #endregion

    #region Level Indicator Lists

    /// <summary>
    /// Indicators of the main rope, appended in slot order by SetupLevelIndicators.
    /// </summary>
    private List<DbhLevelIndicator> _levelIndicators = new List<DbhLevelIndicator>();
    private List<DbhLevelIndicator> _duplicateLevelIndicators = new List<DbhLevelIndicator>();
    private List<DbhLevelIndicator> _duplicateLevelIndicatorsV2 = new List<DbhLevelIndicator>();
    #endregion
    
    #endregion

    #region Methods

    #region Public Methods
    
    
    /// <summary>
    /// Picks the progress to centre on, the slot count and the level for each slot, then
    /// instantiates and initialises one indicator per slot. Outside card mode, five slots run from
    /// progress-2 to progress+2. For example, progress 7 gives levels 5 to 9, with level 7 at
    /// centre index 2, and progress 2 gives levels 0 to 4, whose index-0 slot Init hides. Progress
    /// 1 gives three slots for levels 1 to 3.
    /// </summary>
    public void SetupLevelIndicators(bool initWithNextProgress = false, bool scaleUpCenterIndicator = false, bool dbhGameModeCard = false, bool fromStreakReset = false)
    {
        _ropeImage.sprite = _vinesSprite.GetAsset();
        float width = _ropeRT.rect.width;
        int currentProgress = initWithNextProgress ? DbhDataManager.instance.GetNextProgress() : DbhDataManager.instance.GetCurrentProgress();
        // The bitwise | combines two bools here, so either progress 1 or card mode selects three
        // slots.
        _totalLevels = currentProgress == 1 | dbhGameModeCard? MIN_INDICATORS_TO_SHOW : MAX_INDICATORS_TO_SHOW;

        if (_totalLevels == MIN_INDICATORS_TO_SHOW && !dbhGameModeCard)
        {
            // Shifts the three-slot rope's left edge; for a rope 600 wide the offset is 300 - 108
            // = 192.
            _ropeRT.offsetMin = new Vector2(width / 2f - OFFSET_FOR_CENTER_ALIGNMENT,0f);
        }

        if (_totalLevels == MAX_INDICATORS_TO_SHOW)
        {
            _centerIndex = 2;
        }

        // Card mode puts the current level at its own slot: progress 1 or 2 sets the centre index
        // to 0 or 1, since levels start at 1.
        if (dbhGameModeCard)
        {
            if (currentProgress <= 2)
            {
                _centerIndex = currentProgress - 1;
            }
            else
            {
                _centerIndex = 2;
            }
        }

        int firstIndexToShow = currentProgress;

        int _levelToSetup = 0;

        for (int i = 0; i < _totalLevels; i++)
        {
            if (!dbhGameModeCard)
            {
                if (_totalLevels == MIN_INDICATORS_TO_SHOW)
                {
                    _levelToSetup = i + 1;
                }
                else
                {
                    _levelToSetup = firstIndexToShow - 2 + i;
                }
            }
            else
            {
                // Card mode up to progress 3 shows levels 1 to 3; beyond that it shows progress-2
                // to progress. For example, progress 5 gives levels 3, 4 and 5, with the last slot
                // current.
                if (currentProgress <= 3)
                {
                    _levelToSetup = i + 1;
                }
                else
                {
                    _levelToSetup = firstIndexToShow - 2 + i;
                }
            }

            DbhLevelIndicator _levelIndicator = null;

            // The older prefab is used when DbhStreakFeedback is 0 and the newer one otherwise;
            // both must carry a DbhLevelIndicator.
            if (Experiments.DbhStreakFeedback == 0)
            {
                _levelIndicator = Instantiate(_levelIndictorPrefabReference.GetAsset(), _ropeRT)
                .GetComponent<DbhLevelIndicator>();
            }
            else
            {
                _levelIndicator = Instantiate(_newLevelIndicatorePrefabReference.GetAsset(), _ropeRT)
                    .GetComponent<DbhLevelIndicator>();
            }

            _levelIndicators.Add(_levelIndicator);
            bool showStreakBreakIcon = false;
            // Only the last card slot shows the streak break icon, and only when the saved data
            // marks the streak as broken.
            if (i == _totalLevels - 1 && DbhDataManager.instance.DbhData.IsStreakBroken && dbhGameModeCard)
            {
                showStreakBreakIcon = true;
            }
            _levelIndicator.Init(i, currentProgress, _levelToSetup, i == _centerIndex & scaleUpCenterIndicator, dbhGameModeCard, showStreakBreakIcon);
        }
    }

    /// <summary>
    /// Makes every slot transparent at once, ahead of PlayIndicatorFadeInAnimation; pseudo-hidden
    /// slots ignore it.
    /// </summary>
    public void SetupIndicatorsForAnimation()
    {
        if (_levelIndicators.Count > 0)
        {
            foreach (DbhLevelIndicator _indicator in _levelIndicators)
            {
                _indicator.SetCanvasGroup(0f);
            }
        }
    }

    public void PlayIndicatorFadeInAnimation()
    {
        if (_levelIndicators.Count > 0)
        {
            for (int i = 0; i < _levelIndicators.Count; i++)
            {
                _levelIndicators[i].SetCanvasGroup(1f, i * DELAY_INDICATOR_FADE_IN, true);
            }
        }
    }

    /// <summary>
    /// Lets each slot decide whether it is the current one; only that slot plays its tick or chest
    /// animation.
    /// </summary>
    public void PlayIndicatorCompleteAnimation()
    {
        for (int i = 0; i < _totalLevels; i++)
        {
            _levelIndicators[i].CheckAndEnableAnimator();
        }
    }

    /// <summary>
    /// Moves the streak holder under the slot for the current progress, at a fixed scale and
    /// offset. If no slot matches, the holder stays where it is.
    /// </summary>
    public void SetPostionAndScaleOfStreakHolder()
    {
        for (int i = 0; i < _totalLevels; i++)
        {
            if (_levelIndicators[i].LevelProgressNo == 
                DbhDataManager.instance.GetCurrentProgress())
            {
                _streakHolder.SetParent(_levelIndicators[i].transform);
                _streakHolder.localScale = new Vector3(0.85f,0.85f,1f);
                _streakHolder.anchoredPosition = new Vector3(-1.7f,-43.5f);
                break;
            }
        }
    }

    /// <summary>
    /// Returns the first slot that Init flagged as an upcoming frame day, or null when the rope has
    /// none.
    /// </summary>
    public RectTransform GetLevelIndicatorToShowNextFrameDayPanel()
    {
        for (int i = 0; i < _totalLevels; i++)
        {
            if (_levelIndicators[i].ShowNextFrameDayPanel)
            {
                return _levelIndicators[i].transform as RectTransform;
            }
        }

        return null;
    }

    #region Day Reset Animation

    /// <summary>
    /// Clones the rope under this object, removes the clone's copied indicators and fills it with
    /// five new-prefab indicators centred on the day after StreakBrokenDayCurrentProgress. The
    /// copied children are deactivated first because Destroy only removes them after the current
    /// frame. Init gets fromResetStreak true, so no slot is pseudo-hidden. For example,
    /// StreakBrokenDayCurrentProgress 6 gives progress 7 and levels 5 to 9, with level 7 at index 2
    /// enlarged.
    /// </summary>
    public RectTransform CreateRopeContentCopy()
    {   
        RectTransform _ropeRTCopy = Instantiate(_ropeRT, transform);
        _ropeRTCopy.anchoredPosition = Constants.VECTOR3_ZERO;
        
        List<GameObject> _childrenObject = new List<GameObject>();
        for (int i = 0; i < _ropeRTCopy.childCount; i++)
        {
            _ropeRTCopy.GetChild(i).gameObject.SetActive(false);
            _childrenObject.Add(_ropeRTCopy.GetChild(i).gameObject);
        }

        for (int j = 0; j < _childrenObject.Count; j++)
        {
            Destroy(_childrenObject[j]);
        }

        int _currentProgress = DbhDataManager.instance.DbhData.StreakBrokenDayCurrentProgress + 1;
        _duplicateRopeCurrentProgress = _currentProgress;
        
        int totalLevels =MAX_INDICATORS_TO_SHOW;
        
        int _centerIndex = -1;
        if (totalLevels == MAX_INDICATORS_TO_SHOW)
        {
            _centerIndex = 2;
        }

        int _firstIndexToShow = _currentProgress;

        int _levelToSetup = 0;

        for (int i = 0; i < totalLevels; i++)
        {
            // Progress up to 3 shows levels 1 to 5 instead, so no level below 1 appears.
            if (_currentProgress <= 3)
            {
                _levelToSetup = i + 1;
            }
            else
            {
                _levelToSetup = _firstIndexToShow - 2 + i;
            }

            DbhLevelIndicator _levelIndicator = null;

            _levelIndicator = Instantiate(_newLevelIndicatorePrefabReference.GetAsset(), _ropeRTCopy)
                .GetComponent<DbhLevelIndicator>();
                
            _duplicateLevelIndicators.Add(_levelIndicator);
            _levelIndicator.Init(i, _currentProgress, _levelToSetup, i == _centerIndex, false, false, true);
        }
        return _ropeRTCopy;
    }
    
    /// <summary>
    /// Same as CreateRopeContentCopy, but stores the indicators in _duplicateLevelIndicatorsV2 so
    /// two clones can be tracked at once; both clones share _duplicateRopeCurrentProgress.
    /// </summary>
    public RectTransform CreateRopeContentCopyV2()
    {   
        RectTransform _ropeRTCopy = Instantiate(_ropeRT, transform);
        _ropeRTCopy.anchoredPosition = Constants.VECTOR3_ZERO;
        
        List<GameObject> _childrenObject = new List<GameObject>();
        for (int i = 0; i < _ropeRTCopy.childCount; i++)
        {
            _ropeRTCopy.GetChild(i).gameObject.SetActive(false);
            _childrenObject.Add(_ropeRTCopy.GetChild(i).gameObject);
        }

        for (int j = 0; j < _childrenObject.Count; j++)
        {
            Destroy(_childrenObject[j]);
        }

        int _currentProgress = DbhDataManager.instance.DbhData.StreakBrokenDayCurrentProgress + 1;
        _duplicateRopeCurrentProgress = _currentProgress;
        
        int totalLevels =MAX_INDICATORS_TO_SHOW;
        
        int _centerIndex = -1;
        if (totalLevels == MAX_INDICATORS_TO_SHOW)
        {
            _centerIndex = 2;
        }

        int _firstIndexToShow = _currentProgress;

        int _levelToSetup = 0;

        for (int i = 0; i < totalLevels; i++)
        {
            if (_currentProgress <= 3)
            {
                _levelToSetup = i + 1;
            }
            else
            {
                _levelToSetup = _firstIndexToShow - 2 + i;
            }

            DbhLevelIndicator _levelIndicator = null;

            _levelIndicator = Instantiate(_newLevelIndicatorePrefabReference.GetAsset(), _ropeRTCopy)
                .GetComponent<DbhLevelIndicator>();
                
            _duplicateLevelIndicatorsV2.Add(_levelIndicator);
            _levelIndicator.Init(i, _currentProgress, _levelToSetup, i == _centerIndex, false, false, true);
        }
        return _ropeRTCopy;
    }

    /// <summary>
    /// Fades duplicate slots whose level is at or below the duplicate progress, or every slot when
    /// resetAll is set. The middle slot (index Count / 2, which is 2 of 5) is also scaled back to
    /// one. For progress 7 with levels 5 to 9, the slots for 5, 6 and 7 fade.
    /// </summary>
    public void FadeOutLevelsTillCurrentProgress(bool resetAll = false)
    {
        for (int i = 0; i < _duplicateLevelIndicators.Count; i++)
        {
            DbhLevelIndicator _indicator = _duplicateLevelIndicators[i];
            if (_indicator.LevelProgressNo <= _duplicateRopeCurrentProgress | resetAll)
            {
                if (i == _duplicateLevelIndicators.Count / 2)
                {
                    _indicator.DoScaleOutDuplicate();
                }
                _indicator.PlayFadeOutAnimationOnDuplicateLevel();
            }
        }
        
        for (int i = 0; i < _duplicateLevelIndicatorsV2.Count; i++)
        {
            DbhLevelIndicator _indicator = _duplicateLevelIndicatorsV2[i];
            if (_indicator.LevelProgressNo <= _duplicateRopeCurrentProgress | resetAll)
            {
                if (i == _duplicateLevelIndicatorsV2.Count / 2)
                {
                    _indicator.DoScaleOutDuplicate();
                }
                _indicator.PlayFadeOutAnimationOnDuplicateLevel();
            }
        }
    }

    /// <summary>
    /// Fades every main-rope slot back in; pseudo-hidden slots are kept at alpha 0.
    /// </summary>
    public void FadeInOriginalLevels()
    {
        for (int i = 0; i < _levelIndicators.Count; i++)
        {
            DbhLevelIndicator _indicator = _levelIndicators[i];
            _indicator.PlayFadeInAnimationOnOriginalIndicator();
        }
    }

    /// <summary>
    /// Hides every main-rope slot instantly, without a tween.
    /// </summary>
    public void FadeOutOriginalLevels()
    {
        for (int i = 0; i < _levelIndicators.Count; i++)
        {
            DbhLevelIndicator _indicator = _levelIndicators[i];
            _indicator.FadeOutOriginalLevels();
        }
    }

    /// <summary>
    /// Fades whole duplicate slots out over 0.2 s in both clones.
    /// </summary>
    public void FadeOutDuplicateLevels()
    {
        for (int i = 0; i < _duplicateLevelIndicators.Count; i++)
        {
            DbhLevelIndicator _indicator = _duplicateLevelIndicators[i];
            _indicator.FadeOutOriginalLevels(true);
        }
        
        for (int i = 0; i < _duplicateLevelIndicatorsV2.Count; i++)
        {
            DbhLevelIndicator _indicator = _duplicateLevelIndicatorsV2[i];
            _indicator.FadeOutOriginalLevels(true);
        }
    }    
    
    #endregion
   
    #endregion
    #endregion
}
