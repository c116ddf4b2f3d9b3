/*
 * Places a floating "play more" prompt beside a leaderboard row and starts a game when its play
 * button is tapped. Other classes drive it through two static events. A state request stores the
 * row to point at and fades the prompt in after two seconds. A position request places it above or
 * below that row with the matching arrow. Scroll drags fade it out shortly after they start and
 * back in, repositioned, a second after they end. _animatingPrompt makes each drag step retry
 * until a running fade has finished.
 */
using UnityEngine;
using DG.Tweening;

public class LeaderboardScreenPlayMorePrompt : MonoBehaviour
{
    const float PLAY_MORE_PROMPT_UP_PIVOT_Y = 1f;
    const float PLAY_MORE_PROMPT_DOWN_PIVOT_Y = 0f;
    const float PLAY_MORE_PROMPT_YPOS_DIVISOR = 2f;
    const float PLAY_MORE_PROMPT_X_OFFSET = -30f;
    const float PLAY_MORE_PROMPT_HEIGHT_SWITCH_MULTIPLIER = 0.6f;

    [SerializeField] GameObject playMorePromptArrowDown;
    [SerializeField] GameObject playMorePromptArrowUp;


    CanvasGroup playMorePrompt;
    RectTransform _playMorePromptRt;
    RectTransform _playMorePromptParent;

    /// <summary>
    /// Set only by the cross button and never cleared, so afterwards show requests and position
    /// updates are ignored by this instance.
    /// </summary>
    bool _playMorePromptCloseClicked = false;
    /// <summary>
    /// Lets UpdatePlayMorePromptPos run only after a show request has stored a non-null
    /// _playMorePromptParent.
    /// </summary>
    private bool _playMoreActivatedAtLeastOnce = false;
    private bool _hasInitialised = false;
    /// <summary>
    /// True while a drag-driven fade runs; the tween's complete and kill callbacks reset it.
    /// </summary>
    private bool _animatingPrompt = false;
    /// <summary>
    /// Set when the drag fade-out starts and cleared before the fade-in, so a pending two-second
    /// fade-in from SetStatePlayPrompt is skipped mid-drag.
    /// </summary>
    private bool _draggingScrollView = false;



    #region EventSystem

    /// <summary>
    /// Static events reach every live instance. Awake subscribes and OnDestroy unsubscribes, so
    /// destroyed prompts are not called.
    /// </summary>
    private static event System.Action<bool, RectTransform> OnSetPlayMorePromptState;
    public static void RaiseSetPlayMorePromptState(bool state, RectTransform toPointAt)
    {
        OnSetPlayMorePromptState?.Invoke(state, toPointAt);
    }

    private static event System.Action OnUpdatePlayMorePromptPos;
    public static void RaiseUpdatePlayMorePromptPos()
    {
        OnUpdatePlayMorePromptPos?.Invoke();
    }

    private void Awake()
    {
        InitValues();
        OnSetPlayMorePromptState += SetStatePlayPrompt;
        OnUpdatePlayMorePromptPos += UpdatePlayMorePromptPos;
        LeaderboardScroll.OnScrollViewBeginDrag += ScrollViewBeginDrag;
        LeaderboardScroll.OnScrollViewEndDrag += ScrollViewEndDrag;
    }

    private void OnDestroy()
    {
        OnSetPlayMorePromptState -= SetStatePlayPrompt;
        OnUpdatePlayMorePromptPos -= UpdatePlayMorePromptPos;
        LeaderboardScroll.OnScrollViewBeginDrag -= ScrollViewBeginDrag;
        LeaderboardScroll.OnScrollViewEndDrag -= ScrollViewEndDrag;
    }
    #endregion


