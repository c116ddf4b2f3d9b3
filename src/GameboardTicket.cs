/*
 * Drives one ticket icon on a gameboard row through its display states and DOTween animations.
 * Init must run first: it caches the starting scale, the row and that row's ticket count, and
 * picks the collected or uncollected sprite, using the double variant when the row shows two
 * tickets. The collect and missed animations each attach a temporary sorting Canvas and then tween
 * the ticket's scale, position or fade. The curve animation flies the ticket toward the animation
 * canvas and coordinates with other tickets through static fields shared by every instance.
 */
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using DG.Tweening;
using Coffee.UIExtensions;
using WellaLor;

public class GameboardTicket : MonoBehaviour {

  [Space]
  [Header("GAMEOBJECT REFERENCES")]
  [SerializeField] private WELRERENImage _ticketImage;
  [SerializeField] private PSTrueShadow _psTrueShadow;
  [SerializeField] private UIShiny _uiShiny;

  private MpGameTicketStatus _ticketStatus;
  private int _noOfTicketsToShow;
  private Canvas _canvas;
  private Vector3 _originalScale;

  private int _rowNo;
  /// <summary>
  /// Static and shared across all tickets: the ticket animated with isFirstTicket stores its
  /// transform here, and a later ticket's landing callback bounces that stored transform.
  /// </summary>
  private static Transform _firstGameboardTicketForAnimation = null;
  /// <summary>
  /// Scale and anchored position that ResetTicketForBoardSlot applies, measured from a bottom-right
  /// anchor.
  /// </summary>
  private static readonly Vector3 BOARD_SLOT_SCALE = new Vector3(0.7058824f, 0.7058824f, 1f);
  private static readonly Vector2 BOARD_SLOT_POS = new Vector2(-9.035294f, 16.56465f);
  private static bool _firstTicketAnimationPlaying = false;

  public MpGameTicketStatus TicketStatus => _ticketStatus;
  private const float TIME_DURATION = 0.18f;

  public void Init (MpGameTicketStatus ticketStatus, int rowNo, MultiPlayerGame mpGame) {
    _rowNo = rowNo;
    _originalScale = transform.localScale;
    _ticketStatus = ticketStatus;
    // Count of tickets shown for this ticket's row; a value of 2 selects the double sprites here
    // and in the animations.
    _noOfTicketsToShow = mpGame.CurrentPlayer.RowToTicketCountMap[_rowNo];

    switch (ticketStatus)
    {
      case MpGameTicketStatus.Collected:
        if(_noOfTicketsToShow == 2)
        {
          _ticketImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromUIRevampAtlas("Ticket_collected_double");
        }
        else
        {
          _ticketImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromUIRevampAtlas("Ticket_collected");
        }
        break;

      case MpGameTicketStatus.NotCollected:
        if(_noOfTicketsToShow == 2)
        {
          _ticketImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromUIRevampAtlas("Ticket_uncollected_double");
        }
        else
        {
          _ticketImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromUIRevampAtlas("Ticket_uncollected");
        }
        // Only uncollected tickets get the themed shadow; a Missed status matches no case, so Init
        // leaves the sprite and shadow unchanged.
        _psTrueShadow.enabled = true;
        _psTrueShadow.OnThemedSetup();
        break;
    }
  }

  /// <summary>
  /// Timeline relative to delay: the sprite swaps at delay, then the scale goes to 1.2x at +0.1
  /// over 0.1s, to 1.25x at +0.2 over 0.2s, to 0.92x at +0.4 over 0.15s, and back at +0.55 over
  /// 0.1s. With delay 0 the ticket settles at 0.65s. The base is the current scale, not the one
  /// cached in Init. The Canvas added here stays until CheckAndRemoveCanvas is called.
  /// </summary>
  public void PlayTicketCollectAnimation(float delay) {
    _ticketStatus = MpGameTicketStatus.Collected;
    Sequence sequence = DOTween.Sequence();
    Vector3 originalScale = transform.localScale;

    AddCanvas();
    sequence.InsertCallback(delay, () => {
      if(_noOfTicketsToShow == 2)
      {
        _ticketImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromUIRevampAtlas("Ticket_collected_double");
      }
      else
      {
        _ticketImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromUIRevampAtlas("Ticket_collected");
      }
    });

    delay += 0.1f;
    sequence.Insert(delay, transform.DOScale(originalScale * 1.2f, 0.1f));
    delay += 0.1f;
    sequence.Insert(delay, transform.DOScale(originalScale * 1.25f, 0.2f));
    delay += 0.2f;
    sequence.Insert(delay, transform.DOScale(originalScale * 0.92f, 0.15f ));
    delay += 0.15f;
    sequence.Insert(delay, transform.DOScale(originalScale, 0.1f));
  }

  public void CheckAndRemoveCanvas() {
    if (_canvas != null) {
      Destroy(_canvas);
    }
  }

