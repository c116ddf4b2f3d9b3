/*
 * Drives the top bar of the bingo hunt board. It dims the back icon once the game is over and
 * shows either a chat button or an options button, chosen by an experiment flag. Taps go to
 * popups, to the board screen's back event and to analytics counters. The chat button spawns a
 * short-lived prompt on the animation canvas at a marker's position. That prompt fades out by
 * itself after a delay, or is removed at once when the idle manager reports a screen touch.
 * _dbhChatPromptInView and _dbhChatPrompt are the shared state that keep at most one prompt alive.
 */
using DG.Tweening;
using ZallaVan;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class DbhGameboardTopHud : MonoBehaviour
{
    #region GAMEOBJECT REFERENCES
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private Transform _dbhChatPrmoptTransform;
    [SerializeField] private WELRERENImage _backIconImage;
    [SerializeField] private GameObject chatButton;
    [SerializeField] private GameObject optionsButton;
    #endregion
    #region PREFAB REFERENCES
    [Space]
    [Header("PREFAB REFERENCES")]
    [SerializeField] private GameObjectBundleReference _dbhChatPromptPrefabReference;
    #endregion
    /// <summary>
    /// Set when a prompt is spawned and cleared only when that prompt is destroyed; while it is
    /// true, further chat taps are ignored.
    /// </summary>
    private bool _dbhChatPromptInView;
    private GameObject _dbhChatPrompt;
    /// <summary>
    /// White tint at alpha 115 of 255, roughly 45 percent opacity, used to show the back icon as
    /// inactive.
    /// </summary>
    private static readonly Color32 DISABLED_COLOR = new Color32(255, 255, 255, 115);
    private static readonly Color32 ENABLED_COLOR = new Color32(255, 255, 255, 255);
    /// <summary>
    /// Both subscriptions are made here and removed in OnDestroy, so they last for the component's
    /// whole lifetime, including while it is disabled.
    /// </summary>
    private void Awake()
    {
        DbhDataManager.instance.DbhSpGame.OnGameOver += OnGameOver;
        IdleTimeManager.OnScreenTouched += CheckAndDismissPrompt;
    }

    private void OnGameOver()
    {
        _backIconImage.color = DISABLED_COLOR;
    }

    /// <summary>
    /// Sets the tint from the current game state on every enable, so the icon is right even if the
    /// game ended before the OnGameOver subscription existed.
    /// </summary>
    private void OnEnable()
    {
        if (DbhDataManager.instance.DbhSpGame.GameOver)
        {
            _backIconImage.color = DISABLED_COLOR;
        }
        else
        {
            _backIconImage.color = ENABLED_COLOR;
        }
        
        InitUI();
    }

    private void InitUI()
    {
        // The chat button shows only when the experiment value equals None; any other value swaps
        // in the options button, so exactly one of the two is active.
        if (Experiments.MoreGamesOpts == (int)MoreGamesOpts.None)
        {
            chatButton.SetActive(true);
            optionsButton.SetActive(false);
        }
        else
        {
            chatButton.SetActive(false);
            optionsButton.SetActive(true);
        }
    }

    public void OptionsButtonClicked()
    {
        SoundController.instance.PlayTapSound();

        // Any experiment value other than Prod opens the newer options popup.
        if (Experiments.PopupUi == (int)PopupUi.Prod)
        {
            PSScreenManager.ShowPopup<DbhGameboardOptionsPopup>();
        }
        else
        {
            PSScreenManager.ShowPopup<DbhGameBoardOptionsPopupNew>();
        }
        
        Track.TrackCounter("game", DbhDataManager.instance.DbhSpGame.GameId, "more", "");
    }

    public void BackButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        DbhGameboardScreen.RaiseOnBackButtonClicked();
    }
    
    public void ChatButtonClicked()
    {
        // Does nothing while a prompt is already showing or the tutorial is running, so repeated
        // taps cannot stack prompts.
        if (_dbhChatPromptInView || DailyBingoHuntFtueManager.Instance.DbhFtueInProgress)
        {
            return;
        }

        _dbhChatPrompt = Instantiate(_dbhChatPromptPrefabReference.GetAsset(), ScreenManager.GetAnimationCanvasTransform());
        _dbhChatPrompt.transform.position = _dbhChatPrmoptTransform.position;
        _dbhChatPromptInView = true;
        Track.TrackCounter("game", DbhDataManager.instance.DbhSpGame.GameId, "chat", DbhDataManager.instance.DbhSpGame.RoundNo.ToString());
        Track.TrackCounter("dialog", "", "", "chat_unavailable_dbh", "view");
        // Starts the dismissal straight away: the prompt stays fully visible for 0.5 s, then fades
        // over the configured dismiss duration and is destroyed when the tween completes.
        HideDbhChatPrompt(true);
    }

    /// <summary>
    /// With withAnimation false, the prompt is destroyed and the flag cleared in the same frame;
    /// with true, both are deferred to the end of the fade.
    /// </summary>
    private void HideDbhChatPrompt(bool withAnimation = false)
    {
        var canvasGroup = _dbhChatPrompt.GetComponent<CanvasGroup>();
        if (withAnimation)
        {
            canvasGroup.DOFade(0, RuntimeWrapper.AutoPromptDismiss.autoPromptDismissDuration).SetDelay(0.5f)
                .OnComplete(() =>
                {
                    Destroy(_dbhChatPrompt);
                    _dbhChatPromptInView = false;
                });
        }
        else
        {
            Destroy(_dbhChatPrompt);
            _dbhChatPromptInView = false;
        }
    }
    
    /// <summary>
    /// Runs on any screen touch; the null check keeps touches with no live prompt from reaching
    /// HideDbhChatPrompt, which reads the prompt's CanvasGroup.
    /// </summary>
    private void CheckAndDismissPrompt()
    {
        if (_dbhChatPrompt != null)
        {
            HideDbhChatPrompt();
        }
    }

    private void OnDestroy()
    {
        DbhDataManager.instance.DbhSpGame.OnGameOver -= OnGameOver;
        IdleTimeManager.OnScreenTouched -= CheckAndDismissPrompt;
    }
}
