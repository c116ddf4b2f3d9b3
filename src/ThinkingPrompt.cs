/*
 * Shows the opponent-thinking prompt. ToggleThinkingUI shows or hides it. When text is given and
 * the dots have not played, it hides the dots, sets the text and pops the prompt in from zero
 * scale. PlayThinkingAnimation shows the dots one by one and then runs a wave through them twice.
 * _thinkingAnimationPlayed blocks the text pop-in after the dots have played, until the prompt is
 * hidden again.
 */
using DG.Tweening;
using WELREREN;
using UnityEngine;

public class ThinkingPrompt : MonoBehaviour
{
    private static readonly Vector3 THINKING_UI_SCALE = new Vector3(1.09375f, 1.09375f, 1f);

    private const float DOT_MOVE_DURATION = .3f;
    private const float DOT_MOVE_DELAY = .1f;
    private const float DOT_ANCHORED_POSITION_Y = -22.5f;
    private const float DOT_APPEAR_DELAY = .1f;
    private const float DOT_WAVE_SEQUENCE_DELAY = .2f;

    [SerializeField] private GameObject thinkingDotsParent;
    [SerializeField] private RectTransform[] thinkingDots;
    [SerializeField] private WELRERENText thinkingText;

    [Space]
    [Header("ANIMATIONS POSITIONS")]
    [SerializeField] private Vector2[] _dotsPosition;

    private bool _thinkingAnimationPlayed;

    public void PlayThinkingAnimation()
    {
        _thinkingAnimationPlayed = true;
        thinkingDotsParent.SetActive(true);

        Sequence sequence, sequenceDots;

        for (int i = 0; i < thinkingDots.Length; i++)
        {
            thinkingDots[i].gameObject.SetActive(false);
        }

        sequence = DOTween.Sequence();

        // Each dot appears 0.1 s after the previous one, so three dots appear at 0, 0.1 and 0.2 s.
        for (int i = 0; i < thinkingDots.Length; i++)
        {
            // Each callback gets its own copy of the dot. A C# for-loop variable captured in a
            // lambda is shared by every iteration.
            RectTransform dot = thinkingDots[i];
            sequence.InsertCallback(i * DOT_APPEAR_DELAY, () =>
            {
                dot.gameObject.SetActive(true);
            });
        }

        sequenceDots = DOTween.Sequence();
        sequenceDots.OnStart(() =>
        {
            for (int i = 0; i < thinkingDots.Length; i++)
            {
                // Resets every dot to its rest position before the wave starts, so _dotsPosition
                // needs an entry for each dot.
                thinkingDots[i].anchoredPosition = _dotsPosition[i];
            }
        });

        for (int i = 0; i < thinkingDots.Length; i++)
        {
            // Dot i starts moving at 0.1 × i s, drops to -22.5 over 0.3 s and rises back to its
            // own rest y over 0.3 s. With three dots one pass lasts 0.8 s.
            sequenceDots.Insert(DOT_MOVE_DELAY * i, thinkingDots[i].DOAnchorPosY(DOT_ANCHORED_POSITION_Y, DOT_MOVE_DURATION));
            sequenceDots.Insert(DOT_MOVE_DELAY * i + DOT_MOVE_DURATION, thinkingDots[i].DOAnchorPosY(_dotsPosition[i].y, DOT_MOVE_DURATION));
        }
        sequenceDots.SetLoops(2, LoopType.Restart);

        // The wave waits 0.2 s after the appear callbacks before it starts.
        sequence.AppendInterval(DOT_WAVE_SEQUENCE_DELAY);
        sequence.Append(sequenceDots);
    }

    public void ToggleThinkingUI(bool showUI = false, string uiText = "")
    {
        gameObject.SetActive(showUI);

        // Empty text skips the pop-in, and so does a run in which the dots have already played.
        if (!uiText.Equals("") && !_thinkingAnimationPlayed)
        {
            thinkingDotsParent.SetActive(false);
            thinkingText.text = uiText;

            transform.localScale = Vector3.zero;
            transform.DOScale(THINKING_UI_SCALE, DOT_MOVE_DURATION);
        }

        // Hiding clears the flag so the next show can pop in with text again.
        if (showUI == false)
        {
            _thinkingAnimationPlayed = false;
        }
    }
}
