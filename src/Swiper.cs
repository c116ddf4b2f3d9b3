/*
 * Turns a horizontal touch drag of more than 50 pixels into a static swipe event. When auto scroll
 * is on, it also fires a right swipe on a repeating timer. Every swipe, real or automatic,
 * restarts that timer.
 */
using System;
using UnityEngine;

public class Swiper : MonoBehaviour
{
    private Vector2 firstTouch;
    private Vector2 secondTouch;
    [SerializeField]
    private bool autoScroll;
    [SerializeField]
    private float autoScrollTime = 10f;

    /// <summary>
    /// Static, so every subscriber hears swipes from every Swiper instance.
    /// </summary>
    public static Action<SwipeDirection> OnSuccessfullSwipe;
    /// <summary>
    /// Must match the AutoSwipe method name, because Invoke scheduling finds the method by this
    /// string.
    /// </summary>
    const string AUTO_SWIPE_METHOD = "AutoSwipe";


    private void RaiseOnSuccessfullSwipe(SwipeDirection direction) {
        
        RescheduleAutoSwipe();
        
        if (OnSuccessfullSwipe != null)
        {
            OnSuccessfullSwipe(direction);
        }
    }


    public bool AutoScroll
    {
        set
        {
            // Setting the same value does nothing, so redundant assignments never restart the
            // timer.
            if (autoScroll == value) return;
            autoScroll = value;
            if (value)
            {
                ScheduleAutoplayInvoke();
            }
            else
            {
                UnScheduleAutoplayInvoke();
            }
        }
        private get => autoScroll;
    }

    public void RescheduleAutoSwipe()
    {
        UnScheduleAutoplayInvoke();
        ScheduleAutoplayInvoke();
    }

    void UnScheduleAutoplayInvoke()
    {
        CancelInvoke(AUTO_SWIPE_METHOD);
    }

    void ScheduleAutoplayInvoke()
    {
        if (AutoScroll)
        {
            // The first auto swipe comes after autoScrollTime seconds (10 by default) and then
            // repeats at that interval.
            InvokeRepeating(AUTO_SWIPE_METHOD, autoScrollTime, autoScrollTime);
        }
    }

    private void Start()
    {
        ScheduleAutoplayInvoke();
    }

    void AutoSwipe()
    {
        RaiseOnSuccessfullSwipe(SwipeDirection.Right);
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    private void Update()
    {
        // Only the first touch is tracked. A tap with no movement leaves both points equal and
        // raises nothing.
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // Set first contact point
                firstTouch = secondTouch = Input.GetTouch(0).position;
            }
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                // Update second contact point
                secondTouch = Input.GetTouch(0).position;
            }
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // Handle swipe
                secondTouch = Input.GetTouch(0).position;
                // More than 50 on x is required. Start x 300 and end x 220 gives 80 and raises
                // Right, so dragging left reports Right and dragging right reports Left; vertical
                // movement is ignored.
                if ((firstTouch.x - secondTouch.x > 50))
                {
                    RaiseOnSuccessfullSwipe(SwipeDirection.Right);
                }
                else if ((secondTouch.x - firstTouch.x > 50))
                {
                    RaiseOnSuccessfullSwipe(SwipeDirection.Left);
                }
            }
        }
    }
}
