/*
 * Runs a swipeable instructions carousel in which screens, intro texts and bullet dots are
 * parallel arrays that share one index. OnEnable resets the carousel to the first item. Each
 * Swiper event moves the index forward on a right swipe or back on a left one, slides the outgoing
 * screen and text to a side point and the incoming ones to the center, and recolors the two
 * bullets. A swipeInProgress flag rejects further swipes until the incoming text tween finishes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using WELREREN;

public class InstructionsPanel : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private RectTransform[] screens;

    [SerializeField] WELRERENImage[] bulletPoints;
    [SerializeField] RectTransform[] introText;

    [Space]
    [Header("SCROLL REFERENCES")]
    public RectTransform nextPoint;
    public RectTransform prevPoint;
    public RectTransform currentPoint;

    public RectTransform nextTextPoint;
    public RectTransform prevTextPoint;
    public RectTransform currentTextPoint;

    [Space]
    [Header("COLOR REFERENCES")]
    public Color highlitedPoint;
    public Color defaultPoint;

    private int prevIndex = 0;
    private int currIndex = 0;
    /// <summary>
    /// Set when a swipe starts and cleared only by the OnComplete of the incoming text tween, about
    /// 0.35s later (0.1s delay plus 0.25s move).
    /// </summary>
    private bool swipeInProgress;

    private void Awake()
    {
        // Subscribed in Awake rather than OnEnable, so the handler stays attached while the panel
        // is disabled. It is detached only in OnDestroy, which keeps the static event from holding
        // a destroyed panel.
        Swiper.OnSuccessfullSwipe += ShowNextScreen;
        for (int i = 0; i < screens.Length; i++)
        {
            // Each screen object needs both a WELRERENImage and an AssetLoad component, or this throws
            // on startup.
            screens[i].GetComponent<WELRERENImage>().sprite = screens[i].GetComponent<AssetLoad>().GetSprite();
        }
    }

    private void OnEnable()
    {
        InitializeScreen();
    }

    private void InitializeScreen()
    {
        for (int i = 0; i < screens.Length; i++)
        {
            // Only item 0 starts at center with a highlighted bullet. The rest are hidden and
            // parked at the next points, which is where a right swipe expects the incoming item to
            // start.
            if (i == 0)
            {
                //First screen
                screens[i].gameObject.SetActive(true);
                introText[i].gameObject.SetActive(true);

                screens[i].localPosition = currentPoint.localPosition;
                bulletPoints[i].DOColor(highlitedPoint, 0);
                introText[i].localPosition = currentTextPoint.localPosition;
            }
            else
            {
                screens[i].gameObject.SetActive(false);
                introText[i].gameObject.SetActive(false);

                bulletPoints[i].DOColor(defaultPoint, 0);
                screens[i].localPosition = nextPoint.localPosition;
                introText[i].localPosition = nextTextPoint.localPosition;
            }
        }

        prevIndex = 0;
        currIndex = 0;
    }

    private void ShowNextScreen(SwipeDirection direction)
    {
        if (!swipeInProgress)
        {
            // The bound check makes a right swipe on the last item do nothing. Example with 3
            // screens at index 0: currIndex becomes 1, screen 0 slides to prevPoint and is hidden
            // when done, and screen 1 slides from nextPoint to center.
            if (direction == SwipeDirection.Right && currIndex < screens.Length - 1)
            {
                swipeInProgress = true;
                prevIndex = currIndex;
                currIndex++;
                if (currIndex >= screens.Length)
                {
                    currIndex = screens.Length - 1;
                }

                screens[currIndex].gameObject.SetActive(true);
                introText[currIndex].gameObject.SetActive(true);

                // Animate current to left
                screens[prevIndex].DOLocalMove(prevPoint.localPosition, 0.25f).SetEase(Ease.OutSine).OnComplete(() => { screens[prevIndex].gameObject.SetActive(false); });
                // Animate next to center
                screens[currIndex].DOLocalMove(currentPoint.localPosition, 0.25f).SetEase(Ease.InSine);

                // Animate current to left
                introText[prevIndex].DOLocalMove(prevTextPoint.localPosition, 0.25f).SetEase(Ease.OutSine).SetDelay(0.1f).OnComplete(() => { introText[prevIndex].gameObject.SetActive(false); });
                // Animate next to center

                introText[currIndex].DOLocalMove(currentTextPoint.localPosition, 0.25f).SetEase(Ease.InSine).SetDelay(0.1f).OnComplete(() => { swipeInProgress = false; });

                bulletPoints[currIndex].DOColor(highlitedPoint, 0.25f);
                bulletPoints[prevIndex].DOColor(defaultPoint, 0.25f);
            }
            else if (direction == SwipeDirection.Left && currIndex > 0)
            {
                // Mirrors the right-swipe branch. The previous item slides in from prevPoint,
                // where a forward swipe left it, and the current item slides back out to
                // nextPoint. Items before the current one therefore rest at the prev points and
                // items after it at the next points.
                swipeInProgress = true;
                prevIndex = currIndex;
                currIndex--;
                if (currIndex < 0)
                {
                    currIndex = 0;
                }

                screens[currIndex].gameObject.SetActive(true);
                introText[currIndex].gameObject.SetActive(true);

                // Animate prev to center
                screens[currIndex].DOLocalMove(currentPoint.localPosition, 0.25f).SetEase(Ease.InSine);
                // Animate current to right
                screens[prevIndex].DOLocalMove(nextPoint.localPosition, 0.25f).SetEase(Ease.OutSine).OnComplete(() => { screens[prevIndex].gameObject.SetActive(false); });


                // The completion lambdas read the prevIndex field when they fire, not a copy taken
                // at swipe time, which is one reason a new swipe is refused until swipeInProgress
                // clears.
                introText[prevIndex].DOLocalMove(nextTextPoint.localPosition, 0.25f).SetEase(Ease.InSine).SetDelay(0.1f).OnComplete(() => { introText[prevIndex].gameObject.SetActive(false); });

                introText[currIndex].DOLocalMove(currentTextPoint.localPosition, 0.25f).SetEase(Ease.OutSine).SetDelay(0.1f).OnComplete(() => { swipeInProgress = false; });


                bulletPoints[prevIndex].DOColor(defaultPoint, 0.25f);
                bulletPoints[currIndex].DOColor(highlitedPoint, 0.25f);
            }
        }
        // Sits outside the guard, so every swipe event is counted, including ones ignored at
        // either end or during an animation.
        Track.TrackCounter("home", "swipe", PSUtil.GetCountry());
    }

    private void OnDestroy()
    {
        Swiper.OnSuccessfullSwipe -= ShowNextScreen;
    }
}
