/*
 * Shows a tiered praise popup whose tier index comes from an int first parameter or, failing that,
 * from the current game, with 0 used when neither supplies one. SetupPopup applies that tier's
 * word, text gradient, shadow color and particle colors. PostShow runs one timed tween sequence
 * covering the sound, text fades and scales, particles, shadow punch and shine sweep, and the
 * sequence's kill calls CheckHide. PostShow also sends a tracking counter comparing the player's
 * latest score with the top possible move. Closing fades the content and background, and the
 * action-complete event is raised just before hiding.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WellaLor;
using DG.Tweening;
using StateMachine;

public class GameboardGratificationPopup : PopupScreen
{
    /// <summary>
    /// The tier index picks both an entry here and an entry in colorShemes, so the two arrays are
    /// read at the same position.
    /// </summary>
    private readonly string[] GRATIFICATION_TEXTS = {
        "GOOD!",
        "GREAT!",
        "FANTASTIC!",
        "SPECTACULAR!"
    };

    /// <summary>
    /// The shadow text starts at three times its size and shrinks to 1 during the scale-in.
    /// </summary>
    private readonly Vector3 BG_TEXT_INITIAL_SCALE = new Vector3(3f, 3f, 1f);
    /// <summary>
    /// The negative punch briefly shrinks the shadow by 0.1 on X and Y and then springs it back.
    /// </summary>
    private readonly Vector3 BG_TEXT_PUNCH_SCALE = new Vector3(-0.1f, -0.1f, 1f);
    private readonly Vector3 MAIN_TEXT_INITIAL_SCALE = new Vector3(2f, 2f, 1f);

    /// <summary>
    /// Times below are absolute positions in seconds within the PostShow sequence.
    /// </summary>
    private const float ANIM_START_DELAY = 0.3f;
    private const float BG_TEXT_SCALE_IN_DURATION = 0.2f;
    private const float BG_TEXT_SCALE_PUNCH_TIME = 0.62f;
    private const float BG_TEXT_SCALE_PUNCH_DURATION = 0.3f;
    private const float SHINE_MOVE_START_TIME = 0.7f;
    private const float SHINE_MOVE_DURATION = 0.8f;

    [Serializable]
    public struct GratificationColorScheme
    {
        [SerializeField] private VertexGradient textColorGradient;
        public VertexGradient TextColorGradient => textColorGradient;

        [SerializeField] private Color textShadowColor;
        public Color TextShadowColor => textShadowColor;

        [SerializeField] private Color particleColor1;
        public Color ParticleColor1 => particleColor1;

        [SerializeField] private Color particleColor2;
        public Color ParticleColor2 => particleColor2;
    }

    [Space]
    [Header("GAMEOBJECT REFERENCES")]

    [SerializeField] private TextMeshProUGUI bgText;
    [SerializeField] private TextMeshProUGUI bgShadowText;
    [SerializeField] private TextMeshProUGUI mainText;
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private GameObject shine;
    [SerializeField] private Image background;
    [SerializeField] private ParticleSystem particles;
    [SerializeField] private GratificationColorScheme[] colorShemes;

    /// <summary>
    /// -1 marks "no tier chosen"; Initialize turns it into a real index before SetupPopup reads it.
    /// </summary>
    private int gratificationIndex = -1;

    public override BaseScreen Initialize(params object[] parameters)
    {
        // An int first parameter overrides the game's own index; a parameter of any other type
        // falls through to the game lookup.
        if (parameters.Length > 0 && parameters[0] is int)
        {
            gratificationIndex = (int)parameters[0];
        }
        else if (StateMachineManager.Instance != null && StateMachineManager.Instance.CurrentlyPlayedGame != null)
        {
            gratificationIndex = StateMachineManager.Instance.CurrentlyPlayedGame.GetGratificationPopupIndex();
        }

        // Only the -1 marker is replaced here; any other value is used as given by SetupPopup and
        // SendTracking.
        if (gratificationIndex == -1)
        {
            PSGameUtil.LoggerError(nameof(GameboardGratificationPopup), "Initialize", "Gratification popup: invalid index provided, using default index.");
            gratificationIndex = 0;
        }

        // Content is filled in during Initialize, ahead of PostShow, which animates these same
        // elements.
        SetupPopup();

        return base.Initialize(parameters);
    }

    public override void IntroAnimation()
    {
        // The zero-duration fade snaps the background to transparent, and when that tween is
        // killed the callback fades it up to 75% over 0.25 s.
        background.DOFade(0, 0).OnKill(() => background.DOFade(0.75f, 0.25f));
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // The caller's outro callback runs only once the 0.25 s background fade is killed.
        background.DOFade(0f, 0.25f).OnKill(() =>
        {
            outroCallback?.Invoke();
        });

        // The content fades out in 0.2 s, so it disappears slightly before the background fade
        // ends.
        canvasGroup.DOFade(0f, BG_TEXT_SCALE_IN_DURATION);
    }

    public override void DoBeforeHide()
    {
        // send game action complete event so the board can continue doing any standard events after the popup has closed
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnActionComplete);

        base.DoBeforeHide();
    }

    private void SetupPopup()
    {
        // All three text layers show the same word; the tier's gradient goes only on bgText and
        // its flat shadow color only on bgShadowText.
        string bgTextString = GRATIFICATION_TEXTS[gratificationIndex];
        bgText.text = bgTextString;
        bgText.colorGradient = colorShemes[gratificationIndex].TextColorGradient;

        bgShadowText.text = bgTextString;
        bgShadowText.color = colorShemes[gratificationIndex].TextShadowColor;

        mainText.text = bgTextString;

        // MainModule is a struct handle, but writes through it go straight to the particle system.
        ParticleSystem.MainModule particlesMainMod = particles.main;
        // A two-color MinMaxGradient gives each particle a random start color between the tier's
        // two colors.
        particlesMainMod.startColor = new ParticleSystem.MinMaxGradient(colorShemes[gratificationIndex].ParticleColor1, colorShemes[gratificationIndex].ParticleColor2);
    }
    public override void PostShow()
    {
        // All text starts invisible and the main and shadow texts start oversized, so the sequence
        // can fade and scale them in from this state.
        bgText.alpha = 0;
        bgShadowText.alpha = 0;
        mainText.alpha = 0;

        mainText.transform.localScale = MAIN_TEXT_INITIAL_SCALE;
        bgShadowText.transform.localScale = BG_TEXT_INITIAL_SCALE;

        Sequence textAnimSeq = DOTween.Sequence();

        // Inserts use absolute times, so the tweens placed at 0.3 s begin exactly when this
        // leading delay ends.
        textAnimSeq.PrependInterval(ANIM_START_DELAY);

        // bg shadow scale in
        textAnimSeq.Insert(ANIM_START_DELAY, bgShadowText.transform.DOScale(Vector3.one, BG_TEXT_SCALE_IN_DURATION).SetEase(Ease.InSine));
        textAnimSeq.Insert(ANIM_START_DELAY, bgText.DOFade(1f, 0.1f));
        textAnimSeq.Insert(ANIM_START_DELAY, bgShadowText.DOFade(1f, 0.1f));

        // The streak sound plays at time 0, 0.3 s before anything becomes visible.
        textAnimSeq.InsertCallback(0, () => SoundController.instance.PlayGratificationStreak(gratificationIndex));

        // particles and main text scale in
        textAnimSeq.InsertCallback(0.5f, () => particles.gameObject.SetActive(true));
        // Main text enters at 0.5 s, fading in over 0.2 s while scaling from 2 to 1 with an
        // overshoot.
        textAnimSeq.Insert(0.5f, mainText.DOFade(1f, BG_TEXT_SCALE_IN_DURATION));
        textAnimSeq.Insert(0.5f, mainText.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack));

        // bg shadow punch scale and shine move
        textAnimSeq.Insert(BG_TEXT_SCALE_PUNCH_TIME, bgShadowText.transform.DOPunchScale(BG_TEXT_PUNCH_SCALE, BG_TEXT_SCALE_PUNCH_DURATION, 10, 1));

        // The shine object stays inactive until 0.7 s, just after the shadow punch starts at 0.62
        // s.
        textAnimSeq.InsertCallback(SHINE_MOVE_START_TIME, () => shine.SetActive(true));

        // The target local X is the text width plus the shine width; for example 400 + 100 = 500.
        float totalWidth = bgShadowText.GetComponent<RectTransform>().rect.width + shine.GetComponent<RectTransform>().rect.width;
        // The sweep takes 0.8 s, from 0.7 s to 1.5 s, which is the last tween in the sequence.
        textAnimSeq.Insert(SHINE_MOVE_START_TIME, shine.transform.DOLocalMoveX(totalWidth, SHINE_MOVE_DURATION).SetEase(Ease.InOutQuad));

        // When the sequence is killed after its last tween at about 1.5 s, CheckHide runs, so the
        // popup can close without a tap.
        textAnimSeq.OnKill(() => CheckHide());

        // Tracking is sent as the animation starts, not when it ends.
        SendTracking();
    }
    public void PopupTapped()
    {
        // Taps do nothing while the FTUE screen is the top tweened screen.
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardFtueScreenV2))) { return; }
        // A tap is handled exactly like the back button.
        HardwareBackButtonPressed();
    }

    private void SendTracking()
    {
        if (StateMachineManager.Instance == null || StateMachineManager.Instance.CurrentlyPlayedGame == null)
        {
            return;
        }

        MultiPlayerGame game = StateMachineManager.Instance.CurrentlyPlayedGame;

        // The score of the first possible move counts as 100% in the percentage below.
        int scoreToBeat = game.PossibleMovesForSelf[0].CalculatedScore;

        // The row of the player's last move selects which stored score to read.
        int latestRow = game.CurrentPlayer.LastPlayedMove.LastRowPlayed;

        // playerScores holds strings, so the entry for that row is parsed to an int.
        int score = int.Parse(game.CurrentPlayer.playerScores[latestRow]);

        // Float casts avoid integer division; for example 30 against 40 gives 75 rather than 0.
        float percentage = ((float)score / (float)scoreToBeat) * 100f;

        // The counter carries the game id, the player's round number, the tier word and the
        // percentage.
        Track.TrackCounter("gratification",
            game.GetGameIdForTracking(),
            game.GetLastPlayedSet(MultiPlayerGame.PlayerType.PLAYER).PlayerRoundNo.ToString(),
            GRATIFICATION_TEXTS[gratificationIndex],
            percentage.ToString());
    }
}
