/*
 * Shows the splash screen and, once it is up, runs an endless loading animation in which the
 * circle images fade in one after another. A static instance points at the most recently woken
 * SplashScreen, and the looping sequence is killed on destroy.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using WELREREN;
using WellaLor;

public class SplashScreen : TweenedScreen
{
    private readonly Color CIRCLE_ALPHA_ZERO = new Color(255, 255, 255, 0);
    private const float CIRCLE_FADE_DELAY = .3f;
    private readonly string[] QUICK_TIP_TEXTS = {
        "Players with a picture get faster responses from others!",
        "Play Daily Showdown to sharpen your skills!",
        "Earn coins by playing Match of the Day!",
        "Play Word Rush to win BIG rewards!",
        "Score well by making words using “ES”,“ING” or “ED”",
        "Keep high scoring letters during partial swaps",
        "Use SWAP on the letters you want to change",
        "Learn new words with Word of the Day!",
        "Fill all the squares on the board to get a BINGO!",
    };
    private const string QUICK_TIP_FIRST_LAUNCH = "Word Bingo’s more FUN to play with Friends!";

    public static SplashScreen instance = null;

    private int _splashScreenExperimentVariant;

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENImage[] _animCircles;

    DG.Tweening.Sequence _sequence = null;

    public void Awake()
    {
        instance = this;
    }

    public override void PostShow()
    {
        base.PostShow();
        SetLoadingTextAnimationSection();
        Track.TrackCounter("home", "splash_screen", "view");
    }

    private void SetLoadingTextAnimationSection()
    {
        _sequence = DOTween.Sequence();
        // Each cycle is this pause plus one fade per circle. With 3 circles, one cycle lasts 0.3 +
        // 3 × 0.3 = 1.2s.
        _sequence.PrependInterval(CIRCLE_FADE_DELAY);
        _sequence.OnStart(() =>
        {
            for (int i = 0; i < _animCircles.Length; i++)
            {
                _animCircles[i].color = CIRCLE_ALPHA_ZERO;
            }
        });

        for (int i = 0; i < _animCircles.Length; i++)
        {
            // Appended tweens play one after another, each taking a circle to 0.8 alpha over 0.3s.
            _sequence.Append(_animCircles[i].DOFade(0.8f, CIRCLE_FADE_DELAY));
        }

        // A loop count of -1 repeats forever, which is why OnDestroy must kill the sequence.
        _sequence.SetLoops(-1, LoopType.Restart);
    }

    public override void HardwareBackButtonPressed()
    {
        // Donot pop screen of Splashscreen in Android
    }

    private void OnDestroy() {
        _sequence?.Kill();
    }
}
