/*
 * Fills a share popup for the daily streak feature and shares a screenshot of it. PostShow sets
 * the background, streak text, five day indicators, profile image and frame name, with each value
 * read from DbhDataManager. ShareButtonClicked starts a coroutine that crops part of the rendered
 * screen to the rectangle marked by three anchor transforms. It uploads that crop, and once the
 * upload callback runs it opens the share sheet with text that includes the frame name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZallaVan;
using PSCommon;
using PSCommon.Game;
using WELREREN;
using UnityEngine;
using UnityEngine.Events;
using System.Text;

public class DbhSharePopupV2 : BaseDealsAndSalesPopup {

    /// <summary>
    /// %FRAME_NAME% is replaced with the current frame name in CreateScreenShotImage.
    /// </summary>
    private const string SHARE_TEXT = "Hey I’m a %FRAME_NAME% now! Download for free and join me in a match.";
    
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENText _streakText;
    [SerializeField] private WELRERENText _frameNameText;
    [SerializeField] private WELRERENText _fourthIndicatorChestBoxInProgressLevelText;
    [SerializeField] private WELRERENText _fifthIndicatorChestBoxInProgressLevelText;
    [SerializeField] private WELRERENText _fourthIndicatorInProgressLevelText;
    [SerializeField] private WELRERENText _fifthIndicatorInProgressLevelText;
    [SerializeField] private ProfileImage _profileImage;
    [SerializeField] private WELRERENImage _bg;
    [SerializeField] private Transform _screenshotPointA;
    [SerializeField] private Transform _screenshotPointB;
    [SerializeField] private Transform _screenshotPointC;
    [SerializeField] private CanvasGroup _firstIndicatorCanvasGroup;
    [SerializeField] private CanvasGroup _secondIndicatorCanvasGroup;
    [SerializeField] private CanvasGroup _thirdIndicatorNormalCompletedCanvasGroup;
    [SerializeField] private CanvasGroup _thirdIndicatorCompletedCanvasGroup;
    [SerializeField] private CanvasGroup _fourthIndicatorInProgressCanvasGroup;
    [SerializeField] private CanvasGroup _fouthIndicatorChestBoxInProgressCanvasGroup;
    [SerializeField] private CanvasGroup _fifthIndicatorInProgressCanvasGroup;
    [SerializeField] private CanvasGroup _fifthIndicatorChestBoxInProgressCanvasGroup;
    [SerializeField] private CanvasGroup _firstIndicatorChestBoxCompleteCanvasGroup;
    [SerializeField] private CanvasGroup _firstIndicatorCompleteCanvasGroup;
    [SerializeField] private CanvasGroup _secondIndicatorChestBoxCompleteCanvasGroup;
    [SerializeField] private CanvasGroup _secondndicatorCompleteCanvasGroup;
    [SerializeField] private GameObject _streakHolder;

    [Space]
    [Header("ASSET BUNDLE REFERENCES")]
    [SerializeField] private AssetBundleReference<Sprite> _dbhBgSpriteReference;

    /// <summary>
    /// The base PostShow runs first, then each Setup step fills its own widgets independently of
    /// the others.
    /// </summary>
    public override void PostShow()
    {
        base.PostShow();

        SetupBg();
        SetupStreakHolderText();
        SetupNextLevelIndicatorAndTexts();
        SetupProfileImage();
        SetupFrameName();
    }

    private void SetupBg()
    {
        _bg.sprite = _dbhBgSpriteReference.GetAsset();
    }

    private void SetupStreakHolderText()
    {
        // For a progress of 7 this shows "7 day streak".
        StringBuilder streakTextStringBuilder = new StringBuilder();
        streakTextStringBuilder.Append(DbhDataManager.instance.GetCurrentProgress());
        streakTextStringBuilder.Append(" day streak");

        _streakText.text = streakTextStringBuilder.ToString();
    }

    /// <summary>
    /// The five slots stand for days progress-2, progress-1, progress, progress+1 and progress+2.
    /// Each slot shows either a plain variant or a chest-box variant, depending on whether that day
    /// is a frame day. For example, with progress 5 the fourth slot is labelled 6 and the fifth 7.
    /// The fourth shows a chest box if day 6 is a frame day.
    /// </summary>
    private void SetupNextLevelIndicatorAndTexts() {
        int currentProgress = DbhDataManager.instance.GetCurrentProgress();
        int nextLevelNumber = currentProgress + 1;
        int levelAfterNextNumber = currentProgress + 2;
        int levelBeforePreviousNumber = currentProgress - 2;
        int previousLevelNumber = currentProgress - 1;

        //Show Level Tex
        _fourthIndicatorChestBoxInProgressLevelText.text = nextLevelNumber.ToString();
        _fourthIndicatorInProgressLevelText.text = nextLevelNumber.ToString();
        _fifthIndicatorChestBoxInProgressLevelText.text = levelAfterNextNumber.ToString();
        _fifthIndicatorInProgressLevelText.text = levelAfterNextNumber.ToString();

        //Show 4th/5th Indicator
        if (DbhDataManager.instance.IsFrameDay(nextLevelNumber)) {
            _fouthIndicatorChestBoxInProgressCanvasGroup.alpha = 1;
            _fourthIndicatorInProgressCanvasGroup.alpha = 0;
        } else {
            _fouthIndicatorChestBoxInProgressCanvasGroup.alpha = 0;
            _fourthIndicatorInProgressCanvasGroup.alpha = 1;
        }

        if (DbhDataManager.instance.IsFrameDay(levelAfterNextNumber)) {
            _fifthIndicatorInProgressCanvasGroup.alpha = 0;
            _fifthIndicatorChestBoxInProgressCanvasGroup.alpha = 1;
        } else {
            _fifthIndicatorInProgressCanvasGroup.alpha = 1;
            _fifthIndicatorChestBoxInProgressCanvasGroup.alpha = 0;
        }

        //If current complete, normal.
        if (!DbhDataManager.instance.IsFrameDay(currentProgress)) {
            _thirdIndicatorNormalCompletedCanvasGroup.alpha = 1;
            _thirdIndicatorCompletedCanvasGroup.alpha = 0;
            _streakHolder.SetActive(false);
        }

        //If -2 chestbox, else complete.
        if(levelBeforePreviousNumber > 0 && DbhDataManager.instance.IsFrameDay(levelBeforePreviousNumber)) {
            _firstIndicatorChestBoxCompleteCanvasGroup.alpha = 1;
            _firstIndicatorCompleteCanvasGroup.alpha = 0;
        } else {
            _firstIndicatorChestBoxCompleteCanvasGroup.alpha = 0;
            _firstIndicatorCompleteCanvasGroup.alpha = 1;
        }

        //If -1 chestbox, else complete.
        if(previousLevelNumber > 0 && DbhDataManager.instance.IsFrameDay(previousLevelNumber)) {
            _secondIndicatorChestBoxCompleteCanvasGroup.alpha = 1;
            _secondndicatorCompleteCanvasGroup.alpha = 0;
        } else {
            _secondIndicatorChestBoxCompleteCanvasGroup.alpha = 0;
            _secondndicatorCompleteCanvasGroup.alpha = 1;
        }

        //First and Second indicator dependents on progress
        currentProgress = DbhDataManager.instance.GetCurrentProgress();
        // Slots before day 1 do not exist. At progress 1 slots one and two are hidden (days -1 and
        // 0), and at progress 2 only slot one is hidden (day 0).
        if(currentProgress == 1) {
            _firstIndicatorCanvasGroup.alpha = 0;
            _secondIndicatorCanvasGroup.alpha = 0;
        } else if (currentProgress == 2) {
            _firstIndicatorCanvasGroup.alpha = 0;
        }
    }

    private void SetupProfileImage()
    {
        _profileImage.Setup(ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId, false), false, false);
    }

    private void SetupFrameName()
    {
        _frameNameText.text = DbhDataManager.instance.GetCurrentFrameName();
    }

    public void CloseButtonClicked()
    {
        HardwareBackButtonPressed();
    }

    /// <summary>
    /// A, B and C mark three corners of the capture area: A to B gives the width and A to C the
    /// height. Both lengths are truncated to int, so A(100,200), B(600,200) and C(100,900) give a
    /// 500 x 700 capture.
    /// </summary>
    private IEnumerator CreateScreenShotImage() {
        
        Vector2 pointA = _screenshotPointA.transform.position;
        Vector2 pointB = _screenshotPointB.transform.position;
        Vector2 pointC = _screenshotPointC.transform.position;

        var boardHeight = (int)Vector2.Distance(pointA, pointC);
        var boardWidth = (int)Vector2.Distance(pointA, pointB);

        var minimumBoardPoz = pointA;
        var boardSize = new Vector2(boardWidth, boardHeight);

        // ReadPixels can only read the finished frame, so the capture waits until rendering of
        // this frame is done.
        yield return new WaitForEndOfFrame();

        // The texture is RGB24, so it has no alpha channel, and it has no mipmaps. ReadPixels
        // copies the area starting at point A into its origin, and Apply pushes the pixels to the
        // texture.
        var screenshot = new Texture2D((int)boardSize.x, (int)boardSize.y, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(minimumBoardPoz, boardSize), 0, 0, false);
        screenshot.Apply();
        
        StringBuilder sb = new StringBuilder(SHARE_TEXT);
        sb.Replace("%FRAME_NAME%", DbhDataManager.instance.GetCurrentFrameName());

        // The file name is the user's SyncId plus ".jpg", so a new share from the same user uses
        // the same name.
        StringBuilder filename = new StringBuilder();
        filename.Append(UserWrapper.Instance.SyncId);
        filename.Append(".jpg");
        // Sharing runs inside the upload callback, so the share sheet opens only after
        // UploadScreenshot calls back.
        ConnectionWrapper.Conn.UploadScreenshot(screenshot, filename.ToString(), Constants.S3_DBH_SCREENSHOT_FOLDER, () => {
            Util.ShareTo(PlayerPrefs.GetString("dbh"), sb.ToString(), "", "", "dbh");
        });
    }

    public void ShareButtonClicked()
    {
        StartCoroutine(CreateScreenShotImage());
    }
}