    /// <summary>
    /// Hiding works even after the cross was tapped. Showing needs a target and starts at alpha 0,
    /// so the object is active but invisible. The position is set later, by
    /// UpdatePlayMorePromptPos.
    /// </summary>
    public void SetStatePlayPrompt(bool state, RectTransform toPointAt)
    {
        if (!state)
        {
            playMorePrompt.gameObject.SetActive(false);
        }
        else if (!_playMorePromptCloseClicked)
        {
            if (toPointAt == null)
            {
                return;
            }
            if (!_playMoreActivatedAtLeastOnce)
            {
                _playMoreActivatedAtLeastOnce = true;
            }
            playMorePrompt.alpha = 0f;
            playMorePrompt.gameObject.SetActive(true);
            _playMorePromptParent = toPointAt;
            // After two seconds, ActivatePlayMorePrompt fades in only if no drag or drag fade is
            // active. Otherwise the prompt stays invisible until a drag end fades it in.
            Invoke("ActivatePlayMorePrompt", 2f);
        }

    }

    /// <summary>
    /// Runs from Awake before the subscriptions. The CanvasGroup sits on this same object, so the
    /// initial false call deactivates the prompt's own GameObject, while Awake still goes on to
    /// subscribe.
    /// </summary>
    void InitValues()
    {
        playMorePrompt = GetComponent<CanvasGroup>();
        _playMorePromptRt = GetComponent<RectTransform>();
        _hasInitialised = true;
        SetStatePlayPrompt(false,null);
    }

    void ActivatePlayMorePrompt()
    {
        if (!_animatingPrompt && !_draggingScrollView)
        {
            playMorePrompt.DOFade(1f, 0.5f);
        }
    }

    /// <summary>
    /// The 0.1-second delay lets a drag start settle before the fade-out; InvokeBeginDrag also
    /// re-enters here to retry.
    /// </summary>
    void ScrollViewBeginDrag()
    {
        Invoke("InvokeBeginDrag",0.1f);
    }
    /// <summary>
    /// Fading back in waits a full second after the drag ends; InvokeEndDrag re-enters here to
    /// retry while a fade runs.
    /// </summary>
    void ScrollViewEndDrag()
    {
        Invoke("InvokeEndDrag", 1f);
    }

    /// <summary>
    /// If a fade is still running, it re-queues itself through ScrollViewBeginDrag, checking again
    /// every 0.1 seconds until free.
    /// </summary>
    void InvokeBeginDrag()
    {
        if (!_hasInitialised) return;
        if (!_animatingPrompt)
        {
            _draggingScrollView = true;
            _animatingPrompt = true;
            playMorePrompt.DOFade(0f, 0.5f).OnComplete(()=>_animatingPrompt=false).OnKill(()=>_animatingPrompt=false);
        }
        else
        {
            ScrollViewBeginDrag();
        }
    }
    /// <summary>
    /// Retries every second while a fade runs, then repositions before fading in, so the prompt
    /// follows the row that moved during the drag.
    /// </summary>
    void InvokeEndDrag()
    {
        if (!_hasInitialised) return;
        if (!_animatingPrompt)
        {
            _draggingScrollView = false;
            UpdatePlayMorePromptPos();
            playMorePrompt.DOFade(1f, 0.5f).OnComplete(() => _animatingPrompt = false).OnKill(() => _animatingPrompt = false); ;
        }
        else
        {
            ScrollViewEndDrag();
        }
    }
    /// <summary>
    /// Moves to the target row's world position, then chooses a side from the screen height.
    /// </summary>
    void UpdatePlayMorePromptPos()
    {
        if (!_hasInitialised) return;

        if (!_playMoreActivatedAtLeastOnce) return;
        if (_playMorePromptCloseClicked) return;

        _playMorePromptRt.position = _playMorePromptParent.position;
        Vector2 posToSet = _playMorePromptRt.position;
        // Example: with a Screen.height of 1920 the limit is 1152. A row at y 1300 with
        // sizeDelta.y 200 gets the top pivot and up arrow, and lands at y 1200. A row at y 900
        // gets the bottom pivot and down arrow, and lands at y 1000.
        if (_playMorePromptRt.position.y > +PLAY_MORE_PROMPT_HEIGHT_SWITCH_MULTIPLIER * Screen.height)
        {
            _playMorePromptRt.pivot = new Vector2(_playMorePromptRt.pivot.x, PLAY_MORE_PROMPT_UP_PIVOT_Y);
            playMorePromptArrowUp.SetActive(true);
            playMorePromptArrowDown.SetActive(false);
            posToSet.y += -_playMorePromptRt.sizeDelta.y / PLAY_MORE_PROMPT_YPOS_DIVISOR;
        }
        else
        {
            _playMorePromptRt.pivot = new Vector2(_playMorePromptRt.pivot.x, PLAY_MORE_PROMPT_DOWN_PIVOT_Y);
            playMorePromptArrowDown.SetActive(true);
            playMorePromptArrowUp.SetActive(false);
            posToSet.y += _playMorePromptRt.sizeDelta.y / PLAY_MORE_PROMPT_YPOS_DIVISOR;
        }

        //add an extra offset in x position so that pointing arrow is overlapping with that particular gameobject
        posToSet.x += PLAY_MORE_PROMPT_X_OFFSET;

        _playMorePromptRt.position = posToSet;
        // Moving to the last sibling draws the prompt over the other children of its parent.
        _playMorePromptRt.SetAsLastSibling();
    }

