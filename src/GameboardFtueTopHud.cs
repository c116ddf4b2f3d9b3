/*
 * Drives the top HUD of the tutorial gameboard: it shows both players' headers, marks whose turn
 * it is, counts scores up and flies the profile pictures into place. It works through static
 * events that it subscribes to in Awake and drops in OnDestroy, so other code reaches it by
 * calling the Raise methods rather than holding a reference. When the gameboard screen reports it
 * has initialized, Init reads the round number and sets fixed starting scores for that round. It
 * then sets the user as the active player. The event handlers take untyped object arrays, so
 * callers must pass arguments in the order and types each handler casts to.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// GameboardFtueTopHud will be used when the user is playing FTUE rounds
/// </summary>
public class GameboardFtueTopHud : MonoBehaviour
{
    /// <summary>
    /// Canvas group alphas for the active and inactive player panels; the profile-picture animation
    /// also reuses them to briefly show the opponent panel fully.
    /// </summary>
    private const float ACTIVE_PLAYER_PIC_ALPHA = 1f;
    private const float INACTIVE_PLAYER_PIC_ALPHA = 0.5f;
    private ProfileData _userProfileData;
    private Color32 _activeProfileColor;
    private Color32 _inactiveProfileColor;
    /// <summary>
    /// Header tint colours, copied into the colour fields in Awake and applied by
    /// SetupHeaderColors.
    /// </summary>
    private readonly Color32 ACTIVE_PLAYER_COLOR_NEW_LAYOUT = new Color32(49, 27, 63, 230);     // opacity 90% //#311B3F
    private readonly Color32 INACTIVE_PLAYER_COLOR_NEW_LAYOUT = new Color32(0, 0, 0, 13);      // opacity 5 %  //000000
    /// <summary>
    /// The move and pivot tweens run from 0 to 0.3s, and the scale tweens run from 0.3 to 0.6s. The
    /// settle time of 0.6s is therefore the moment both pictures have finished.
    /// </summary>
    private const float PROFILE_IMAGE_MOVE_DURATION = 0.3f;
    private const float PROFILE_IMAGE_MOVE_SETTLE_TIME = 0.6f;

    [Space]
    [Header("USER_PANEL_REFERENCES")]
    [SerializeField]
    private ProfileHeaderGameboard userHeader;
    [SerializeField]
    private RectTransform userProfileImageRT;
    
    [Space]
    [Header("OPPONENT_PANEL_REFERENCES")]
    [SerializeField]
    private ProfileHeaderGameboard opponentHeader;
    [SerializeField]
    private RectTransform oppProfileImageRT;

    [Space]
    [Header("NEW LAYOUT REFERENCES")]
    [SerializeField]
    private CanvasGroup _userProfilePanelCanvasGroup;
    [SerializeField]
    private CanvasGroup _opponentProfilePanelCanvasGroup;
    [SerializeField]
    private RectTransform _userPanelRt;
    [SerializeField]
    private RectTransform _opponentPanelRt;

    /// <summary>
    /// A public static delegate; the bool argument is true when the opponent should be shown as the
    /// active player.
    /// </summary>
    public static System.Action<bool> OnUpdateHeaderColors;
    public static event System.Action<object[]> OnUpdateScoreWithAnimation;
    /// <summary>
    /// Expects a bool (true for the user) followed by an int of points added, in that order.
    /// </summary>
    public static void RaiseOnUpdateScoreWithAnimation(params object[] args)
    {
        OnUpdateScoreWithAnimation?.Invoke(args);
    }

    public static event System.Action<object[]> OnPlayProfilePicsAnimation;
    /// <summary>
    /// Expects the two start RectTransforms, the user's first and then the opponent's.
    /// </summary>
    public static void RaiseOnPlayProfilePicAnimation(params object[] args)
    {
        OnPlayProfilePicsAnimation?.Invoke(args);
    }

    public static void RaiseOnUpdateHeaderColors(bool isOpponent)
    {
        OnUpdateHeaderColors?.Invoke(isOpponent);
    }

    public RectTransform UserProfileImageRT
    {
        get => userProfileImageRT;
    }
    public RectTransform OppProfileImageRT
    {
        get => oppProfileImageRT;
    }

    #region INIT_METHODS

    public static GameboardFtueTopHud Instance { get; private set; }
    private void Awake()
    {
        // The first instance to wake keeps the static reference, and a later instance does not
        // replace it. Each instance still subscribes its own handlers below.
        if (Instance == null)
        {
            Instance = this;
        }
        
        BaseGameboardScreen.onSuccessfullScreenInitialized += Init;

        OnUpdateScoreWithAnimation += UpdateScoreWithAnimation;
        OnUpdateHeaderColors += SetupHeaderColors;
        OnPlayProfilePicsAnimation += PlayProfilePicsAnimation;

        _activeProfileColor = ACTIVE_PLAYER_COLOR_NEW_LAYOUT;
        _inactiveProfileColor = INACTIVE_PLAYER_COLOR_NEW_LAYOUT;
    }

    private void Init(params object[] args)
    {
        var roundNum = 0;
        // Missing or non-int arguments fall back to round 0, which gives both players a score of
        // zero.
        if (args.Length > 0 && args[0] is int round)
        {
            roundNum = round;
        }
        InitUI(roundNum);
    }

    private void InitUI(int roundNumber)
    {
        InitUserHeader(roundNumber);
        InitOpponentHeader(roundNumber);
        // Every initialization starts with the user as the active player.
        SetupHeaderColors(false);
    }

    private void InitUserHeader(int roundNumber)
    {
        userHeader.profileImage.Setup(_userProfileData, false, false);
        var score = 0;
        // The starting score follows the round: round 0 or below gives 0, round 1 gives 11, and
        // round 2 or later gives 79.
        if (roundNumber <= 0)
        {
            score = 0;
        }
        else
        {
            if (roundNumber == 1)
            {
                score = 11;
            }
            else
            {
                score = 79;
            }
            
        }
        userHeader.scoreText.text = score.ToString();
        // Recentres the user panel and hides the opponent panel whenever the headers are
        // initialized.
        _userPanelRt.localPosition = Vector3.zero;
        _opponentPanelRt.gameObject.SetActive(false);
    }
    
    private void InitOpponentHeader(int roundNumber)
    {
        var score = 0;
        // Opponent scores use the same round split as the user's: 0, 8 or 40.
        if (roundNumber <= 0)
        {
            score = 0;
        }
        else
        {
            if (roundNumber == 1)
            {
                score = 8;
            }
            else
            {
                score = 40;
            }
        }
        opponentHeader.scoreText.text = score.ToString();
    }
    
    #endregion
    
    #region PUBLIC_METHODS
    public void PlayProfilePicsAnimation(params object[] args)
    {
        RectTransform playerImageAnimStartPos = userHeader.profileImage.GetComponent<RectTransform>();
        RectTransform oppImageAnimStartPos = opponentHeader.profileImage.GetComponent<RectTransform>();
        
        RectTransform playerProfileImageRect = null;
        RectTransform opponentProfileImageRect = null;

        // With fewer than two arguments, both rects stay null and the method returns without
        // moving anything.
        if (args.Length > 1)
        {
            playerProfileImageRect = (RectTransform)args[0];
            opponentProfileImageRect = (RectTransform)args[1];
        }

        if (playerProfileImageRect == null || opponentProfileImageRect == null)
        {
            return;
        }
        
        // Each picture is moved onto the animation canvas and given the start rect's pivot, world
        // position and scale. It therefore appears where the caller's image is before it tweens to
        // its HUD slot.
        playerImageAnimStartPos.SetParent(ScreenManager.GetAnimationCanvasTransform());
        playerImageAnimStartPos.pivot = playerProfileImageRect.pivot;
        playerImageAnimStartPos.transform.position = playerProfileImageRect.position;
        playerImageAnimStartPos.localScale = playerProfileImageRect.localScale;
            
        oppImageAnimStartPos.SetParent(ScreenManager.GetAnimationCanvasTransform());
        oppImageAnimStartPos.pivot = opponentProfileImageRect.pivot;
        oppImageAnimStartPos.position = opponentProfileImageRect.position;
        oppImageAnimStartPos.localScale = opponentProfileImageRect.localScale;
        
        _opponentProfilePanelCanvasGroup.alpha = ACTIVE_PLAYER_PIC_ALPHA;
        var animSequence = DOTween.Sequence();
        // The move and pivot tweens are started from a callback at time 0, so the target positions
        // are read when the sequence starts playing. These tweens are not part of the sequence
        // itself. The z coordinate of the target is set to 0.
        animSequence.InsertCallback(0.0f, () =>
        {
            playerImageAnimStartPos.DOMove(new Vector3(userProfileImageRT.position.x, userProfileImageRT.position.y), PROFILE_IMAGE_MOVE_DURATION); 
            playerImageAnimStartPos.DOPivot(userProfileImageRT.pivot, PROFILE_IMAGE_MOVE_DURATION);
        });
        animSequence.Insert(PROFILE_IMAGE_MOVE_DURATION, playerImageAnimStartPos.DOScale(userProfileImageRT.localScale,PROFILE_IMAGE_MOVE_DURATION));
        animSequence.InsertCallback(0.0f, () =>
        {
            oppImageAnimStartPos.DOMove(new Vector3(oppProfileImageRT.position.x, oppProfileImageRT.position.y), PROFILE_IMAGE_MOVE_DURATION);
            oppImageAnimStartPos.DOPivot(oppProfileImageRT.pivot, PROFILE_IMAGE_MOVE_DURATION);
        });
        animSequence.Insert(PROFILE_IMAGE_MOVE_DURATION, oppImageAnimStartPos.DOScale(oppProfileImageRT.localScale, PROFILE_IMAGE_MOVE_DURATION));
        // After the opponent picture lands, the opponent panel drops back to its inactive alpha.
        animSequence.InsertCallback(PROFILE_IMAGE_MOVE_SETTLE_TIME, () =>
        {
            _opponentProfilePanelCanvasGroup.alpha = INACTIVE_PLAYER_PIC_ALPHA;
        });
        // When the sequence is killed, each picture is put back under its HUD image RectTransform.
        animSequence.OnKill(() =>
        {
            playerImageAnimStartPos.SetParent(userProfileImageRT);
            oppImageAnimStartPos.SetParent(oppProfileImageRT);
        });
    }

    #endregion
    
    #region PRIVATE_METHODS
    
    /// <summary>
    /// Only the header tint and the panel alpha change here. With the default false, the user is
    /// highlighted, and with true the opponent is.
    /// </summary>
    private void SetupHeaderColors(bool isOpponent = false)
    {
        if (!isOpponent)
        {
            userHeader.headerImage.color = _activeProfileColor;
            opponentHeader.headerImage.color = _inactiveProfileColor;
            _userProfilePanelCanvasGroup.alpha = ACTIVE_PLAYER_PIC_ALPHA;
            _opponentProfilePanelCanvasGroup.alpha = INACTIVE_PLAYER_PIC_ALPHA;
        }
        else
        {
            userHeader.headerImage.color = _inactiveProfileColor;
            opponentHeader.headerImage.color = _activeProfileColor;
            _userProfilePanelCanvasGroup.alpha = INACTIVE_PLAYER_PIC_ALPHA;
            _opponentProfilePanelCanvasGroup.alpha = ACTIVE_PLAYER_PIC_ALPHA;
        }
    }

    private void UpdateScoreWithAnimation(params object[] args)
    {
        var isUser = false;
        int points = 0;
        // With fewer than two arguments, isUser stays false and points stays 0, so the opponent
        // score replays at its current value. Wrong argument types make the casts throw.
        if (args.Length > 1)
        {
            isUser = (bool)args[0];
            points = (int)args[1];
        }

        if (isUser)
        {
            // The current score is read back from the label. If the text does not parse, the count
            // starts at 0.
            int.TryParse(userHeader.scoreText.text, out int currentUserScore);
            StartCoroutine(PlayScoreAnim(userHeader.scoreText, currentUserScore, currentUserScore + points));
        }
        else
        {
            int.TryParse(opponentHeader.scoreText.text, out int currentOpponentScore);
            StartCoroutine(PlayScoreAnim(opponentHeader.scoreText, currentOpponentScore, currentOpponentScore + points));
        }
    }

    private IEnumerator PlayScoreAnim(TMPro.TMP_Text textObj, int oldScore, int maxScore)
    {
        // The count runs for half a second of frame time, and each frame truncates the
        // interpolated value. For example, going from 11 to 19, at 0.25s the progress is 0.5 and
        // the label shows 15.
        for (float duration = 0.5f, timer = 0; timer < duration; timer += Time.deltaTime)
        {
            float progress = timer / duration;
            textObj.text = ((int)Mathf.Lerp(oldScore, maxScore, progress)).ToString();
            yield return null;
        }
        // The loop stops before progress reaches 1, so the exact final score is written here.
        textObj.text = maxScore.ToString();
    }
    
    #endregion
    
    #region DESTROY_METHODS
    void OnDestroy()
    {
        // Each subscription made in Awake is removed here, so a destroyed HUD no longer receives
        // the static events.
        BaseGameboardScreen.onSuccessfullScreenInitialized -= Init;
        OnUpdateScoreWithAnimation -= UpdateScoreWithAnimation;
        OnUpdateHeaderColors -= SetupHeaderColors;
        OnPlayProfilePicsAnimation -= PlayProfilePicsAnimation;
    }
    #endregion
}
