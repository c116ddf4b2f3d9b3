/*
 * Shows the player's coin total on a HUD counter and animates changes to it. Static events and
 * delegates for highlighting, initialising, coin bursts and economy refreshes let any code drive
 * every live counter at once; Awake subscribes each instance and OnDestroy removes the same
 * handlers. A coin burst flies coin prefabs from a start point to the coin image, then unpauses
 * refreshes and raises a refresh, which counts the text from the last shown value up to the new
 * total. Whether the button is clickable, whether the plus button shows and whether the jewel dot
 * shows all depend on which screen is on top.
 */
using System;
using DG.Tweening;
using ZallaVan;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CoinsCounter : MonoBehaviour
{
    [SerializeField, Header("GAMEOBJECT REFERENCES"), Space]
    private WELRERENText coinsCounterText = default;
    [SerializeField]
    private GameObject plusButton = null;
    [SerializeField]
    private Button coinsCounterButton = null;
    [SerializeField]
    private RectTransform coinImage = default;
    [SerializeField]
    private GameObject jewelNotif = null;

    [SerializeField, Header("PREFAB REFERENCES"), Space]
    private GameObject coinPrefab;

    /// <summary>
    /// The last value set through ShowCoins, used as the start of the count animation; the refresh
    /// path without animation writes the text but leaves this value unchanged.
    /// </summary>
    private int _currCoinsValue = 0;
    /// <summary>
    /// Larger burst requests are clamped, so 100 coins animate as 25.
    /// </summary>
    private const int MAX_COINS_FOR_ANIM = 25;

    /// <summary>
    /// Kept so a new animated refresh can stop the one still running before starting its own.
    /// </summary>
    private Coroutine _coinCounterAnim = null;
    /// <summary>
    /// While true, RefreshCoinsWithAnimation ignores every refresh; the burst completion callback
    /// clears it.
    /// </summary>
    private bool isRefreshEconomyPaused = false;

    /// <summary>
    /// Target point that burst coins fly to.
    /// </summary>
    public Vector2 CoinPosision { get => coinImage.position; }

    /// <summary>
    /// Static, so raising it reaches every counter subscribed in Awake, not just one.
    /// </summary>
    private static event Action<bool> OnHighlightCoinsCounter;
    public static void RaiseOnHighlightCoinsCounter(bool highlight)
    {
        OnHighlightCoinsCounter?.Invoke(highlight);
    }

    private static event Action<int, bool> OnInitCoinsCounter;
    public static void RaiseOnInitCoinsCounter(int value, bool hidePlusButton = false)
    {
        OnInitCoinsCounter?.Invoke(value, hidePlusButton);
    }

    #region COINS_BURST_ANIM

    /// <summary>
    /// Each instance adds CoinsBurstAnimation to this delegate in Awake, so one raise is seen by
    /// all live counters.
    /// </summary>
    private delegate void DoCoinBurstAnimation(int count, Vector2 startPos, CoinsCounter currentCounter, System.Action onComplete = null, bool refreshEconomy = true, float duration = 1f, bool delay = true, float variationXY = 150f);
    private static DoCoinBurstAnimation OnDoCoinBurstAnimation;
    /// <summary>
    /// Passing null for currentCounter lets every active counter play the burst; passing a counter
    /// limits it to that one.
    /// </summary>
    public static void RaiseCoinBurstAnimation(int noOfCoins, Vector2 startPos, CoinsCounter currentCounter = null, System.Action onComplete = null, bool refreshEconomy = true, float duration = 1f, bool delay = true, float variationXY = 150f)
    {
        OnDoCoinBurstAnimation?.Invoke(noOfCoins, startPos, currentCounter, onComplete, refreshEconomy, duration, delay, variationXY);
    }

    #endregion COINS_BURST_ANIM

    #region REFRESH_ECONOMY

    /// <summary>
    /// A finalValue of -1 tells handlers to read the total from Economy instead.
    /// </summary>
    public delegate void OnRefreshEconomy(bool withAnimation, int finalValue);
    public static OnRefreshEconomy onRefreshEconomy;
    public static void RaiseOnRefreshEconomy(bool withAnimation = true, int finalValue = -1)
    {
        onRefreshEconomy?.Invoke(withAnimation, finalValue);
    }

    #endregion REFRESH_ECONOMY

    private void Awake()
    {
        onRefreshEconomy += RefreshCoinsWithAnimation;
        OnDoCoinBurstAnimation += CoinsBurstAnimation;
        IAPManager.OnShowStoreScreenJewelNotifV2 += SetJewelNotifState;
        OnHighlightCoinsCounter += SetHighlightOnCoinsCounter;
        OnInitCoinsCounter += Init;
    }

    /// <summary>
    /// The default of -1 shows Economy's total; any value of 0 or more is shown as given, for
    /// example a value passed through RaiseOnInitCoinsCounter.
    /// </summary>
    public void Init(int initialCoinsValue = -1, bool hidePlusButton = false)
    {
        CheckAndShowPlusButton(hidePlusButton);
        CheckAndSetButtonState();

        if (initialCoinsValue >= 0)
        {
            ShowCoins(initialCoinsValue);
        }
        else
        {
            ShowTotalCoins();
        }
    }

    private void ShowTotalCoins()
    {
        ShowCoins(Economy.instance.TotalCoins);
    }

    private void ShowCoins(int coinsValue)
    {
        _currCoinsValue = coinsValue;
        coinsCounterText.text = coinsValue.ToString();
    }

    private void CheckAndSetButtonState()
    {
        // Disabled whenever any of those five screens is on top, so the counter cannot open the
        // store from them.
        coinsCounterButton.interactable = !(IsStoreScreenInView() || IsMultipleLoginPopupInView() || IsGameOverScreenV2InView() || IsDBHGameOverScreenInView() || IsGameboardFtueScreenV2InView());
    }

    private void CheckAndShowPlusButton(bool hidePlusButton = false)
    {
        if (hidePlusButton)
        {
            plusButton.SetActive(false);
        }
        else
        {
            // Hidden on the store, multiple-login, mini-store and gameboard FTUE screens even when
            // the caller did not ask to hide it.
            plusButton.SetActive(!IsMultipleLoginPopupInView() && !IsStoreScreenInView() && !IsMiniStorePopupInView() && !IsGameboardFtueScreenV2InView());
        }
    }

    private bool IsStoreScreenInView()
    {
        return PSScreenManager.IsTopBaseScreenOfType(typeof(StoreScreenV2));
    }

    private bool IsMultipleLoginPopupInView()
    {
        return PSScreenManager.IsTopBaseScreenOfType(typeof(MultipleLoginsPopup));
    }

    private bool IsMiniStorePopupInView()
    {
        return PSScreenManager.IsTopBaseScreenOfType(typeof(MiniStorePoupV2));
    }

    private bool IsGameOverScreenV2InView()
    {
        return PSScreenManager.IsTopBaseScreenOfType(typeof(GameOverScreenV2));
    }

    private bool IsDBHGameOverScreenInView()
    {
        // Either DBH game-over variant counts.
        return PSScreenManager.IsTopBaseScreenOfType(typeof(DbhGameOverScreen)) || PSScreenManager.IsTopBaseScreenOfType(typeof(DbhGameOverScreenV2));
    }

    private bool IsGameboardFtueScreenV2InView()
    {
       // Unlike the other checks, this one looks at the top tweened screen rather than the top
       // base screen.
       return PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardFtueScreenV2));
    }

    #region BUTTON_CLICKED

    public void CoinsCounterButtonClicked()
    {
        // Taps are ignored while the store or the multiple-login popup is on top.
        if (!IsStoreScreenInView() && !IsMultipleLoginPopupInView())
        {
            SoundController.instance.PlayTapSound();
#pragma warning disable IDE0018, CS0219
            // Suppresses unused-variable warnings for the tracking locals below.
            string track_screen = "";
            WellaLor.BaseScreen topScreen = PSScreenManager.GetTopMostTweenedScreen();
            if (topScreen is HomeScreenV2)
            {
                track_screen = "game";
            }
            // Game screen
            else if (topScreen is BaseGameboardScreen)
            {
                track_screen = "gameboard";
                string gameId = "";
                string opponentRefId = "";
                if (StateMachine.StateMachineManager.Instance != null && StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame != null)
                {
                    gameId = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame.GetGameIdForTracking();
                    opponentRefId = StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame.GetOpponentRefIdForTracking();
                }

                // A game-over screen on top replaces "gameboard" with "game_over", and with
                // "game_over_solo" for a solo-bot game.
                if (PSScreenManager.IsTopBaseScreenOfType(typeof(GameOverScreen)))
                {
                    track_screen = "game_over";
                    // This line reads StateMachineManager.Instance without the null check made
                    // above.
                    if (StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame != null && StateMachine.StateMachineManager.Instance.CurrentlyPlayedGame.GetGameType == MultiPlayerGame.GameType.SOLO_BOT)
                    {
                        track_screen = "game_over_solo";
                    }
                }

                // These two events are sent only from the gameboard branch; the footer event below
                // is sent for every screen.
                Track.TrackCounter("game", gameId, "store", "", "", "", opponentRefId, "", "");
                Track.TrackCounter("dialog", gameId, "", track_screen, "store", "", opponentRefId, "", "");
            }
            else if (topScreen is FriendScreen || topScreen is FriendsScreenV2)
            {
                track_screen = "friends";
            }
            else if (topScreen is QuestCenterScreenV2)
            {
                track_screen = "quests_hud";
            }
            else if(topScreen is GameModesScreen)
            {
                track_screen = "game_modes";
                Track.TrackCounter("dialog", "", GameModesScreen.availableGameModes, "game_modes", "store", "", "", "", "");
            }
            else if (topScreen is LeaderboardScreenV2 || topScreen is LeaderboardScreenV3)
            {
                track_screen = "leaderboard";
            }

            Track.TrackCounter("main", "footer", track_screen, "store", "", "", "", "", "");
            // Opens the store with whichever label was chosen; screens not matched above leave it
            // empty.
            UIController.instance.ShowStoreScreen(false, track_screen);
        }
    }

    #endregion BUTTON_CLICKED

    #region REFRESH_ECONOMY

    private void RefreshCoinsWithAnimation(bool withAnimation, int finalValue)
    {
        // Inactive or paused counters drop the refresh instead of queuing it, so the next refresh
        // must supply the value again.
        if (!gameObject.activeInHierarchy || !gameObject.activeSelf || isRefreshEconomyPaused)
        {
            return;
        }

        // -1 is the sentinel from RaiseOnRefreshEconomy's default.
        if (finalValue == -1)
        {
            finalValue = Economy.Instance.TotalCoins;
        }

        if (withAnimation)
        {
            // The interrupted coroutine never reached ShowCoins, so the new count starts from the
            // last completed value rather than the number on screen.
            if (_coinCounterAnim != null)
            {
                StopCoroutine(_coinCounterAnim);
            }

            _coinCounterAnim = StartCoroutine(PlayCoinsCounterAnim(_currCoinsValue, finalValue));
        }
        else
        {
            // Sets only the text; _currCoinsValue keeps its old value, so a later animated refresh
            // counts from that older number.
            coinsCounterText.text = finalValue.ToString();
        }
    }

    #region REFRESH_COINS_ANIM

    /// <summary>
    /// Interpolates over 0.5 seconds of frame time; going from 100 to 200, at timer 0.25 progress
    /// is 0.5 and the text shows 150, with the cast dropping any fraction.
    /// </summary>
    System.Collections.IEnumerator PlayCoinsCounterAnim(int current, int finalValue)
    {
        float duration = 0.5f;
        for (float timer = 0; timer < duration; timer += Time.deltaTime)
        {
            float progress = timer / duration;
            coinsCounterText.text = ((int)Mathf.Lerp(current, finalValue, progress)).ToString();
            yield return null;
        }
        // The loop stops before progress reaches 1, so the exact final value is set here and
        // stored for the next animation.
        ShowCoins(finalValue);
        _coinCounterAnim = null;
    }

    #endregion REFRESH_COINS_ANIM

    #endregion REFRESH_ECONOMY

    #region COINS_BURST_ANIM

    private void CoinsBurstAnimation(int noOfCoins, Vector2 startPos, CoinsCounter currentCounter, System.Action onComplete = null, bool refreshEconomy = true, float duration = 1f, bool delay = true, float varitionXY = 150f)
    {
        Func<bool> GameObjectActive = () => gameObject.activeInHierarchy && gameObject.activeSelf;
        // An inactive object cannot run coroutines, so the burst is skipped and neither onComplete
        // nor the refresh happens.
        if (!GameObjectActive()) return;

        // Null means the burst is meant for every counter; otherwise only the named counter plays
        // it.
        if (currentCounter == null || currentCounter == this)
        {
            StartCoroutine(CoinBurstAnimationCoroutine(noOfCoins, startPos, onComplete, refreshEconomy, duration, delay, varitionXY));
        }
    }

    #region COINS_BURST_ANIM_COROUTINE
    System.Collections.IEnumerator CoinBurstAnimationCoroutine(int noOfCoins, Vector2 startPos, System.Action onComplete = null, bool refreshEconomy = true, float duration = 1f, bool delayInCoinBurst = true, float variationXY = 150f)
    {
        if (noOfCoins > MAX_COINS_FOR_ANIM)
        {
            noOfCoins = MAX_COINS_FOR_ANIM;
        }

        if (delayInCoinBurst)
        {
            // With the delay on, the coins start one second after the request.
            yield return new WaitForSeconds(1);
        }
            
        // Runs the burst as its own coroutine on this component, so this coroutine ends right
        // after starting it.
        StartCoroutine(AnimationManager.instance.PlayBurstAnimationEnumerator(
            coinPrefab,
            startPos,
            CoinPosision,
            () =>
            {
                // Order matters: the caller's callback runs first, then the pause is lifted, then
                // the refresh is raised.
                onComplete?.Invoke();
                if (isRefreshEconomyPaused)
                {
                    // Unpausing before raising the refresh keeps this counter from ignoring the
                    // refresh that follows.
                    SetRefreshEconomyUpdatesPauseStatus(false);
                }
                if (refreshEconomy)
                {
                    RaiseOnRefreshEconomy(true);
                }
            },
            ScreenManager.GetAnimationCanvasTransform(),
            noOfCoins,
            duration,
            true,
            variationXY
        ));
    }
    #endregion COINS_BURST_ANIM_COROUTINE

    /// <summary>
    /// While true, economy refreshes leave the text alone; the burst completion callback sets it
    /// back to false.
    /// </summary>
    public void SetRefreshEconomyUpdatesPauseStatus(bool pauseStatus)
    {
        isRefreshEconomyPaused = pauseStatus;
    }

    #endregion COINS_BURST_ANIM

    #region COINS_HIGHLIGHT_ANIM

    /// <summary>
    /// Only the Dot type is handled; calls with any other type change nothing.
    /// </summary>
    public void SetJewelNotifState(JewelNotifType notifType, bool showJewelNotif)
    {
        JewelNotif notifScript = jewelNotif.GetComponent<JewelNotif>();
        if (notifType == JewelNotifType.Dot)
        {
            if (showJewelNotif)
            {
                // On the store, multiple-login and mini-store screens the dot is forced hidden
                // even when asked to show.
                if (IsStoreScreenInView() || IsMultipleLoginPopupInView() || IsMiniStorePopupInView())
                {
                    if (notifScript != null)
                    {
                        notifScript.Hide();
                    }
                    else
                    {
                        // The SetActive fallback is used only on these forced-hide paths.
                        jewelNotif.SetActive(false);
                    }
                    return;
                }
                else if (LastScreenShownTimes.Instance != null)
                {
                    // Also forced hidden when the store screen's last-shown time fails the 24-hour
                    // check.
                    if (!PSUtil.PassesBasicSyncChecks(LastScreenShownTimes.Instance.GetLastScreenShownTimestamp<StoreScreenV2>(), Constants.twentyFourHoursInSeconds))
                    {
                        if (notifScript != null)
                        {
                            notifScript.Hide();
                        }
                        else
                        {
                            jewelNotif.SetActive(false);
                        }
                        return;
                    }
                }
            }

            // Show or hide based on value of showJewelNotif
            if (notifScript != null)
            {
                if (showJewelNotif)
                {
                    notifScript.Show(JewelNotifType.Dot);
                }
                else
                {
                    notifScript.Hide();
                }
            }
        }
    }


    public void HighlightObject()
    {
        gameObject.SetActive(false);

        // The added Canvas, with override sorting and order 1, lets the counter sort on its own
        // layer instead of its parent canvas's order.
        Canvas canvas = gameObject.AddComponent<Canvas>();
        gameObject.SetActive(true);

        if (canvas != null)
        {
            canvas.overrideSorting = true;
            canvas.sortingOrder = 1;
        }
    }

    public void RemoveHighlight()
    {
        // No Canvas means the counter is not highlighted, so there is nothing to undo.
        Canvas canvas = gameObject.GetComponent<Canvas>();
        if (canvas == null)
        {
            return;
        }
        gameObject.SetActive(false);

        // Destroy takes effect at the end of the frame, so the Canvas is still attached when the
        // object is re-enabled.
        Destroy(canvas);
        gameObject.SetActive(true);
    }

    public bool CanShowJewelNotif()
    {
        // Delegates entirely to the ads manager's check for the store screen.
        return GamesAdsManager.instance.CanWatchW2EAdOnStoreScreen();
    }

    private void SetHighlightOnCoinsCounter(bool highlight)
    {
        if (highlight)
        {
            HighlightObject();
        }
        else
        {
            RemoveHighlight();
        }
    }

    #endregion COINS_HIGHLIGHT_ANIM

    private void OnDestroy()
    {
        // Mirrors Awake exactly, so a destroyed counter is not called by the static events.
        onRefreshEconomy -= RefreshCoinsWithAnimation;
        OnDoCoinBurstAnimation -= CoinsBurstAnimation;
        IAPManager.OnShowStoreScreenJewelNotifV2 -= SetJewelNotifState;
        OnHighlightCoinsCounter -= SetHighlightOnCoinsCounter;
        OnInitCoinsCounter -= Init;
    }
}
