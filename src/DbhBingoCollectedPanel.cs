/*
 * Shows the bingo-collected panel: coin counter, progress rope, profile frame name, next-reward
 * countdown and an optional next-frame panel. Init fills everything and, when the game is in the
 * Complete state, moves the state machine to Frame or Reward. In Awake it subscribes to the static
 * profile-image event of both game-over screens, and it unsubscribes in OnDestroy; when that event
 * fires, the rope's completion animation plays. Experiments.DbhStreakFeedback controls the extras:
 * 1 shows the streak holder, and 0 skips positioning and hiding the next-frame panel.
 */
using WELREREN;
using UnityEngine;

public class DbhBingoCollectedPanel : MonoBehaviour
{
    private const string NEXT_REWARD_STRING = "next frame in %DAYS% days";
    
    
    
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENText _profileFrameName;
    [SerializeField] private CoinsCounter _coinsCounter;   
    [SerializeField] private DbhProgressRope _dbhProgressRope;
    [SerializeField] private WELRERENText _nextRewardText;
    [SerializeField] private WELRERENText _streakHolderText;
    [SerializeField] private RectTransform _nextRewardPanel;
    [SerializeField] private RectTransform _nextRewardPanelFrameRt;
    [SerializeField] private RectTransform _nextRewardPanelTextRt;
    
    [SerializeField] private WELRERENImage _nextRewardFrameImage;
    
  
    [Space]
    [Header("PROFILE IMAGE ANIMATION REFERENCES")]
    [SerializeField] private Transform _topPosition;
    [SerializeField] private Transform _bottomPosition;
    [SerializeField] private CanvasGroup _profileImageCanvasGroup;
    private bool _isFrameDay;

    private void Awake()
    {
        // The events are static, so these subscriptions would outlive the panel without the
        // matching removal in OnDestroy.
        DbhGameOverScreen.OnProfileImageAnimationComplete += OnProfilePicAnimComplete;
        DbhGameOverScreenV2.OnProfileImageAnimationComplete += OnProfilePicAnimComplete;
    }

    private void OnProfilePicAnimComplete()
    {
        PlayCompleteAnimation();
    }

    public void Init()
    {
        _coinsCounter.Init(-1, false);
        _dbhProgressRope.SetupLevelIndicators(false, true, false,false);
        SetupNextRewardText();
        SetupNextFrameDayPanelPosition();
        CheckAndHideNextFramePanel();
        
        // Shows the previous frame's name until today's reward is collected, then the current
        // frame's name.
        _profileFrameName.text = !DbhDataManager.instance.IsRewardCollectedForTheDay() ? DbhDataManager.instance.GetPreviousFrameName() : DbhDataManager.instance.GetCurrentFrameName();

        if (DbhDataManager.instance.DbhSpGame.CurrentState == DbhStateMachine.States.Complete)
        {
            // A frame day leads to the Frame state, and any other day leads to the Reward state.
            if(DbhDataManager.instance.IsFrameDay())
                DbhStateMachine.Instance.ChangeState(DbhStateMachine.States.Frame);
            else 
                DbhStateMachine.Instance.ChangeState(DbhStateMachine.States.Reward);
        }

        if (Experiments.DbhStreakFeedback == 1)
            SetupStreakHolder();
    }

    private void CheckAndHideNextFramePanel()
    {
        if (Experiments.DbhStreakFeedback == 0)
            return;

        if (!CanShowNextFramePanel())
        {
            _nextRewardPanel.gameObject.SetActive(false);
        }
    }

    private void SetupStreakHolder()
    {
        var streakHolderStringBuilder = new System.Text.StringBuilder();
        streakHolderStringBuilder.Append(DbhDataManager.instance.GetCurrentProgress());
        // For example, a progress of 5 gives "5 day streak ", with a trailing space.
        streakHolderStringBuilder.Append(" day streak ");
        _streakHolderText.text = streakHolderStringBuilder.ToString();
    }
    
