/*
 * Draws one round indicator in a multiplayer progress bar. Init sets how it looks for its round:
 * the current round is larger, shows its number and uses the played colour. Finished rounds are
 * small with the number hidden, and SKIP rounds also show the skip icon. NONE rounds use the
 * not-played colour. RoundStartAnimation and RoundOverAnimation use DOTween sequences to move
 * between these looks. Every themedColor change is followed by OnThemedSetup, which applies it.
 */
using DG.Tweening;
using static MultiPlayerGame;
using WELREREN;
using UnityEngine;

public class MpGameProgressBarElementV2 : MonoBehaviour
{
    [SerializeField] private WELRERENText roundNumber;
    [SerializeField] private WELRERENImage roundBg;
    [SerializeField] private WELRERENImage skipIndicator;

    /// <summary>
    /// The current-round scale is about 1.37 times this default scale (0.2679687 / 0.1953125).
    /// </summary>
    private static readonly Vector3 DEFAULT_INDICATOR_SCALE = new Vector3(0.1953125f, 0.1953125f, 0.1953125f);
    private static readonly Vector3 CURRENT_ROUND_INDICATOR_SCALE = new Vector3(0.2679687f, 0.2679687f, 0.2679687f);

    private static readonly WELRERENColorInPalette NOT_PLAYED_BG_COLOR = new WELRERENColorInPalette(WELRERENColorType.Neutrals, WELRERENIndexInPalette._4);
    private static readonly WELRERENColorInPalette PLAYED_BG_COLOR = new WELRERENColorInPalette(WELRERENColorType.Primary, WELRERENIndexInPalette._7);

    public void Init(MoveType turnType, int round, bool isCurrentRound)
    {
        // The number text is set even when it will be hidden, so RoundStartAnimation can later
        // show it without setting it again.
        roundNumber.text = round.ToString();
        if (isCurrentRound)
        {
            roundNumber.gameObject.SetActive(true);
            roundNumber.alpha = 1f;
            skipIndicator.gameObject.SetActive(false);
            transform.localScale = CURRENT_ROUND_INDICATOR_SCALE;
            roundBg.themedColor = PLAYED_BG_COLOR;
            roundBg.OnThemedSetup();
        }
        else
        {
            // A MoveType other than these three leaves the element as it was.
            switch (turnType)
            {
                case MoveType.PLAY:
                    roundNumber.gameObject.SetActive(false);
                    skipIndicator.gameObject.SetActive(false);
                    transform.localScale = DEFAULT_INDICATOR_SCALE;
                    roundBg.themedColor = PLAYED_BG_COLOR;
                    roundBg.OnThemedSetup();
                    break;
                case MoveType.SKIP:
                    roundNumber.gameObject.SetActive(false);
                    skipIndicator.gameObject.SetActive(true);
                    transform.localScale = DEFAULT_INDICATOR_SCALE;
                    roundBg.themedColor = PLAYED_BG_COLOR;
                    roundBg.OnThemedSetup();
                    break;
                case MoveType.NONE:
                    roundNumber.gameObject.SetActive(false);
                    skipIndicator.gameObject.SetActive(false);
                    transform.localScale = DEFAULT_INDICATOR_SCALE;
                    roundBg.themedColor = NOT_PLAYED_BG_COLOR;
                    roundBg.OnThemedSetup();
                    break;
            }
        }
    }
    public void RoundStartAnimation()
    {
        Sequence mySequence = DOTween.Sequence();

        // Enlarges the number by 1.2 so that the last tween can settle it back to scale 1.
        roundNumber.transform.localScale *= 1.2f;
        roundBg.themedColor = PLAYED_BG_COLOR;
        roundNumber.gameObject.SetActive(true);
        // Starts fully transparent so the fade tween can bring it in.
        roundNumber.alpha = 0f;
        roundBg.OnThemedSetup();
        // Timeline: from 0 to 0.13 s the element grows to 1.1 times the current-round scale while
        // the number fades in. From 0.13 to 0.2 s it settles to the current-round scale. From 0.2
        // to 0.25 s the number returns to scale 1.
        mySequence.Insert(0f, transform.DOScale(CURRENT_ROUND_INDICATOR_SCALE * 1.1f, 0.13f));
        mySequence.Insert(0f, roundNumber.DOFade(1f, 0.13f));
        mySequence.Insert(0.13f, transform.DOScale(CURRENT_ROUND_INDICATOR_SCALE, 0.07f));
        mySequence.Insert(0.2f, roundNumber.DOScale(1f, 0.05f));
    }
    public void RoundOverAnimation(MoveType turnType)
    {
        Sequence mySequence = DOTween.Sequence();

        // Shrinks and fades the number over 0.13 s, then sets the final state once the sequence
        // completes.
        mySequence.Insert(0f, transform.DOScale(DEFAULT_INDICATOR_SCALE, 0.13f));
        mySequence.Insert(0f, roundNumber.DOFade(0f, 0.13f));
        mySequence.OnComplete(() =>
        {
            // Only PLAY hides the skip icon; SKIP and NONE both show it.
            if (turnType == MoveType.PLAY)
            {
                roundNumber.gameObject.SetActive(false);
                skipIndicator.gameObject.SetActive(false);
                transform.localScale = DEFAULT_INDICATOR_SCALE;
                roundBg.themedColor = PLAYED_BG_COLOR;
                roundBg.OnThemedSetup();
            }
            else
            {
                roundNumber.gameObject.SetActive(false);
                skipIndicator.gameObject.SetActive(true);
                transform.localScale = DEFAULT_INDICATOR_SCALE;
                roundBg.themedColor = PLAYED_BG_COLOR;
                roundBg.OnThemedSetup();
            }
        });
    }
}
