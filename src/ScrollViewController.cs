/*
 * Drives a horizontal, full-width page carousel. At startup the pages are sorted and laid out side
 * by side. During a drag, the current page and its previous and next neighbours follow the finger,
 * and on release DOTween either slides them one step or springs them back. The three IDs
 * previousPgaeID, currentPageID and nextPageID are the shared state that every step reads and
 * rewrites, with nullConstant meaning no neighbour; the IDs shift only in a slide's completion
 * callback, while lockSwipe blocks new input. Auto scroll repeats AutoSwipeUpdate by name through
 * InvokeRepeating, which lays the pages out again and feeds a maximal forward swipe into the same
 * UpdateScrollPages path.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drag handlers do nothing when there are fewer than two pages. A second touching finger cancels
/// auto scroll instead of moving pages.
/// </summary>
public class ScrollViewController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler
{
    [Header("Scrollview Settings")]
    [Space]
    public bool loopScroll = true;
    /// <summary>
    /// Honoured only while loopScroll is true; InitializeScrollView clears it otherwise.
    /// </summary>
    public bool autoScroll = false;
    /// <summary>
    /// Fraction of the view width a release must exceed to change page; with a width of 1080 and
    /// 0.25, the drag must exceed 270 units.
    /// </summary>
    [Range(0f, 1f)]
    public float swipeThreshold = 0.25f;
    /// <summary>
    /// Seconds before the first auto swipe and between later ones, passed to InvokeRepeating as
    /// both the delay and the repeat rate.
    /// </summary>
    public float autoScrollTime = 10f;

    [Header("======================================================================")]
    [Header("Note : Code driven values, for reference only. do not change manually")]
    [Header("Note : Pointer count should be equal to Page count")]
    [Header("Note : 'Auto Scroll' will not work when 'LoopScroll' is false")]
    [Header("======================================================================")]
    [Space]
    public List<RectTransform> pages = new List<RectTransform>();
    /// <summary>
    /// Indicators are toggled only when their count equals the page count, and indicator i belongs
    /// to page i of the sorted list.
    /// </summary>
    public List<GameObject> pointerInidicators = new List<GameObject>();
    /// <summary>
    /// Set to LEFT or RIGHT when a release passes the threshold, and to CENTER when a spring-back
    /// finishes.
    /// </summary>
    public PageSwipeDirection pageSwiped = PageSwipeDirection.LEFT;

    /// <summary>
    /// lockSwipe is held from the moment a swipe passes the threshold until its slide completes, so
    /// drags and auto swipes in that window do not move pages. lockLeftSwipe blocks moving to the
    /// next page and lockRightSwipe blocks moving to the previous one; without looping they stop
    /// the carousel wrapping past its ends.
    /// </summary>
    [Header("Scroll Status")]
    [Space]
    public bool lockSwipe = false;
    public bool lockLeftSwipe = false;
    public bool lockRightSwipe = false;

    /// <summary>
    /// References to the pages at the three IDs, refreshed whenever the IDs change.
    /// </summary>
    public GameObject previousPageObject;
    public GameObject currentPageObject;
    public GameObject nextPageObject;

    /// <summary>
    /// Indexes into the sorted pages list; nullConstant marks a missing neighbour, as with a single
    /// page or the unused side of a two-page carousel.
    /// </summary>
    [Header("Elements status")]
    [Space]
    public int previousPgaeID = 0;
    public int currentPageID = 0;
    public int nextPageID = 0;

    /// <summary>
    /// Width of this object's rect, read at initialization; pages are sized to it and parked one
    /// width to either side.
    /// </summary>
    private float screenWidth;
    /// <summary>
    /// Sentinel for no page in the three ID fields.
    /// </summary>
    private readonly int nullConstant = -1;
    /// <summary>
    /// anchoredPosition.x of the current page just after OnScrollBeginDrag re-pivots it under the
    /// finger; the distance moved since then decides the swipe.
    /// </summary>
    private float pageOffset;

    /// <summary>
    /// Name used by InvokeRepeating, IsInvoking and CancelInvoke; it must match the AutoSwipeUpdate
    /// method name.
    /// </summary>
    public const string AUTO_SCROLL_METHOD = "AutoSwipeUpdate";

    /// <summary>
    /// Called with the new currentPageID after each completed slide, not after spring-backs.
    /// </summary>
    public System.Action<int> OnScrolledToPage;

    public enum PageSwipeDirection
    {
        LEFT,
        CENTER,
        RIGHT
    }

    void RaiseOnScrolledToPage()
    {
        OnScrolledToPage?.Invoke(currentPageID);
    }

    void OnEnable()
    {
        // Initialization waits until the end of the frame and reruns on every enable, so page
        // order, sizes and positions are rebuilt each time the object becomes active.
        StartCoroutine(InitializeEndOfFrame());
    }

    IEnumerator InitializeEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
        InitializeScrollView();
    }

    void OnDisable()
    {
        // Stops the repeating auto swipe while disabled; the next enable schedules it again
        // through InitializeScrollView.
        UnScheduleAutoplayInvoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hovering restarts the auto-scroll timer, so the next automatic swipe waits a full
        // autoScrollTime.
        RescheduleAutoSwipe();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // With more than one finger down the pages are not moved; only auto scroll is cancelled.
        if (Input.touchCount > 1)
        {
            if (IsInvoking(AUTO_SCROLL_METHOD))
            {
                UnScheduleAutoplayInvoke();
            }
        }
        else
        {
            if (pages.Count > 1)
            {
                // With two pages the single other page is both neighbours, so it goes to one side
                // only, picked by the sign of pageOffset minus the current x. Positive (content
                // moved left) makes it the next page, otherwise the previous. Here pageOffset
                // still holds the value from the earlier drag; OnDrag repeats the choice after
                // OnScrollBeginDrag stores a new one.
                if (pages.Count == 2)
                {
                    if (pageOffset - pages[currentPageID].anchoredPosition.x > 0)
                    {
                        previousPgaeID = nullConstant;
                        if (currentPageID == 0)
                            nextPageID = 1;
                        else
                            nextPageID = 0;
                    }
                    else
                    {
                        nextPageID = nullConstant;
                        if (currentPageID == 0)
                            previousPgaeID = 1;
                        else
                            previousPgaeID = 0;
                    }
                }
                OnScrollBeginDrag(eventData);

                // Auto scroll stays off for the whole drag and is scheduled again in
                // OnScrollDragged.
                if (IsInvoking(AUTO_SCROLL_METHOD))
                {
                    UnScheduleAutoplayInvoke();
                }
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (Input.touchCount > 1)
        {
            if (IsInvoking(AUTO_SCROLL_METHOD))
            {
                UnScheduleAutoplayInvoke();
            }
        }
        else
        {
            if (pages.Count > 1)
            {
                // Re-evaluated on every drag event, so reversing mid-drag moves the other page to
                // the side the finger is heading. Dragging 50 units left gives a positive
                // difference of 50, and the other page becomes next.
                if (pages.Count == 2)
                {
                    if (pageOffset - pages[currentPageID].anchoredPosition.x > 0)
                    {
                        previousPgaeID = nullConstant;
                        if (currentPageID == 0)
                            nextPageID = 1;
                        else
                            nextPageID = 0;
                    }
                    else
                    {
                        nextPageID = nullConstant;
                        if (currentPageID == 0)
                            previousPgaeID = 1;
                        else
                            previousPgaeID = 0;
                    }
                }
                OnScrollDrag(eventData);
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Release is handled whenever there are at least two pages, even if a second finger
        // touched during the drag.
        if (pages.Count > 1)
        {
            OnScrollDragged(eventData);
        }
    }

    private void InitializeScrollView()
    {
        if (IsInvoking(AUTO_SCROLL_METHOD))
        {
            UnScheduleAutoplayInvoke();
        }

        // Auto scroll needs looping, because reaching the last page without looping locks further
        // forward swipes.
        if (autoScroll == true & loopScroll == false)
            autoScroll = false;

        if (pages.Count > 0)
        {
            screenWidth = GetComponent<RectTransform>().rect.width;

            // Pages are reordered by each ScrollElement's elementSortOrder before positioning. From
            // here on, all page IDs index this sorted list.
            pages = pages.OrderBy(x => x.GetComponent<ScrollElement>().elementSortOrder).ToList<RectTransform>();

            // One page has no neighbours. Otherwise the last page is the previous neighbour of
            // page 0, which makes the ring circular.
            if (pages.Count == 1)
            {
                previousPgaeID = nullConstant;
                currentPageID = 0;
                nextPageID = nullConstant;
            }
            else
            {
                previousPgaeID = pages.Count - 1;
                currentPageID = 0;
                nextPageID = currentPageID + 1;
            }
            if (previousPgaeID != nullConstant)
            {
                previousPageObject = pages[previousPgaeID].gameObject;
            }
            currentPageObject = pages[currentPageID].gameObject;
            if (nextPageID != nullConstant)
            {
                nextPageObject = pages[nextPageID].gameObject;
            }

            // Without looping, going back from the first page is blocked from the start.
            lockRightSwipe = lockRightSwipe || !loopScroll;
            lockSwipe = false;

            // Each page is centred on its pivot and sized to the view width. Page 0 sits at x 0
            // and every other page is parked at screenWidth, the off-screen slot to the right. The
            // previous neighbour moves to the left slot only when a drag or auto swipe starts.
            for (int i = 0; i < pages.Count; i++)
            {
                pages[i].pivot = new Vector2(0.5f, 0.5f);
                pages[i].sizeDelta = new Vector2(screenWidth, pages[i].sizeDelta.y);

                if (i == 0)
                {
                    pages[i].anchoredPosition = new Vector2(i, pages[i].anchoredPosition.y);
                    if (pointerInidicators.Count == pages.Count)
                    {
                        pointerInidicators[i].gameObject.SetActive(true);
                    }
                }
                else
                {
                    pages[i].anchoredPosition = new Vector2(screenWidth, pages[i].anchoredPosition.y);
                    if (pointerInidicators.Count == pages.Count)
                    {
                        pointerInidicators[i].gameObject.SetActive(false);
                    }
                }
            }

            ScheduleAutoplayInvoke();
        }
        else
        {
            // With no pages the controller disables itself, which also runs OnDisable.
            GetComponent<ScrollViewController>().enabled = false;
        }
    }

    private void OnScrollBeginDrag(PointerEventData eventData)
    {
        if (!lockSwipe)
        {
            Vector2 touch;
            // The touch is converted into the current page's local space and normalized, and that
            // x becomes the pivot of all three pages. Setting each page's position to the finger x
            // then keeps the touched point under the finger, with the neighbours one Screen.width
            // to either side.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(pages[currentPageID], eventData.position, null, out touch);
            Vector2 normTouch = Rect.PointToNormalized(pages[currentPageID].rect, touch);
            if (previousPgaeID != nullConstant)
            {
                pages[previousPgaeID].pivot = new Vector2(normTouch.x, 0.5f);
                pages[previousPgaeID].transform.position = new Vector2(eventData.position.x - Screen.width, pages[previousPgaeID].position.y);
            }

            pages[currentPageID].pivot = new Vector2(normTouch.x, 0.5f);
            pages[currentPageID].transform.position = new Vector2(eventData.position.x, pages[currentPageID].position.y);

            if (nextPageID != nullConstant)
            {
                pages[nextPageID].pivot = new Vector2(normTouch.x, 0.5f);
                pages[nextPageID].transform.position = new Vector2(eventData.position.x + Screen.width, pages[nextPageID].position.y);
            }

            // Recorded after the re-pivot, so later differences measure finger travel only.
            pageOffset = pages[currentPageID].anchoredPosition.x;

        }
    }

    private void OnScrollDrag(PointerEventData eventData)
    {
        if (!lockSwipe)
        {
            // A neighbour on a locked side stays put, so the finger pulls the current page into an
            // empty gap that springs back on release.
            if (!lockRightSwipe && previousPgaeID != nullConstant)
            {
                pages[previousPgaeID].transform.position = new Vector2(eventData.position.x - Screen.width, pages[previousPgaeID].position.y);
            }

            pages[currentPageID].transform.position = new Vector2(eventData.position.x, pages[currentPageID].position.y);

            if (!lockLeftSwipe && nextPageID != nullConstant)
            {
                pages[nextPageID].transform.position = new Vector2(eventData.position.x + Screen.width, pages[nextPageID].position.y);
            }
        }
    }

    private void OnScrollDragged(PointerEventData eventData)
    {
        // A positive value means the finger moved left. The auto-scroll timer restarts after every
        // release.
        UpdateScrollPages(pageOffset - pages[currentPageID].anchoredPosition.x);
        ScheduleAutoplayInvoke();
    }

    private void UpdateScrollPages(float scrollvalue)
    {

        // This passes for any carousel with two or more pages, unless an animation holds
        // lockSwipe.
        if (!lockSwipe && pages.Count > 1)
        {

            float finalValue = scrollvalue;

            // With screenWidth 1000 and swipeThreshold 0.25 the limit is 250: a release 300 units
            // left slides to the next page, while 200 units springs back.
            if (Mathf.Abs(finalValue) > swipeThreshold * screenWidth)
            {
                lockSwipe = true;

                if (finalValue > 0)
                {
                    // Moving forward always re-opens going back.
                    lockRightSwipe = false;
                    pageSwiped = PageSwipeDirection.LEFT;

                    // Forward is locked, as at the last page without looping, so the pages spring
                    // back and the lock is released at once.
                    if (lockLeftSwipe)
                    {
                        ResetScrollToDefault();
                        lockSwipe = false;
                    }
                    else
                    {
                        // The old previous page is parked in the right slot without animation;
                        // with three pages it becomes the new next page once the IDs shift.
                        if (previousPgaeID != nullConstant)
                        {
                            pages[previousPgaeID].pivot = new Vector2(0.5f, 0.5f);
                            pages[previousPgaeID].anchoredPosition = new Vector2(screenWidth, pages[previousPgaeID].anchoredPosition.y);
                        }

                        if (nextPageID != nullConstant)
                        {
                            pages[nextPageID].DOAnchorPosX(0f, 0.25f, false).SetEase(Ease.InSine);
                            pages[nextPageID].DOPivot(new Vector2(0.5f, 0.5f), 0.25f).SetEase(Ease.InSine);
                        }

                        pages[currentPageID].DOAnchorPosX(-screenWidth, 0.25f, false).OnComplete(() =>
                        {
                            // Old current becomes previous, old next becomes current, and next
                            // advances with wraparound. With 4 pages at current 2: previous 2,
                            // current 3, next 4 wraps to 0, and without looping lockLeftSwipe
                            // turns on.
                            previousPgaeID = currentPageID;
                            currentPageID = nextPageID;
                            nextPageID = currentPageID + 1;

                            if (nextPageID >= pages.Count)
                            {
                                nextPageID = 0;
                                lockLeftSwipe = lockLeftSwipe || !loopScroll;
                            }
                            if (previousPgaeID != nullConstant)
                            {
                                previousPageObject = pages[previousPgaeID].gameObject;
                                if (pointerInidicators.Count == pages.Count)
                                {
                                    pointerInidicators[previousPgaeID].gameObject.SetActive(false);
                                }
                            }
                            if (nextPageID != nullConstant)
                            {
                                nextPageObject = pages[nextPageID].gameObject;
                                if (pointerInidicators.Count == pages.Count)
                                {
                                    pointerInidicators[nextPageID].gameObject.SetActive(false);
                                }
                            }
                            // If the next ID was nullConstant, current becomes -1 and falls back
                            // to page 0.
                            if (currentPageID == -1)
                            {
                                currentPageID = 0;
                            }

                            currentPageObject = pages[currentPageID].gameObject;
                            if (pointerInidicators.Count == pages.Count)
                            {
                                pointerInidicators[currentPageID].gameObject.SetActive(true);
                            }
                            // Input is released and listeners are notified only after all IDs and
                            // indicators are updated.
                            lockSwipe = false;
                            RaiseOnScrolledToPage();
                        }).SetEase(Ease.InSine);
                        pages[currentPageID].DOPivot(new Vector2(0.5f, 0.5f), 0.25f).SetEase(Ease.InSine);
                    }
                }
                else if (finalValue < 0)
                {
                    // Moving back always re-opens going forward.
                    lockLeftSwipe = false;
                    pageSwiped = PageSwipeDirection.RIGHT;

                    if (lockRightSwipe)
                    {
                        ResetScrollToDefault();
                        lockSwipe = false;
                    }
                    else
                    {
                        // Mirror of the forward case: the old next page is parked in the left
                        // slot, the previous page slides in to 0, and the current page slides out
                        // to +screenWidth.
                        if (nextPageID != nullConstant)
                        {
                            pages[nextPageID].pivot = new Vector2(0.5f, 0.5f);
                            pages[nextPageID].anchoredPosition = new Vector2(-screenWidth, pages[nextPageID].anchoredPosition.y);
                        }


                        if (previousPgaeID != nullConstant)
                        {
                            pages[previousPgaeID].DOAnchorPosX(0f, 0.25f, false).SetEase(Ease.InSine);
                            pages[previousPgaeID].DOPivot(new Vector2(0.5f, 0.5f), 0.25f).SetEase(Ease.InSine);
                        }

                        pages[currentPageID].DOAnchorPosX(screenWidth, 0.25f, false).OnComplete(() =>
                        {
                            // With 4 pages at current 1 and previous 0: next 1, current 0,
                            // previous -1 wraps to 3, and without looping lockRightSwipe turns on.
                            nextPageID = currentPageID;
                            currentPageID = previousPgaeID;
                            previousPgaeID = previousPgaeID - 1;

                            if (previousPgaeID < 0)
                            {
                                previousPgaeID = pages.Count - 1;
                                lockRightSwipe = lockRightSwipe || !loopScroll;
                            }
                            if (previousPgaeID != nullConstant)
                            {
                                previousPageObject = pages[previousPgaeID].gameObject;
                                if (pointerInidicators.Count == pages.Count)
                                {
                                    pointerInidicators[previousPgaeID].gameObject.SetActive(false);
                                }
                            }
                            if (nextPageID != nullConstant)
                            {
                                nextPageObject = pages[nextPageID].gameObject;
                                if (pointerInidicators.Count == pages.Count)
                                {
                                    pointerInidicators[nextPageID].gameObject.SetActive(false);
                                }
                            }
                            if (currentPageID == -1)
                            {
                                currentPageID = 0;
                            }

                            currentPageObject = pages[currentPageID].gameObject;
                            if (pointerInidicators.Count == pages.Count)
                            {
                                pointerInidicators[currentPageID].gameObject.SetActive(true);
                            }
                            lockSwipe = false;
                            RaiseOnScrolledToPage();
                        }).SetEase(Ease.InSine);
                        pages[currentPageID].DOPivot(new Vector2(0.5f, 0.5f), 0.25f).SetEase(Ease.InSine);
                    }

                }
            }
            else
            {
                // Below the threshold, the pages spring back to their slots.
                ResetScrollToDefault();
            }
        }
    }

    private void ResetScrollToDefault()
    {
        // Animates previous to -screenWidth, current to 0 and next to +screenWidth over 0.25 s
        // with centred pivots, skipping a neighbour whose side is locked; pageSwiped becomes
        // CENTER once the current page arrives.
        if (!lockRightSwipe && previousPgaeID != nullConstant)
        {
            pages[previousPgaeID].DOAnchorPosX(-screenWidth, 0.25f, false).SetEase(Ease.InSine);
            pages[previousPgaeID].DOPivot(new Vector2(0.5f, 0.5f), 0.25f).SetEase(Ease.InSine);
        }

        pages[currentPageID].DOAnchorPosX(0, 0.25f, false).OnComplete(() =>
        {


            pageSwiped = PageSwipeDirection.CENTER;
        }).SetEase(Ease.InSine);
        pages[currentPageID].DOPivot(new Vector2(0.5f, 0.5f), 0.25f).SetEase(Ease.InSine);

        if (!lockLeftSwipe && nextPageID != nullConstant)
        {
            pages[nextPageID].DOAnchorPosX(screenWidth, 0.25f, false).SetEase(Ease.InSine);
            pages[nextPageID].DOPivot(new Vector2(0.5f, 0.5f), 0.25f).SetEase(Ease.InSine);
        }
    }

    public void RescheduleAutoSwipe()
    {
        // Cancelling first keeps a second InvokeRepeating from stacking; both calls do nothing
        // while autoScroll is false.
        UnScheduleAutoplayInvoke();
        ScheduleAutoplayInvoke();
    }

    private void ScheduleAutoplayInvoke()
    {
        // Does nothing when autoScroll is false, so callers may call it unconditionally.
        if (autoScroll)
        {
            InvokeRepeating(AUTO_SCROLL_METHOD, autoScrollTime, autoScrollTime);
        }
    }

    private void UnScheduleAutoplayInvoke()
    {
        // Cancels only while autoScroll is true, which is why DisableAutoScroll cancels before
        // clearing the flag.
        if (autoScroll)
        {
            CancelInvoke(AUTO_SCROLL_METHOD);
        }
    }

    public void EnableAutoScroll()
    {
        autoScroll = true;
        // The IsInvoking check keeps repeated calls from stacking invocations; the flag is set
        // here even when loopScroll is false.
        if (!IsInvoking(AUTO_SCROLL_METHOD))
            ScheduleAutoplayInvoke();
    }

    public void DisableAutoScroll()
    {
        if (IsInvoking(AUTO_SCROLL_METHOD))
            UnScheduleAutoplayInvoke();
        autoScroll = false;
    }

    public void ScrollToNextPage()
    {
        // Performs one forward step through the same path as auto scroll.
        AutoSwipeUpdate();
    }

    private void AutoSwipeUpdate()
    {
        if (pages.Count > 1)
        {
            // For two pages the other page is forced into the next slot.
            if (pages.Count == 2)
            {
                previousPgaeID = nullConstant;
                if (currentPageID == 0)
                    nextPageID = 1;
                else
                    nextPageID = 0;
            }
            if (previousPgaeID != nullConstant)
            {
                pages[previousPgaeID].pivot = new Vector2(0.5f, 0.5f);
                // The pivot is reset and the pages are set to fixed anchored positions, previous at
                // -screenWidth, current at 0, next at +screenWidth, as if no finger were down.
                pages[previousPgaeID].anchoredPosition = new Vector2(-screenWidth, pages[previousPgaeID].anchoredPosition.y);
            }

            pages[currentPageID].pivot = new Vector2(0.5f, 0.5f);
            pages[currentPageID].anchoredPosition = new Vector2(0, pages[currentPageID].anchoredPosition.y);

            if (nextPageID != nullConstant)
            {
                pages[nextPageID].pivot = new Vector2(0.5f, 0.5f);
                pages[nextPageID].anchoredPosition = new Vector2(screenWidth, pages[nextPageID].anchoredPosition.y);
            }

            // float.MaxValue is positive and passes any threshold, so UpdateScrollPages takes its
            // forward branch. It still springs back if lockLeftSwipe is set, and does nothing
            // while lockSwipe is held.
            UpdateScrollPages(float.MaxValue);
        }
    }
}