    public void CheckAndSetProfileFrameName()
    {
        _profileFrameName.text = DbhDataManager.instance.GetCurrentFrameName();
    }
    
    /// <summary>
    /// The placeholder becomes the number of days left. For example, next reward day 7 and progress
    /// 4 give "next frame in 3 days".
    /// </summary>
    private void SetupNextRewardText()
    {
        int nextRewardDay = DbhDataManager.instance.GetNextRewardDay();
        int remainingDays = nextRewardDay - DbhDataManager.instance.GetCurrentProgress(); 
        
        var sb = new System.Text.StringBuilder();
        sb.Append(NEXT_REWARD_STRING);
        sb.Replace("%DAYS%", remainingDays.ToString());
                
        _nextRewardText.text = sb.ToString();
    }

    private void PostCoinsAnimComplete()
    {
    }

    public void PlayCompleteAnimation()
    {
        _dbhProgressRope.PlayIndicatorCompleteAnimation();
    }

    public void ShowRope()
    {
        _dbhProgressRope.GetComponent<CanvasGroup>().alpha = 1;
    }

    public void SetupStreakHolderPosition()
    {
        _dbhProgressRope.SetPostionAndScaleOfStreakHolder();
    }
    public void SetupNextFrameDayPanelPosition()
    {
        if (Experiments.DbhStreakFeedback == 0) 
            return;
        
        // If no indicator is returned, the panel keeps its current parent and position, but the
        // frame image below is still loaded.
        var indicator = _dbhProgressRope.GetLevelIndicatorToShowNextFrameDayPanel();
        
        if(indicator != null)
        {
            _nextRewardPanel.SetAnchorPreset(RectTransformTool.AnchorPreset.MiddleCenter);
            _nextRewardPanel.SetPivotPreset(RectTransformTool.PivotPreset.MiddleCenter);
            _nextRewardPanel.SetParent(indicator.transform);
            _nextRewardPanel.anchoredPosition = new Vector2(0,-195);
            // The panel is turned 90° and its frame and text are turned back -90°, so they sit
            // upright beside the indicator.
            _nextRewardPanel.localRotation = Quaternion.Euler(0,0,90);
            _nextRewardPanelFrameRt.localRotation = Quaternion.Euler(0,0,-90);
            _nextRewardPanelTextRt.localRotation = Quaternion.Euler(0,0,-90);
            _nextRewardPanelTextRt.anchoredPosition = new Vector2(-81.97f,70.89f);
        }

        // Sprite names are 1-based. With frameDayList [3, 7, 14] and a next reward day of 7, the
        // index is 1 and the name is "ProfileFrame_2". A day missing from the list gives index -1
        // and the name "ProfileFrame_0".
        var frameDay = RuntimeWrapper.DailyBingoHuntRuntimes.frameDayList.IndexOf(DbhDataManager.instance.GetNextRewardDay());
        var imageNameStr = new System.Text.StringBuilder("ProfileFrame_");
        imageNameStr.Append(frameDay+1);
        _nextRewardFrameImage.sprite = (Sprite)WordOnAssetLoader.LoadAsset(_nextRewardFrameImage.sprite,
            PSAssetLoader.AssetTypes.ASSET_TYPE_SPRITE,
            imageNameStr.ToString(), "dailybingohunt", true);
        
    }
    
    /// <summary>
    /// Returns false once progress has reached the last frame day. It reads the last element, so
    /// frameDayList must not be empty.
    /// </summary>
    public bool CanShowNextFramePanel()
    {
        if (DbhDataManager.instance.GetCurrentProgress() >= RuntimeWrapper.DailyBingoHuntRuntimes.frameDayList[RuntimeWrapper.DailyBingoHuntRuntimes.frameDayList.Count - 1])
            return false;
        
        return true;
    }

    private void OnDestroy()
    {
        DbhGameOverScreen.OnProfileImageAnimationComplete -= OnProfilePicAnimComplete;
        DbhGameOverScreenV2.OnProfileImageAnimationComplete -= OnProfilePicAnimComplete;
    }
}
