/*
 * Unity component exposing DOTween helpers for UI entrance animations: a local move with a
 * completion callback, a fade-in combined with a scale change, and a fade-in combined with a short
 * slide. The Sequence methods set the starting pose immediately, run fade and movement in parallel
 * from time zero, and return the sequence so callers can chain, add callbacks or kill it.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class AnimationManager : PSAnimationManager
{
    /// <summary>
    /// Set in Awake, so it stays null until an instance awakes, and the most recently awakened
    /// instance replaces any earlier one.
    /// </summary>
    public static AnimationManager instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The callback is attached to OnKill, so it runs when the tween is killed, whether on
    /// finishing or when killed early.
    /// </summary>
    public void AnimateLocalPosition(GameObject obj,Vector3 targetPos,float time=0.5f,Action callBack=null)
    {
        Tween animationTween = obj.transform.DOLocalMove(targetPos, time).OnKill(() =>
        {
            callBack?.Invoke();
        });
    }
    
    public Sequence AnimateFadeInWithScaleIn<T>(T toAnimate, float initialScale = 1.3f, float finalScale = 1f,
    float fadeTime = 0.5f, float scaleTime = 0.5f, Ease scaleEase = Ease.OutBack, Ease fadeEase = Ease.Linear) where T : Graphic
    {
        // The fade only targets alpha 1; the caller must lower alpha first, or only the scale
        // change is visible.
        toAnimate.transform.localScale = Vector3.one * initialScale;

        Sequence animationSequence = DOTween.Sequence();
        animationSequence.Insert(0, toAnimate.DOFade(1f, fadeTime).SetEase(fadeEase));
        animationSequence.Insert(0, toAnimate.transform.DOScale(finalScale, scaleTime).SetEase(scaleEase));

        return animationSequence;
    }

    public Sequence AnimateFadeInWithScaleIn(CanvasGroup toAnimate, float initialScale = 1.3f, float finalScale = 1f,
    float fadeTime = 0.5f, float scaleTime = 0.5f, Ease scaleEase = Ease.OutBack, Ease fadeEase = Ease.Linear)
    {
        toAnimate.transform.localScale = Vector3.one * initialScale;

        Sequence animationSequence = DOTween.Sequence();
        animationSequence.Insert(0, toAnimate.DOFade(1f, fadeTime).SetEase(fadeEase));
        animationSequence.Insert(0, toAnimate.transform.DOScale(finalScale, scaleTime).SetEase(scaleEase));

        return animationSequence;
    }
    
    /// <summary>
    /// The world position is captured first; localPosition is then set to (0, lowYOffset, 0)
    /// relative to the parent, and DOMove carries the graphic back to the captured position.
    /// </summary>
    public Sequence AnimateFadeInWithSlightMoveUp<T>(T toAnimate, float lowYOffset = -30f, float duration = 0.3f) where T : Graphic
    {
        Sequence sequence = DOTween.Sequence();
        Vector3 originalPos = toAnimate.transform.position;
        toAnimate.transform.localPosition = new Vector3(0, lowYOffset, 0);

        sequence.Insert(0f, toAnimate.transform.DOMove(originalPos, duration));
        sequence.Insert(0f, toAnimate.DOFade(1f, duration));

        return sequence;
    }

    public Sequence AnimateFadeInWithSlightMoveUp(CanvasGroup toAnimate, float lowYOffset = -30f, float duration = 0.3f)
    {
        Sequence sequence = DOTween.Sequence();
        Vector3 originalPos = toAnimate.transform.position;
        // Unlike the Graphic overload, this offsets from the current local position, so with the
        // default -30 it starts 30 units below where it was.
        toAnimate.transform.localPosition += new Vector3(0, lowYOffset, 0);

        sequence.Insert(0f, toAnimate.transform.DOMove(originalPos, duration));
        sequence.Insert(0f, toAnimate.DOFade(1f, duration));

        return sequence;
    }
}