  /// <summary>
  /// At 285 degrees the direction is about (0.26, -0.97), so the ticket slides 80 world units
  /// mostly downward and slightly right over 0.3s. Shrinking and fading start 0.1s later and last
  /// 0.3s, so everything ends 0.4s after delay, when the sorting Canvas is destroyed.
  /// </summary>
  public void PlayTicketMissedAnimation(float delay=0f) {
    _ticketStatus = MpGameTicketStatus.Missed;
    Sequence sequence = DOTween.Sequence();
    AddCanvas();

    sequence.InsertCallback(delay, () => {
    });

    delay += 0f;
    Vector3 originalPosition = transform.position;
    float degreesAngle = 285;
    float radians = degreesAngle * Mathf.Deg2Rad;
    Vector3 direction = new Vector3(Mathf.Cos(radians), Mathf.Sin(radians), 0);
    Vector3 newPosition = (originalPosition + direction * 80);

    sequence.Insert(delay, transform.DOMove(newPosition, 0.3f));

    delay += 0.1f;
    sequence.Insert(delay, transform.DOScale(0f, 0.3f));
    sequence.Insert(delay, _ticketImage.DOFade(0f, 0.3f));
    sequence.OnComplete(() => {
      Destroy(_canvas);
    });
  }

  /// <summary>
  /// The sorting order grows with the row, e.g. row 0 gives 2 and row 3 gives 8, so tickets on
  /// higher row numbers draw above those on lower ones.
  /// </summary>
  public void AddCanvas() {
    _canvas = gameObject.AddComponent<Canvas>();
    _canvas.overrideSorting = true;
    _canvas.sortingOrder = 2 * (_rowNo + 1);
  }

  /// <summary>
  /// The factor multiplies the scale cached in Init, not the current scale, so 7 always means seven
  /// times the starting size.
  /// </summary>
  public void PlayScaleUpAnimationForGratification(float finalScalePercentage, float duration) {
    transform.DOScale(_originalScale * finalScalePercentage, duration);
  }

  /// <summary>
  /// The flight takes TIME_DURATION (0.18s). Meanwhile the ticket scales to 7x its start size over
  /// 0.18s and then to 5x over 0.3s. Every ticket except the first fades out at 0.38s, while the
  /// first stays visible to receive the bounce. A double ticket switches to the single collected
  /// sprite for the flight.
  /// </summary>
  public void PlayQuadraticCurveAnimation(bool isFirstTicket = false, int repeatTimes = 0) {
    if(isFirstTicket)
    {
      _firstGameboardTicketForAnimation = transform;
    }
    if(_noOfTicketsToShow == 2)
    {
      _ticketImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromUIRevampAtlas("Ticket_collected");
    }

    var rectTransform = transform as RectTransform;
    // Anchor and pivot are centred before the start position is read.
    RectTransformTool.SetAnchorPreset(rectTransform, RectTransformTool.AnchorPreset.MiddleCenter);
    RectTransformTool.SetPivotPreset(rectTransform, RectTransformTool.PivotPreset.MiddleCenter);

    Vector3 startingPosition = transform.position;
    Vector3 endingPosition = ScreenManager.GetAnimationCanvasTransform().position;
    float duration = TIME_DURATION;
    bool isInverseCurveAnimation = CheckForInverseCurve();

    StartCoroutine(AnimationManager.instance.PlayQuadraticCurveAnimation(gameObject, startingPosition, endingPosition, duration, isInverseCurveAnimation, () => {
      // The shared flag lets at most one landing callback start the bounce while the flag stays
      // set.
      if(!isFirstTicket && !_firstTicketAnimationPlaying)
      {
        _firstTicketAnimationPlaying = true;
        PlayBounceEffectOnFirstTicket(repeatTimes);
      }
    }));
    Sequence sequence = DOTween.Sequence();

    float animationDuration = 0;
    sequence.InsertCallback(0, () => PlayScaleUpAnimationForGratification(7, TIME_DURATION));
    animationDuration += TIME_DURATION;

    sequence.InsertCallback(animationDuration, () => PlayScaleUpAnimationForGratification(5, 0.3f));
    if(!isFirstTicket)
    {
      animationDuration += 0.2f;
      sequence.InsertCallback(animationDuration, () => PlayFadeOutAnimation());
    }
  }

  private void PlayBounceEffectOnFirstTicket(int repeatTimes)
  {
    Sequence sequence = DOTween.Sequence();
    // Scales the stored first ticket to 5.1 times this ticket's cached scale, restarting for
    // repeatTimes loops.
    _firstGameboardTicketForAnimation.transform.DOScale(_originalScale * 5.1f, 0.15f).SetLoops(repeatTimes, LoopType.Restart);
  }

  /// <summary>
  /// True when this ticket sits below the animation canvas target, which selects the inverted
  /// curve.
  /// </summary>
  private bool CheckForInverseCurve() {
    if (transform.position.y < ScreenManager.GetAnimationCanvasTransform().position.y) {
      return true;
    }

    return false;
  }

  public void PlayUiShinyAnimation() {
    _uiShiny.enabled = true;
    _uiShiny.Play();
  }

  public void PlayFadeOutAnimation() {
    // A 0.1s fade, after which the object is deactivated and its sorting Canvas removed.
    _ticketImage.DOFade(0f, 0.1f).OnComplete(()=>
    {
      gameObject.SetActive(false);
      CheckAndRemoveCanvas();
    });
  }

  public void ResetTicketForBoardSlot()
  {
    // Restores full alpha instantly, undoing the fades from the missed and fade-out animations.
    _ticketImage.DOFade(1f, 0);
    var ticketRt = transform as RectTransform;
    {
      RectTransformTool.SetAnchorPreset(ticketRt, RectTransformTool.AnchorPreset.BottomRight);
      ticketRt.anchoredPosition = BOARD_SLOT_POS;
      ticketRt.localScale = BOARD_SLOT_SCALE;
    }
  }
}
