/*
 * Fills a popup with a background sprite, a streak caption, a five-slot progress strip, the
 * profile image and the frame name when it is shown, and shares a screenshot of it. The strip is
 * centred on the current progress value: slots one and two stand for the two previous days, slot
 * three for the current day, and slots four and five for the next two days. Each slot picks a
 * chest-box or plain variant through IsFrameDay. ShareButtonClicked runs a coroutine that captures
 * the region marked by three transforms, uploads it named by the user's sync id, and only in the
 * upload callback hands the share text to Util.ShareTo.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using WELREREN;
using TMPro;
using Messaging;
using ZallaVan;
using WellaLor;
using ObsaRioPopups;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class DbhSharePopup : PopupScreen
{
    /// <summary>
    /// %FRAME_NAME% is replaced with the current frame name in CreateScreenShotImage.
    /// </summary>
    private const string SHARE_TEXT = "Hey I’m a %FRAME_NAME% now! Download for free and join me in a match.";

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private WELRERENText _streakText;

    [SerializeField]
    private WELRERENText _frameNameText;

    [SerializeField]
    private WELRERENText _fourthIndicatorChestBoxInProgressLevelText;

    [SerializeField]
    private WELRERENText _fifthIndicatorChestBoxInProgressLevelText;
    
    [SerializeField]
    private WELRERENText _fourthIndicatorInProgressLevelText;

    [SerializeField]
    private WELRERENText _fifthIndicatorInProgressLevelText;

    [SerializeField]
    private ProfileImage _profileImage;

    [SerializeField]
    private WELRERENImage _bg;

    [SerializeField]
    private Transform _screenshotPointA;

    [SerializeField]
    private Transform _screenshotPointB;

    [SerializeField]
    private Transform _screenshotPointC;

    [SerializeField]
    private RectTransform _popupPanel;

    [SerializeField]
    private WELRERENImage _popupBgImage;

    [SerializeField]
    private CanvasGroup _firstIndicatorCanvasGroup;

    [SerializeField]
    private CanvasGroup _secondIndicatorCanvasGroup;

    [SerializeField]
    private CanvasGroup _thirdIndicatorNormalCompletedCanvasGroup;

    [SerializeField]
    private CanvasGroup _thirdIndicatorCompletedCanvasGroup;

    [SerializeField]
    private CanvasGroup _fourthIndicatorInProgressCanvasGroup;

    [SerializeField]
    private CanvasGroup _fouthIndicatorChestBoxInProgressCanvasGroup;

    [SerializeField]
    private CanvasGroup _fifthIndicatorInProgressCanvasGroup;

    [SerializeField]
    private CanvasGroup _fifthIndicatorChestBoxInProgressCanvasGroup;

    [SerializeField]
    private CanvasGroup _firstIndicatorChestBoxCompleteCanvasGroup;

    [SerializeField]
    private CanvasGroup _firstIndicatorCompleteCanvasGroup;

    [SerializeField]
    private CanvasGroup _secondIndicatorChestBoxCompleteCanvasGroup;

    [SerializeField]
    private CanvasGroup _secondndicatorCompleteCanvasGroup;

    [SerializeField]
    private GameObject _streakHolder;

    [Space]
    [Header("ASSET BUNDLE REFERENCES")]
    [SerializeField]
    private AssetBundleReference<Sprite> _dbhBgSpriteReference;
    public override void PostShow()
    {
        base.PostShow();

        SetupBg();
        SetupStreakHolderText();
        SetupNextLevelIndicatorAndTexts();
        SetupProfileImage();
        SetupFrameName();
    }

    public override void IntroAnimation()
    {
        base.IntroAnimation();
        AnimationManager.instance.AnimateSlideupPopupNew(_popupPanel, _popupBgImage);
    }

    /// <summary>
    /// The caller's callback is attached to OnKill, so it runs whether the close sequence completes
    /// or is killed.
    /// </summary>
    public override void OutroAnimation(Action outroCallback)
    {
        Sequence sequence = AnimationManager.instance.CloseSlideupPopupNew(_popupPanel, _popupBgImage);
        sequence.OnKill(() =>
        {
            outroCallback?.Invoke();
        });
    }

    private void SetupBg()
    {
        _bg.sprite = _dbhBgSpriteReference.GetAsset();
    }

    private void SetupStreakHolderText()
    {
        // For a progress value of 7 this produces "7 day streak".
        StringBuilder sb = new StringBuilder();
        sb.Append(DbhDataManager.instance.GetCurrentProgress());
        sb.Append(" day streak");
        _streakText.text = sb.ToString();
    }

    /// <summary>
    /// For a progress value of 5, slots four and five are labelled 6 and 7, and slots one and two
    /// test days 3 and 4. Only slots four and five get number labels here.
    /// </summary>
    private void SetupNextLevelIndicatorAndTexts()
    {
        int levelToUse = DbhDataManager.instance.GetCurrentProgress();

        int levelAfterNextIndicator = levelToUse + 1;
        int nextToLevelAfterNextIndicator = levelToUse + 2;

        int twoRowsAbove = levelToUse - 2;
        int previousLevelIndicator = levelToUse - 1;

        _fourthIndicatorChestBoxInProgressLevelText.text = levelAfterNextIndicator.ToString();
        _fourthIndicatorInProgressLevelText.text = levelAfterNextIndicator.ToString();

        _fifthIndicatorChestBoxInProgressLevelText.text = nextToLevelAfterNextIndicator.ToString();
        _fifthIndicatorInProgressLevelText.text = nextToLevelAfterNextIndicator.ToString();

        if (DbhDataManager.instance.IsFrameDay(levelAfterNextIndicator))
        {
            _fouthIndicatorChestBoxInProgressCanvasGroup.alpha = 1;
            _fourthIndicatorInProgressCanvasGroup.alpha = 0;
        }
        else
        {
            _fouthIndicatorChestBoxInProgressCanvasGroup.alpha = 0;
            _fourthIndicatorInProgressCanvasGroup.alpha = 1;
        }
        
        if (DbhDataManager.instance.IsFrameDay(nextToLevelAfterNextIndicator))
        {        
            _fifthIndicatorInProgressCanvasGroup.alpha = 0;
            _fifthIndicatorChestBoxInProgressCanvasGroup.alpha = 1;
        }
        else
        {            
            _fifthIndicatorInProgressCanvasGroup.alpha = 1;
            _fifthIndicatorChestBoxInProgressCanvasGroup.alpha = 0;
        }

        // Only the non-frame-day case is handled; on a frame day, slot three and the streak holder
        // keep the state set up in the scene.
        if (!DbhDataManager.instance.IsFrameDay(levelToUse))
        {
            _thirdIndicatorNormalCompletedCanvasGroup.alpha = 1;
            _thirdIndicatorCompletedCanvasGroup.alpha = 0;
            _streakHolder.SetActive(false);
        }

        // The > 0 check keeps day numbers below 1 away from IsFrameDay; progress 2 gives
        // twoRowsAbove 0, which takes the plain variant.
        if (twoRowsAbove > 0 && DbhDataManager.instance.IsFrameDay(twoRowsAbove))
        {
            _firstIndicatorChestBoxCompleteCanvasGroup.alpha = 1;
            _firstIndicatorCompleteCanvasGroup.alpha = 0;
        }
        else
        {
            _firstIndicatorChestBoxCompleteCanvasGroup.alpha = 0;
            _firstIndicatorCompleteCanvasGroup.alpha = 1;
        }
        
        if (previousLevelIndicator > 0 && DbhDataManager.instance.IsFrameDay(previousLevelIndicator))
        {   
            _secondIndicatorChestBoxCompleteCanvasGroup.alpha = 1;
            _secondndicatorCompleteCanvasGroup.alpha = 0;
        }
        else
        {            
            _secondIndicatorChestBoxCompleteCanvasGroup.alpha = 0;
            _secondndicatorCompleteCanvasGroup.alpha = 1;
        }

        levelToUse = DbhDataManager.instance.GetCurrentProgress();

        // Progress 1 hides both earlier slots and progress 2 hides the first, since their day
        // numbers would be below 1.
        if (levelToUse == 1)
        {
            _firstIndicatorCanvasGroup.alpha = 0;
            _secondIndicatorCanvasGroup.alpha = 0;
        }
        else if (levelToUse == 2)
        {
            _firstIndicatorCanvasGroup.alpha = 0;
        }

    }

    private void SetupLevelIndicators()
    { 
    }

    private void SetupProfileImage()
    {
        _profileImage.Setup(ProfileManager.profileManager.GetProfile(UserWrapper.Instance.SyncId, false), false);
    }

    private void SetupFrameName()
    {
        _frameNameText.text = DbhDataManager.instance.GetCurrentFrameName();
    }

    public void CloseButtonClicked()
    {
        HardwareBackButtonPressed();
    }

    private IEnumerator CreateScreenShotImage()
    {
        // The transform positions are used directly as pixel coordinates: A–B sets the width, A–C
        // the height (both truncated to int), and A is the rectangle's origin.
        Vector2 pointA = _screenshotPointA.transform.position;
        Vector2 pointB = _screenshotPointB.transform.position;
        Vector2 pointC = _screenshotPointC.transform.position;

        int boardHeight = (int) Vector2.Distance(pointA, pointC);
        int boardWidth = (int) Vector2.Distance(pointA, pointB);

        Vector2 minimumBoardPoz = pointA;
        Vector2 boardSize = new Vector2(boardWidth, boardHeight);

        // ReadPixels must run after rendering finishes, so it waits for the end of the frame.
        yield return new WaitForEndOfFrame();

        Texture2D screenshot = new Texture2D((int) boardSize.x, (int) boardSize.y, TextureFormat.RGB24, false);

        screenshot.ReadPixels(new Rect(minimumBoardPoz, boardSize), 0, 0, false);
        // Apply pushes the pixels read into the texture before it is uploaded.
        screenshot.Apply();
        
        StringBuilder sb = new StringBuilder(SHARE_TEXT);
        sb.Replace("%FRAME_NAME%", DbhDataManager.instance.GetCurrentFrameName());
        
        StringBuilder filename = new StringBuilder();
        filename.Append(UserWrapper.Instance.SyncId);
        filename.Append(".jpg");
        
        // Sharing happens only inside the upload callback, passing the string stored under the
        // "dbh" preference key together with the filled-in text.
        ConnectionWrapper.Conn.UploadScreenshot(screenshot, filename.ToString(), Constants.S3_DBH_SCREENSHOT_FOLDER, delegate
        {
            Util.ShareTo(PlayerPrefs.GetString("dbh"), sb.ToString(), "", "", "dbh");
        });
    }

    public void ShareButtonClicked()
    {
        StartCoroutine(CreateScreenShotImage());
    }
}