    /// <summary>
    /// An online your-move game whose current player has accepted is opened first and ends the
    /// method. Otherwise a random bot is picked for an instant bot game carrying leaderboard
    /// tracking values. The tap sound plays only on this second path, even when no bot is found.
    /// </summary>
    public void PlayButtonClicked()
    {
        Track.TrackCounter("main",
                           "footer",
                           "leaderboard",
                           "play");

        if (MultiplayerGameDataManager.instance != null)
        {
            if (MultiplayerGameDataManager.instance.MpGameDictionary.ContainsKey(MultiplayerGameDataManager.MpListType.YOUR_MOVE))
            {
                var yourMoveMpGames = MultiplayerGameDataManager.instance.MpGameDictionary[MultiplayerGameDataManager.MpListType.YOUR_MOVE];
                for (int i = 0; i < yourMoveMpGames.Count; i++)
                {
                    //if offline, dont show this mp game
                    if (MultiplayerGameDataManager.instance.IsGameOffline(yourMoveMpGames[i]))
                        continue;

                    if (yourMoveMpGames[i] != null && yourMoveMpGames[i].CurrentPlayer != null && yourMoveMpGames[i].CurrentPlayer.AcceptedGame)
                    {
                        GameEvents.RaiseOnMultiplayerGameClicked(yourMoveMpGames[i]);
                        return;
                    }
                }
            }
        }
        // If the manager instance is null here, no bot is picked and no game is started.
        var mpGDMInstance = MultiplayerGameDataManager.instance;
        var botToPlay = mpGDMInstance != null ? mpGDMInstance.GetRandomBotToPlay() : null;


        SoundController.instance.PlayTapSound();
        var sec = "leaderboard";
        var pg = "lb_play";
        // The friend type is looked up only for a picked bot, and otherwise stays null in the
        // tracking values.
        var fpTrack = botToPlay != null ? FriendsDataManager.FriendsDataManagerInstance.TypeOfFriend(botToPlay.RefId) : null;


        if (botToPlay != null)
            MultiPlayerGame.CreateNewGame(botToPlay, MultiPlayerGame.GameType.BOT, MultiPlayerGame.BotGameType.BOT_INSTANT, true, MultiPlayerGame.GameCreationType.SELF_STARTED_MANUAL, true, false, MultiPlayerGame.GameboardGridType.GbDefault, false, false, new object[] { sec, pg , fpTrack});
    }

    /// <summary>
    /// Raising the static event hides every instance, and the closed flag is then set on this one
    /// only.
    /// </summary>
    public void CrossButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        RaiseSetPlayMorePromptState(false, null);
        _playMorePromptCloseClicked = true;
    }
}
