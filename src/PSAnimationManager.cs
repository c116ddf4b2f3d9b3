/*
 * Drives UI animations in a Unity scene. Burst and curve effects move objects each frame along
 * three-point Bezier paths in coroutines started on this MonoBehaviour, then destroy them. Clip
 * playback adds an Animation component and removes it after the clip length. The popup methods
 * join DOTween move and fade tweens into a Sequence and return it to the caller. A separate
 * coroutine moves an object with linear x and eased y.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PSAnimationManager : MonoBehaviour
{
    #region Burst Animation
    /// <summary>
    /// Falls back to the animation canvas when no root is given. It then waits a fixed time before
    /// the callback, whether or not BurstAnimation spawned anything.
    /// </summary>
    public IEnumerator PlayBurstAnimationEnumerator(GameObject prefabToSpawn, Vector2 startPos, Vector2 endPos, Action callBack, Transform root = null, int count = 10, float durationForAnim = 0.5f, bool spawnPrefab = true, float variationXY = 150)
    {
        if (root == null)
            root = ScreenManager.GetAnimationCanvasTransform();

        // Start the Animation
        BurstAnimation(prefabToSpawn, root, startPos, endPos, count, durationForAnim, variationXY, 0.4f, 0.5f, 0.25f, 1, spawnPrefab);

        // With the default 0.5 seconds this waits 0.75 seconds, while single items may fly for up
        // to durationForAnim + 0.4 seconds.
        yield return new WaitForSeconds(durationForAnim + 0.25f);

        callBack?.Invoke();
    }

    /// <summary>
    /// Method to run a Burst animation.
    /// </summary>
    /// <param name="prefabsToSpawn">The GameObject prefab which has to be spawned for animation.</param>
    /// <param name="root">Transform of panel under which the animation is to take place.</param>
    /// <param name="startPosition">Position of starting point.</param>
    /// <param name="endPosition">Position of ending point.</param>
    /// <param name="count">Number of items in the scene.</param>
    /// <param name="durationOfFly">How long the animation goes on.</param>
    /// <param name="variationXY"> Variation of animation.</param>
    /// <param name="timeVariation">Time variation.</param>
    /// <param name="curvePoint">Factor for the middle point of the curve.</param>
    /// <param name="curveVariation">Variation of the curve factor.</param>
    /// <param name="scalingFactor">Scaling factor; not applied.</param>
    /// <param name="spawnPrefab">Spawn prefab or not.</param>
    public void BurstAnimation(GameObject prefabsToSpawn, Transform root, Vector2 startPosition, Vector2 endPosition, int count = 10, float durationOfFly = 1.0f, float variationXY = 150,
    float timeVariation = 0.4f, float curvePoint = 0.5f, float curveVariation = 0.25f, float scalingFactor = 1, bool spawnPrefab = true)
    {
        if (prefabsToSpawn == null)
        {
            // Nothing is spawned, but a PlayBurstAnimationEnumerator caller still invokes its
            // callback after the wait.
            PSGameUtil.LoggerError(nameof(PSAnimationManager), nameof(BurstAnimation), "GameObject Argument passed to Burst Animation is null, Aborting animation");
            return;
        }

        // Final values for animation
        float finalCurvePoint = curvePoint + UnityEngine.Random.Range(-curveVariation, curveVariation);
        // The control point scales the sum of the endpoints, so it sits on the segment midpoint
        // only at 0.5. For example, start (0,0), end (200,400) and finalCurvePoint 0.6 give
        // (120,240).
        Vector2[] path = new Vector2[3] { startPosition, (startPosition + endPosition) * finalCurvePoint, endPosition };

        Vector2 difference = startPosition - endPosition;
        // Jitter goes on the axis across the main direction of travel. From (0,0) to (100,500),
        // |dy| 500 > |dx| 100, so x is offset by up to ±variationXY.
        bool yVarIsDominant = Mathf.Abs(difference.y) > Mathf.Abs(difference.x);

        // Cycle through all items in Count
        for (int i = 0; i < count; i++)
        {
            // When spawnPrefab is false and count > 1, this stays null and each coroutine only
            // waits without moving anything.
            GameObject itemToInstantiate = null;

            if (spawnPrefab)
            {
                // Each copy starts at startPosition as a world position, parented under root.
                itemToInstantiate = Instantiate(prefabsToSpawn, startPosition, Quaternion.identity, root);

                itemToInstantiate.transform.localScale = new Vector3(1, 1, 1);
                itemToInstantiate.SetActive(true);
                // Shrinks each copy from 1 to 0.528 over 0.25 seconds while it flies.
                itemToInstantiate.transform.DOScale(new Vector3(0.528f, 0.528f, 0.528f), 0.25f);
            }
            else if (count == 1)
            {
                // With one item and no spawning, the passed object itself is moved and then
                // destroyed at the end of its flight.
                itemToInstantiate = prefabsToSpawn;
            }

            // Get the corrected point at center
            Vector2 correctedCenter = path[1];
            if (yVarIsDominant)
                correctedCenter.x += UnityEngine.Random.Range(-variationXY, variationXY);
            else
                correctedCenter.y += UnityEngine.Random.Range(-variationXY, variationXY);

            // Get the time variation
            float correctedDuration = durationOfFly + UnityEngine.Random.Range(-timeVariation, timeVariation);

            // A fresh array per item keeps the shared path unchanged for the next iteration.
            Vector2[] correctedPath = new Vector2[3] { path[0], correctedCenter, path[2] };

            StartCoroutine(DoBurstAnimationEnumerator(itemToInstantiate, correctedPath, correctedDuration));
        }
    }


    public IEnumerator DoBurstAnimationEnumerator(GameObject go, Vector2[] path, float myDuration)
    {
        float elapsedTime = 0f;
        while (elapsedTime < myDuration)
        {
            elapsedTime += Time.deltaTime;
            // elapsedTime grows before it is used, so t can pass 1 on the last frame. For example,
            // duration 0.5, elapsed 0.49 and a frame of 0.02 give t = 1.02.
            Vector2 sol = PSUtil.Bezier(elapsedTime / myDuration, path[0], path[1], path[2]);
            if (go != null)
                go.GetComponent<RectTransform>().position = sol;
            yield return new WaitForEndOfFrame();
        }
        if (go != null)
            Destroy(go);
    }

    #endregion

    #region Curve Animation
    public IEnumerator DoPathAnimationWithRotation(GameObject go, Vector2[] path, float myDuration, int angleValue = 180)
    {
        int negativeValue = -1 * angleValue;
        // Picks the final spin angle once, between -angleValue and angleValue, e.g. -180 to 180 by
        // default.
        float random = PSUtil.GetRandomIntInRange(negativeValue, angleValue);

        float elapsedTime = 0f;
        while (elapsedTime < myDuration)
        {
            elapsedTime += Time.deltaTime;
            Vector2 sol = PSUtil.Bezier(elapsedTime / myDuration, path[0], path[1], path[2]);

            if (go != null)
            {
                go.GetComponent<RectTransform>().position = sol;
            }

            yield return new WaitForEndOfFrame();
        }

        // The spin starts only after the path ends and lasts another myDuration, so the object
        // lives about twice myDuration. It is destroyed when the tween is killed.
        go.transform.DORotate(new Vector3(0, 0, random), myDuration).OnKill(delegate ()
        {
            if (go != null)
            {
                Destroy(go);
            }
        });
    }
    #endregion Curve Animation

    #region Animation Clip
    /// <summary>
    /// Registers the clip under its own name before playing it. The clip must be non-null here.
    /// </summary>
    public Animation PlayAnimationClipOnAnimationComp(Animation aComp,AnimationClip clip)
    {
        if (aComp != null)
        {
            aComp.AddClip(clip, clip.name);
            aComp.Play(clip.name);
            return aComp;
        }
        else
            return null;
    }

    public void PlayAnimationClipOnGoAndDestroy(AnimationClip clip, GameObject go, UnityEngine.Object lifeValidityCheck, Action callBack = null)
    {
        if (go != null && clip != null)
        {
            // Adds a new Animation component on every call.
            Animation animComp = PlayAnimationClipOnAnimationComp(go.AddComponent<Animation>(), clip);
            if (animComp != null)
                StartCoroutine(DoAfterDelay(delegate ()
                {
                    // Unity's null check also treats destroyed objects as null. So if
                    // lifeValidityCheck has been destroyed, the component stays and no callback
                    // runs. The GameObject itself is never destroyed here.
                    if (lifeValidityCheck != null)
                    {
                        Destroy(animComp);
                        callBack?.Invoke();
                    }
                }, clip.length));
        }
    }
    #endregion Animation Clip

    /// <summary>
    /// The delay runs on this manager, so the action is lost if this behaviour's GameObject is
    /// deactivated or destroyed first.
    /// </summary>
    private IEnumerator DoAfterDelay(Action doAction, float duration=0)
    {
        yield return new WaitForSeconds(duration);
        doAction?.Invoke();
    }

    #region Popups
    public Sequence CloseSlideupPopupNew(RectTransform panelTransform, Image popupBackground = null)
    {
        Sequence mySequence = DOTween.Sequence();
        // sizeDelta.y is 0 when the vertical anchors stretch to the parent's size, so the rect
        // height is used instead.
        float moveDownBy = panelTransform.sizeDelta.y;
        if (moveDownBy == 0)
        {
            moveDownBy = panelTransform.rect.height;
        }

        // Moves the panel one height below, with anchored x set to 0, over 0.25 seconds, alongside
        // the optional fades.
        mySequence.Join(AnimateAnchoredMove(panelTransform, new Vector3(0, moveDownBy * -1, 0.0f), 0.25f));
        CanvasGroup panelCG = panelTransform.GetComponent<CanvasGroup>();
        if (panelCG != null)
        {
            mySequence.Join(panelCG.DOFade(0, 0.25f));
        }

        if (popupBackground != null)
        {
            mySequence.Join(popupBackground.DOFade(0f, 0.25f));
        }
        // The Sequence runs under DOTween's autoplay setting; callers can attach callbacks to it.
        return mySequence;
    }

    public Sequence CloseSlideupPopupNew(GameObject panel, Image popupBackground = null)
    {
        RectTransform panelTransform = panel.GetComponent<RectTransform>();
        return CloseSlideupPopupNew(panelTransform, popupBackground);
    }

    public Tween AnimateAnchoredMove(RectTransform rt, Vector3 targetPos, float tweenTime = 0.5f)
    {
        return rt.DOAnchorPos(targetPos, tweenTime);
    }

    public Sequence AnimateSlideupPopupNew(GameObject panel, Image backgroundOverlay = null)
    {
        RectTransform panelRT = panel.transform.GetComponent<RectTransform>();
        return AnimateSlideupPopupNew(panelRT, backgroundOverlay);
    }

    public Sequence AnimateSlideupPopupNew(RectTransform panelRT, Image backgroundOverlay = null)
    {
        Sequence mySequence = DOTween.Sequence();
        float moveDownBy = panelRT.sizeDelta.y;
        if (moveDownBy == 0)
        {
            moveDownBy = panelRT.rect.height;
        }
        // The current anchored position is the target, so the panel must already be in its open
        // place when this is called.
        Vector2 finalPosition = panelRT.anchoredPosition;
        // Snaps the panel one height below at x 0, then tweens it back up.
        panelRT.anchoredPosition = new Vector2(0, moveDownBy * -1);

        mySequence.Join(AnimateAnchoredMove(panelRT, finalPosition, 0.25f).SetDelay(0.01f));
        CanvasGroup panelCG = panelRT.GetComponent<CanvasGroup>();
        if (panelCG != null)
        {
            // Fades from whatever alpha the CanvasGroup currently has; a closed popup left at 0
            // comes back to full.
            mySequence.Join(panelCG.DOFade(1f, 0.25f));
        }

        if (backgroundOverlay != null)
        {
            // The overlay settles at 0.75 alpha rather than fully opaque.
            mySequence.Join(backgroundOverlay.DOFade(0.75f, 0.25f));
        }
        return mySequence;
    }
    #endregion Popups

    public IEnumerator PlayQuadraticCurveAnimation(GameObject objToMove, Vector3 startPos, Vector3 endPos,float timeDuration,
        bool isInverse = false, Action callback = null)
    {
        float timeElapsed = 0;
        Vector3 targetTransformPos = endPos;
        Vector3 startingPos = startPos;
        float lerpDuration = timeDuration;

        while (timeElapsed < lerpDuration)
        {
            float lerpValue = 0;
            if (isInverse)
            {
                // Inverse easing decelerates: at t = 0.5 it gives 0.75, against 0.25 from
                // Quadratic.
                lerpValue = InverseQuadratic((timeElapsed / lerpDuration));
            }
            else
            {
                lerpValue = Quadratic((timeElapsed / lerpDuration));
            }

            float localYPos = Mathf.Lerp(startingPos.y, targetTransformPos.y, lerpValue);

            // x moves linearly while y is eased, which traces the curve.
            float localXPos = Mathf.Lerp(startingPos.x, targetTransformPos.x, (timeElapsed / lerpDuration));


            // Keeps the object's current z during the move.
            objToMove.transform.position = new Vector3(localXPos, localYPos,
                            objToMove.transform.position.z);
            // Time grows after positioning, so in-loop t stays below 1. The final snap below
            // supplies the exact end.
            timeElapsed += Time.deltaTime;

            yield return null;
        }
        if (timeElapsed >= lerpDuration)
        {
            // Sets the full endPos, including its z, before the callback.
            objToMove.transform.position = endPos;
            callback?.Invoke();
        }
    }

    /// <summary>
    /// The argument is normalized progress, 0 to 1, not a duration.
    /// </summary>
    float Quadratic(float lerpDuration)
    {
        return lerpDuration * lerpDuration;
    }
    float InverseQuadratic(float lerpDuration)
    {
        // Mirrors t² to ease out: 1 - (1 - 0.25)² = 0.4375.
        return 1 - Quadratic(1 - lerpDuration);
    }
}
