/*
 * A letter tile in the UI that sits either in its home UI slot or in a slot of the tile rack, and
 * moves between the two by click or by drag. Init sets the character and places the tile in its UI
 * slot. A click sends a tile that sits on the rack back home, and sends any other tile to a
 * freshly enabled empty rack slot. A drag enlarges the tile and follows the pointer. Raycasts
 * against tagged objects open one gap slot in the rack and move that gap by sibling index; on
 * release the tile lands in the gap or returns home. The rack and UI slot links, the gap target
 * and the scale-tween flag are shared across these handlers, and completed placements are reported
 * through the two static events.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using StateMachine;
using TMPro;
using WELREREN;

public class DbhUITile : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler
{
    /// <summary>
    /// Tags compared against raycast hits to classify what lies under the pointer: another tile,
    /// the rack area, the drag area or the gameboard.
    /// </summary>
    private const string TAG_UI_TILE = "UITile";
    private const string TAG_TILE_RACK_AREA = "TileRackArea";
    private const string TAG_TILE_DRAG_AREA = "TileDragArea";
    private const string TAG_GAMEBOARD = "Gameboard";
    private const float RACK_TO_SLOT_TIME = 0.2f;
    /// <summary>
    /// Used as the tween length both for the alpha fade and for the load-scale shrink that callers
    /// insert into their own sequences.
    /// </summary>
    public const float TILE_FLY_IN_TIME = 0.2f;
    private const float SHINE_FADE_TIME = 0.5f;
    private const float TILES_FLY_IN_HIDE_WITH_FADE_DELAY = 0f;
    private const float TILES_HIDE_WITH_FADE_DELAY = 0.3f;
    private const float TILES_FLY_IN_HIDE_WITH_FADE_TIME = 0.2f;
    private const float TILES_HIDE_WITH_FADE_TIME = 0.5f;
    public const float TILE_BURN_PARTICLE_RUNTIME = 1.4f;
    /// <summary>
    /// Z rotation in degrees for the punch in Shake; the duration below is also passed as the punch
    /// elasticity argument.
    /// </summary>
    public const float TILE_SHAKE_AFTER_FLY_IN_ROT = 14f;
    public const float TILE_SHAKE_AFTER_FLY_IN_DURATION = 0.7f;
    /// <summary>
    /// Length of one leg of the yoyo loops in the hand hint, so a full back-and-forth takes 1.2 s.
    /// </summary>
    private const float TILE_HAND_ANIMATION_LOOP_DURATION = 0.6f;
    public const float TILE_FLY_IN_DELAY_FIRST_HALF = 0.075F;
    public const float TILE_FLY_IN_DELAY_SECOND_HALF = 0.02F;

    private const float RACK_TO_RACK_SCALE_TIME = 0.15F;
    /// <summary>
    /// Move time shared by the animated paths of GoToRackSlot and GoToUISlot.
    /// </summary>
    private const float RACK_TO_RACK_TIME = 0.2f;
    private const float TILE_SCALE_INCREASE_TIME = 0.3f;

    /// <summary>
    /// Home UI slot; it is assigned only through SetUISlot, which ignores null, so once set it is
    /// never cleared by this class.
    /// </summary>
    protected DbhUISlot _dbhUISlot;
    protected Transform parent;
    /// <summary>
    /// Non-null while the tile sits in a rack slot, and also during a drag after
    /// CheckAndEnableRackSlot assigns the gap slot; cleared by Init and by every UI slot placement.
    /// </summary>
    protected DbhTileRackSlot _dbhTileRackSlot;
    protected string _ch;
    /// <summary>
    /// Drag-enlarge tween and its flag. The flag stays true from OnBeginDrag until the tween is
    /// killed, and both placement paths kill the tween so it cannot override their final scale.
    /// </summary>
    protected Tween tileScaleTween = null;
    protected bool scaleIncreaseInProgress = false;
    /// <summary>
    /// Set on the first OnDrag and cleared when the drag ends or the tile lands in a UI slot; it
    /// blocks the hand hint and lets OnEndDrag run during multi-touch.
    /// </summary>
    protected bool tileDragInProgress = false;
    protected bool isDraggable = true;
    private RectTransform _rectTransform;
    private bool _rectTransformInitialized = false;
    /// <summary>
    /// Local scales: 2x at the start of the load animation, 1.11x in a UI slot, 1.5x while dragged,
    /// and 1.2x as the hand's pulse target.
    /// </summary>
    private readonly Vector3 TILE_LOAD_ANIM_START_SIZE = new Vector3(2f, 2f, 1f);
    private readonly Vector3 TILE_SIZE_SLOT = new Vector3(1.11f, 1.11f, 1f);
    private readonly Vector3 TILE_DRAG_SIZE = new Vector3(1.5f, 1.5f, 1f);
    private readonly Vector3 TILE_HAND_ANIMATION_SIZE = new Vector3(1.2f, 1.2f, 1f);
    /// <summary>
    /// Looping tweens of the hand hint; killing _handSequence is what clears
    /// _isShowingHandAnimation.
    /// </summary>
    private Sequence _handSequence;
    private Tween _dragTween;
    private bool _isShowingHandAnimation;
    private bool tileShakeAnimationInProgress = false;
    private Tween tileShakeTween = null;

    /// <summary>
    /// Fixed at the start of each drag from whether the pointer began over the rack area.
    /// </summary>
    private bool startedFromTileRackArea = false;
    private bool startedFromTileDragArea = false;
    /// <summary>
    /// Rack slot that receives the tile if it is dropped on the rack. It is either the tile's own
    /// slot when the drag starts on the rack, or the gap slot opened while hovering the rack. It is
    /// cleared when the pointer leaves the rack or the drag ends.
    /// </summary>
    protected DbhTileRackSlot targetDbhRackSlotForShifting = null;
    private DbhTileRackSlot draggingDbhTileTargetSlot;
    /// <summary>
    /// Ensures that only one gap slot is opened per entry into the rack area; it resets when the
    /// pointer leaves the rack.
    /// </summary>
    private bool isDbhTileRackSlotEnabled = false;

    /// <summary>
    /// Shared by all tiles and filled on the first Init.
    /// </summary>
    private static Camera _camera;

    [Space]
    [Header("BASE CLASS GAMEOBJECT REFERENCES")]
    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private WELRERENText letter;
    [SerializeField] private AnimationCurve handAnimationCurve;
    [SerializeField] private Animator _animator;
    [SerializeField] private GameObject _particleSystemObj;

    public DbhTileRackSlot DbhTileRackSlot => _dbhTileRackSlot;
    public DbhUISlot DbhUISlot => _dbhUISlot;
    public string Ch => _ch;
    public bool IsDraggable { get => isDraggable; set => isDraggable = value; }

    /// <summary>
    /// Set when a hint placement starts the hint animation; cleared one second into
    /// DisableAnimator.
    /// </summary>
    public static bool HintAnimationInProgess { get; private set; }

    /// <summary>
    /// Rack placements pass the tile and a hint flag, and listeners receive it only after the
    /// shrink tween ends.
    /// </summary>
    public static Action<DbhUITile, bool> OnDbhTilePlacedOnRackSlot;
    public static Action<DbhUITile> OnDbhTilePlacedOnUISlot;

    private static void RaiseOnDbhTilePlacedOnRackSlot(DbhUITile dbhUITile, bool fromHintButton = false) => OnDbhTilePlacedOnRackSlot?.Invoke(dbhUITile, fromHintButton);
    private static void RaiseOnDbhTilePlacedOnUISlot(DbhUITile dbhUITile) => OnDbhTilePlacedOnUISlot?.Invoke(dbhUITile);
    /// <summary>
    /// Null or empty character picks a random letter by adding PSUtil.GetRandomIntInRange(0, 26) to
    /// 'a'. The rect transform is cached before GoToUISlot because the placement calls
    /// ResetRectTransform. With init true and no animation, the placement already calls SetUISlot
    /// and suppresses the UI-slot event. A null slot skips placement, so the rack link is cleared
    /// here as well.
    /// </summary>
    public void Init(DbhUISlot slot = null, string character = "", Transform parent = null)
    {
        if (string.IsNullOrEmpty(character))
        {
            _ch = ((char)('a' + PSUtil.GetRandomIntInRange(0, 26))).ToString();
        }
        else
        {
            _ch = character;
        }

        if (parent != null)
            this.parent = parent;

        if (!_rectTransformInitialized)
        {
            _rectTransformInitialized = true;
            _rectTransform = GetComponent<RectTransform>();
        }

        letter.text = _ch;
        GoToUISlot(slot, init: true);
        SetUISlot(slot);
        _dbhTileRackSlot = null;
        gameObject.SetActive(true);

        if (_camera == null)
        {
            _camera = Camera.main;
        }

        isDraggable = true;
        // Keeps a reused tile from replaying the hint animation.
        _animator.enabled = false;
    }

    #region InterfaceImpl

    /// <summary>
    /// Clicks with more than one touch, or on a locked tile, are ignored.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (Input.touchCount > 1 || !isDraggable)
            return;

        DbhGameboardScreen.RaiseOnDbhUITileClicked();
        CheckAndHideHandAnimation();
        SoundController.instance.PlayTilePickSound();
        // The click toggles the tile. With both a rack slot and a home slot it glides home;
        // otherwise it jumps without animation into a newly enabled empty rack slot, or falls back
        // home if the rack returns none.
        if (!eventData.dragging)
        {
            if (_dbhTileRackSlot != null && _dbhUISlot != null)
            {
                GoToUISlot(_dbhUISlot, true);
            }
            else
            {
                GoToRackSlot(true);
            }

            // Drops any leftover gap target so the next drag opens a fresh one.
            if (targetDbhRackSlotForShifting != null)
            {
                targetDbhRackSlotForShifting = null;
                isDbhTileRackSlotEnabled = false;
            }
        }
    }


    /// <summary>
    /// The target slot is chosen in order. enableOtherSlot opens and takes an empty rack slot;
    /// otherwise the explicit target is used, then the current rack slot. onAnimationComplete fires
    /// only on the animated path.
    /// </summary>
    public void GoToRackSlot(bool enableOtherSlot = false, DbhTileRackSlot targetRackSlot = null, bool withAnimation = false,
         UnityAction onAnimationComplete = null, bool raiseEvent = true, bool fromHintButton = false)
    {
        DbhTileRackSlot tileRackSlot = null;
        if (enableOtherSlot)
        {
            DbhTileRack.instance.EnableOtherSlot();
            tileRackSlot = DbhTileRack.instance.GetEmptySlot();
        }
        else
        {
            if (targetRackSlot != null)
                tileRackSlot = targetRackSlot;
            else if (_dbhTileRackSlot != null)
                tileRackSlot = _dbhTileRackSlot;
        }

        if (tileRackSlot != null)
        {
            if (withAnimation)
            {
                transform.DOMove(tileRackSlot.transform.position, RACK_TO_RACK_TIME).OnComplete(() =>
                {
                    OnGoToRackSlotComplete(tileRackSlot, raiseEvent, fromHintButton);
                    onAnimationComplete?.Invoke();
                });
            }
            else
            {
                transform.position = tileRackSlot.transform.position;
                OnGoToRackSlotComplete(tileRackSlot, raiseEvent, fromHintButton);
            }
        }
        else
        {
            // With no rack slot to go to, for example a rack drop when no gap was opened, the tile
            // returns to its UI slot.
            GoToUISlot(_dbhUISlot);
        }
    }

    /// <summary>
    /// Reparents without keeping world position and stretches the tile to fill the slot. The tile
    /// is linked to the rack slot, and the home slot is marked empty while the tile is away.
    /// </summary>
    public virtual void OnGoToRackSlotComplete(DbhTileRackSlot tileRackSlot, bool raiseEvent = true, bool fromHintButton = false)
    {
        if (fromHintButton)
        {
            _animator.enabled = true;
            _animator.Play("DbhHint", -1, 0f);
            HintAnimationInProgess = true;
        }
        transform.SetParent(tileRackSlot.gameObject.transform, false);
        ResetPosition();
        ResetRectTransform();
        tileRackSlot.SetUITile(this);
        _dbhTileRackSlot = tileRackSlot;
        _dbhUISlot.SetTileEmptyState(true);
        // Kills an unfinished drag-enlarge tween so it cannot fight the shrink-to-one tween below;
        // its OnKill also clears the flag.
        if (scaleIncreaseInProgress)
        {
            tileScaleTween.Kill();
            scaleIncreaseInProgress = false;
        }

        FireOnPlacedTracking();
        // The placement event fires from OnKill, which DOTween calls when the tween completes and
        // auto-kills, or when it is killed early; scale is forced to one either way. The event is
        // always raised, and a true raiseEvent only clears the hint flag passed on. Only
        // raiseEvent false with fromHintButton true reports a hint placement.
        transform.DOScale(Constants.VECTOR3_ONE, RACK_TO_RACK_SCALE_TIME).SetEase(Ease.Linear).OnKill(() =>
        {
            gameObject.transform.localScale = Constants.VECTOR3_ONE;
            if (raiseEvent)
            {
                fromHintButton = false;
            }
            RaiseOnDbhTilePlacedOnRackSlot(this, fromHintButton);
        });
    }

    /// <summary>
    /// A drag that starts on the rack makes the tile's own rack slot the target and marks a slot as
    /// already enabled, so OnDrag opens no second gap.
    /// </summary>
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (Input.touchCount > 1 || !isDraggable)
            return;

        CheckAndHideHandAnimation();
        List<RaycastResult> list = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, list);
        startedFromTileRackArea = CheckIfPointerOverTileRackArea(list);
        startedFromTileDragArea = !startedFromTileRackArea;
        if (startedFromTileRackArea)
        {
            targetDbhRackSlotForShifting = _dbhTileRackSlot;
            isDbhTileRackSlotEnabled = true;
        }
        // Moves the tile to the drag parent given in Init. ResetPosition puts it at that parent's
        // origin until the first OnDrag places it under the pointer.
        transform.SetParent(parent);
        ResetPosition();
        scaleIncreaseInProgress = true;
        tileScaleTween = transform.DOScale(TILE_DRAG_SIZE, TILE_SCALE_INCREASE_TIME).OnKill(() =>
        {
            scaleIncreaseInProgress = false;
        });
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (Input.touchCount > 1 || !isDraggable)
            return;
        // The pointer's screen position is written straight into world position, with y capped.
        // For example, with a threshold of 900 a pointer at y 1000 puts the tile at y 900.
        Vector3 pos = eventData.position;
        pos.z = 0;
        if (pos.y > DbhGameboardScreen.MaxUiTileDragThreshold)
        {
            pos.y = DbhGameboardScreen.MaxUiTileDragThreshold;
        }
        gameObject.transform.position = pos;

        tileDragInProgress = true;
        List<RaycastResult> list = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, list);
        var isPointerOverTileRackArea = CheckIfPointerOverTileRackArea(list);
        var isPointerOverUITile = CheckIfPointerOverUITile(list);

        // Both start cases run the same logic. Over the rack, one gap slot is opened on entry.
        // Hovering a tile that sits in a rack slot then moves the gap to that slot's sibling
        // index, so the rack layout shifts.
        if (startedFromTileDragArea)
        {
            if (isPointerOverTileRackArea)
            {
                if (!isDbhTileRackSlotEnabled && targetDbhRackSlotForShifting == null)
                {
                    isDbhTileRackSlotEnabled = true;
                    CheckAndEnableRackSlot(list, pos);
                }

                if (isPointerOverUITile)
                {
                    var overlappedTile = GetOverlappedUITile(list);
                    if (overlappedTile.DbhTileRackSlot != null)
                    {
                        if (targetDbhRackSlotForShifting != null)
                        {
                            AdjustTilePlacement(overlappedTile, targetDbhRackSlotForShifting);
                        }
                    }
                }
            }
            else
            {
                // Leaving the rack hides and empties the target slot and forgets it, so
                // re-entering opens a new gap. When the drag started on the rack, this target is
                // the tile's own former slot.
                if (isDbhTileRackSlotEnabled)
                {
                    if (targetDbhRackSlotForShifting != null)
                    {
                        targetDbhRackSlotForShifting.ShowSlot(false);
                        targetDbhRackSlotForShifting.SetUITile(null);
                        targetDbhRackSlotForShifting = null;
                    }
                    isDbhTileRackSlotEnabled = false;
                }
            }
        }
        else
        {
            if (isPointerOverTileRackArea)
            {
                if (!isDbhTileRackSlotEnabled && targetDbhRackSlotForShifting == null)
                {
                    isDbhTileRackSlotEnabled = true;
                    CheckAndEnableRackSlot(list, pos);
                }

                if (isPointerOverUITile)
                {
                    var overlappedTile = GetOverlappedUITile(list);
                    if (overlappedTile.DbhTileRackSlot != null)
                    {
                        if (targetDbhRackSlotForShifting != null)
                        {
                            AdjustTilePlacement(overlappedTile, targetDbhRackSlotForShifting);
                        }
                    }
                }
            }
            else
            {
                if (isDbhTileRackSlotEnabled)
                {
                    if (targetDbhRackSlotForShifting != null)
                    {
                        targetDbhRackSlotForShifting.ShowSlot(false);
                        targetDbhRackSlotForShifting.SetUITile(null);
                        targetDbhRackSlotForShifting = null;
                    }
                    isDbhTileRackSlotEnabled = false;
                }
            }
        }
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        // Unlike the other handlers, multi-touch is ignored only if no drag movement happened.
        if ((Input.touchCount > 1 && !tileDragInProgress) || !isDraggable)
            return;

        List<RaycastResult> list = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, list);
        // A release over nothing sends the tile home.
        if (list.Count == 0)
        {
            GoToUISlot(_dbhUISlot);
        }
        else
        {
            var dropOverOtherObj = false;
            // Hits are checked in the order the EventSystem returns them, which is topmost first;
            // the first matching tag decides where the tile goes.
            foreach (RaycastResult raycastResult in list)
            {
                if (raycastResult.gameObject == gameObject)
                    continue;

                // Dropping on another tile counts as a rack drop only when the rack area is also
                // under the pointer; otherwise the loop keeps going so an area tag later in the
                // list can still decide.
                if (raycastResult.gameObject.CompareTag(TAG_UI_TILE))
                {
                    var isPointerOverTileRackArea = CheckIfPointerOverTileRackArea(list);
                    if (isPointerOverTileRackArea)
                    {
                        GoToRackSlot(targetRackSlot: targetDbhRackSlotForShifting);
                        dropOverOtherObj = true;
                        break;
                    }

                }

                if (raycastResult.gameObject.CompareTag(TAG_TILE_RACK_AREA))
                {
                    // targetDbhRackSlotForShifting may be null here, and GoToRackSlot then falls
                    // back to the current rack slot or to home.
                    GoToRackSlot(targetRackSlot: targetDbhRackSlotForShifting);
                    dropOverOtherObj = true;
                    break;
                }

                if (raycastResult.gameObject.CompareTag(TAG_TILE_DRAG_AREA) || raycastResult.gameObject.CompareTag(TAG_GAMEBOARD))
                {
                    GoToUISlot(_dbhUISlot);
                    dropOverOtherObj = true;
                    break;
                }
            }

            // A release over only untagged objects also returns the tile home.
            if (!dropOverOtherObj)
            {
                GoToUISlot(_dbhUISlot);
            }
        }
        // Clears drag state for the next gesture; startedFromTileDragArea is recomputed in
        // OnBeginDrag.
        startedFromTileRackArea = false;
        draggingDbhTileTargetSlot = null;
        if (targetDbhRackSlotForShifting != null)
        {
            targetDbhRackSlotForShifting = null;
            isDbhTileRackSlotEnabled = false;
        }
        tileDragInProgress = false;
    }

    #endregion InterfaceImpl

    #region Private

    /// <summary>
    /// Moves the gap slot to the overlapped tile's slot position. For example, a gap at index 5
    /// moved to 3 shifts the slots at 3 and 4 to 4 and 5.
    /// </summary>
    private void AdjustTilePlacement(DbhUITile overlappedTile, DbhTileRackSlot newTileRackSlot)
    {
        var siblingIndex = overlappedTile._dbhTileRackSlot.transform.GetSiblingIndex();

        newTileRackSlot.transform.SetSiblingIndex(siblingIndex);
    }

    /// <summary>
    /// True if any hit other than this tile carries the rack-area tag.
    /// </summary>
    private bool CheckIfPointerOverTileRackArea(List<RaycastResult> raycastResults)
    {
        int length = raycastResults.Count;
        for (int i = 0; i < length; i++)
        {
            GameObject gameObject = raycastResults[i].gameObject;
            if (gameObject == base.gameObject)
            {
                continue;
            }
            else if (gameObject.CompareTag(TAG_TILE_RACK_AREA))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Always false during the Daily Bingo Hunt FTUE, which turns off reordering by hovering other
    /// tiles.
    /// </summary>
    public virtual bool CheckIfPointerOverUITile(List<RaycastResult> list)
    {
        if (DailyBingoHuntFtueManager.Instance.DbhFtueInProgress)
        {
            return false;
        }

        int length = list.Count;
        for (int i = 0; i < length; i++)
        {
            GameObject gameObject = list[i].gameObject;
            if (gameObject == base.gameObject)
            {
                continue;
            }
            else if (gameObject.CompareTag(TAG_UI_TILE))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the last tagged tile in hit order, not the first, and null when there is none;
    /// callers check CheckIfPointerOverUITile first.
    /// </summary>
    private DbhUITile GetOverlappedUITile(List<RaycastResult> list)
    {
        DbhUITile tile = null;
        int length = list.Count;
        for (int i = 0; i < length; i++)
        {
            GameObject gameObject = list[i].gameObject;
            if (gameObject == base.gameObject)
            {
                continue;
            }
            else if (gameObject.CompareTag(TAG_UI_TILE))
            {
                tile = gameObject.GetComponent<DbhUITile>();
            }
        }

        return tile;
    }

    /// <summary>
    /// Collects occupied rack slots in child order and chooses the gap's sibling index. The index
    /// is 0 when none are occupied, after the last occupied slot during FTUE or when the pointer x
    /// is right of that slot, and 0 otherwise. For example, with occupied slots 0–2 and the last at
    /// x 300, pointer x 350 gives index 3 and pointer x 200 gives index 0.
    /// </summary>
    public virtual void CheckAndEnableRackSlot(List<RaycastResult> list, Vector2 curPos)
    {
        List<DbhTileRackSlot> listOfTileRackSlot = new List<DbhTileRackSlot>();
        var count = DbhTileRack.instance.DbhTileRackParent.childCount;
        for (int i = 0; i < count; i++)
        {
            var slot = DbhTileRack.instance.DbhTileRackParent.GetChild(i).GetComponent<DbhTileRackSlot>();
            var uiTile = slot.DbhUITile;
            if (uiTile != null && !slot.IsEmpty)
            {
                listOfTileRackSlot.Add(slot);
            }
        }

        var newSlotIndex = -1;
        var lastIndex = -1;
        var firstSlotIndex = -1;


        if (listOfTileRackSlot.Count == 0)
        {
            newSlotIndex = 0;
        }
        else
        {
            //FTUE 
            if (DailyBingoHuntFtueManager.Instance.DbhFtueInProgress)
            {
                newSlotIndex = listOfTileRackSlot[listOfTileRackSlot.Count - 1].transform.GetSiblingIndex() + 1;
            }
            else
            {
                if (newSlotIndex == -1)
                {
                    if (listOfTileRackSlot[listOfTileRackSlot.Count - 1].transform.position.x < curPos.x)
                    {
                        newSlotIndex = listOfTileRackSlot[listOfTileRackSlot.Count - 1].transform.GetSiblingIndex() + 1;
                    }
                    else if (listOfTileRackSlot[0].transform.position.x > curPos.x)
                    {
                        newSlotIndex = 0;
                    }
                    else
                    {
                        newSlotIndex = 0;
                    }
                }
            }
        }

        // The newly enabled empty slot becomes both the drop target and this tile's rack slot. The
        // slot itself is not yet linked to the tile.
        DbhTileRack.instance.EnableOtherSlot();
        var enabledSlot = DbhTileRack.instance.GetEmptySlot();
        targetDbhRackSlotForShifting = enabledSlot;
        enabledSlot.transform.SetSiblingIndex(newSlotIndex);
        SetCurrentTileRack(this, enabledSlot);
    }

    /// <summary>
    /// Sets the tile's rack link only; the slot's own tile reference is left as it is.
    /// </summary>
    protected void SetCurrentTileRack(DbhUITile uitile, DbhTileRackSlot tr)
    {
        uitile._dbhTileRackSlot = tr;
    }

    /// <summary>
    /// Hides the tile at once and inserts the fade-in at the given delay into the caller's
    /// sequence, which the caller must play.
    /// </summary>
    public void FadeInForFlyAnim(Sequence sequence, float delay)
    {
        _canvasGroup.alpha = 0;
        sequence.Insert(delay, _canvasGroup.DOFade(1f, TILE_FLY_IN_TIME));
    }

    /// <summary>
    /// A null slot does nothing. init only suppresses the placement event.
    /// </summary>
    public void GoToUISlot(DbhUISlot slot, bool withAnimation = false, bool init = false)
    {
        if (slot != null)
        {
            if (withAnimation)
            {
                transform.DOMove(slot.transform.position, RACK_TO_RACK_TIME).OnComplete(() =>
                {
                    OnGoToUISlotComplete(slot, init);
                });
            }
            else
            {
                transform.position = slot.transform.position;
                OnGoToUISlotComplete(slot, init);
            }
        }
    }

    /// <summary>
    /// Null is ignored; a given slot becomes home and is marked occupied.
    /// </summary>
    private void SetUISlot(DbhUISlot dbhUISlot)
    {
        if (dbhUISlot != null)
        {
            _dbhUISlot = dbhUISlot;
            _dbhUISlot.SetTileEmptyState(false);
        }
    }

    /// <summary>
    /// Completes a UI slot placement: reparents and stretches the tile into the slot at slot scale,
    /// then releases any previous rack slot by resetting and hiding it. A leftover empty rack slot
    /// is also hidden, so a gap opened during a drag disappears.
    /// </summary>
    private void OnGoToUISlotComplete(DbhUISlot slot, bool init = false)
    {
        tileDragInProgress = false;
        transform.SetParent(slot.transform, false);
        ResetPosition();
        ResetRectTransform();
        transform.localScale = TILE_SIZE_SLOT;

        SetUISlot(slot);

        if (_dbhTileRackSlot != null)
        {
            _dbhTileRackSlot.ResetTileRackSlot();
            _dbhTileRackSlot.ShowSlot(false);
        }

        _dbhTileRackSlot = null;
        _dbhUISlot.SetUITile(this);
        DisableEmptyRackSlot();

        if (!init)
        {
            RaiseOnDbhTilePlacedOnUISlot(this);
        }

        // An enlarge tween still running would override the 1.11 scale set above, so it is killed
        // and the scale is snapped with a zero-length tween.
        if (scaleIncreaseInProgress)
        {
            tileScaleTween.Kill();
            transform.DOScale(TILE_SIZE_SLOT, 0f);
            scaleIncreaseInProgress = false;
        }
    }

    /// <summary>
    /// Rotation is always reset at once; only the position can be animated, over 0.1 s.
    /// </summary>
    public void ResetPosition(bool withAnimation = false)
    {
        transform.localRotation = Quaternion.identity;
        if (withAnimation)
        {
            AnimationManager.instance.AnimateLocalPosition(gameObject, Constants.VECTOR3_ZERO, 0.1f);
        }
        else
        {
            transform.localPosition = Constants.VECTOR3_ZERO;
        }
    }

    /// <summary>
    /// Anchors span the whole parent with zero offsets, so the tile fills its slot whatever size it
    /// had while dragged.
    /// </summary>
    private void ResetRectTransform()
    {
        _rectTransform.offsetMax = Constants.VECTOR3_ZERO;
        _rectTransform.offsetMin = Constants.VECTOR3_ZERO;
        _rectTransform.anchorMin = Constants.VECTOR3_ZERO;
        _rectTransform.anchorMax = Constants.VECTOR3_ONE;
    }

    /// <summary>
    /// Changes the letter without moving the tile; it caches the rect transform in case it runs
    /// before Init.
    /// </summary>
    public void ReInitTileChar(string character, string charScore)
    {
        if (!_rectTransformInitialized)
        {
            _rectTransformInitialized = true;
            _rectTransform = GetComponent<RectTransform>();
        }

        _ch = character;
        letter.text = _ch;
    }

    /// <summary>
    /// Starts at 2x and shrinks to slot scale over the fly-in time at the given delay.
    /// </summary>
    public void ScaleForTileLoadAnim(Sequence sequence, float delay)
    {
        transform.localScale = TILE_LOAD_ANIM_START_SIZE;
        sequence.Insert(delay, transform.DOScale(TILE_SIZE_SLOT, TILE_FLY_IN_TIME));
    }

    /// <summary>
    /// Moves the pivot to the top edge while keeping the tile in place, so the punch swings it from
    /// the top. On kill the saved pivot is restored and the local position zeroed.
    /// </summary>
    public void Shake()
    {
        tileShakeAnimationInProgress = true;
        Vector2 savedPivot = _rectTransform.pivot;
        SetPivotForShake(new Vector2(savedPivot.x, 1));
        tileShakeTween = _rectTransform.DOPunchRotation(new Vector3(0f, 0f, TILE_SHAKE_AFTER_FLY_IN_ROT),
                            TILE_SHAKE_AFTER_FLY_IN_DURATION, 5, TILE_SHAKE_AFTER_FLY_IN_DURATION).SetEase(Ease.InOutCubic).OnKill(() =>
           {
               SetPivotForShake(savedPivot);
               _rectTransform.localPosition = Vector2.zero;
           });
    }

    /// <summary>
    /// Shifts position by the world-space pivot change so the content does not move. For example,
    /// for a 100x100 rect, going from pivot (0.5,0.5) to (0.5,1) moves the position 50 local units
    /// up.
    /// </summary>
    private void SetPivotForShake(Vector2 pivot)
    {
        Vector2 deltaPivot = pivot - _rectTransform.pivot;
        deltaPivot.Scale(_rectTransform.rect.size);

        var position = _rectTransform.position;

        Vector3 posOffset = position + _rectTransform.TransformVector(deltaPivot);
        _rectTransform.pivot = pivot;
        _rectTransform.position = posOffset;
    }

    /// <summary>
    /// Killing _handSequence runs its OnKill, which clears the flag, hides the hand and calls the
    /// callback. The tile may be left partway along its loop, hence the optional snap back home.
    /// </summary>
    public void CheckAndHideHandAnimation(bool resetPosToUISlot = false)
    {
        if (_isShowingHandAnimation)
        {
            _dragTween?.Kill();
            _handSequence?.Kill();
            if (resetPosToUISlot)
            {
                transform.position = _dbhUISlot.transform.position;
            }
        }
    }
    #endregion Private

    /// <summary>
    /// Hides whichever empty slot the rack reports.
    /// </summary>
    private void DisableEmptyRackSlot()
    {
        DbhTileRackSlot emptySlot = DbhTileRack.instance.GetEmptySlot();
        if (emptySlot != null)
        {
            emptySlot.ShowSlot(false);
        }
    }

    /// <summary>
    /// Deactivation runs OnDisable, which stops the hand hint and the shake.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Recall(bool withAnimation = true)
    {
        GoToUISlot(_dbhUISlot, withAnimation);
    }

    /// <summary>
    /// Kill(true) completes the shake first, so its OnKill restores the pivot before the tween is
    /// dropped.
    /// </summary>
    private void OnDisable()
    {
        CheckAndHideHandAnimation();
        if (tileShakeAnimationInProgress)
        {
            tileShakeTween.Kill(true);
            tileShakeTween = null;
            tileShakeAnimationInProgress = false;
        }
    }

    #region Tracking

    protected void FireOnPlacedTracking()
    {
        if (FTUEManager.Instance.isFTUEPlayed("FTUE_Action_Sequence_2") && Game.GameInstance.TotalTurnCount < 15)
        {
            string gameId = "";
            string opponentUserId = "";
            if ((StateMachineManager.Instance != null) && (StateMachineManager.Instance.CurrentlyPlayedGame != null))
            {
                gameId = StateMachineManager.Instance.CurrentlyPlayedGame.GetGameIdForTracking();
                opponentUserId = StateMachineManager.Instance.CurrentlyPlayedGame.GetOpponentRefIdForTracking();
            }
        }
    }

    private string GetCurrentTileRackForTracking()
    {
        var currentRack = StateMachineManager.Instance.MainGameBoard.AssociatedGame.CurrentPlayer.Rack;
        if (string.IsNullOrEmpty(currentRack))
        {
            PSGameUtil.LoggerError(TAG_UI_TILE, "GetCurrentTileRackForTracking", "Something is wrong..");
        }
        else
        {
            currentRack = Util.SegregateStringBasedOnDelimiter(currentRack, ",");
        }
        return currentRack;
    }

    #endregion Tracking


    /// <summary>
    /// Skipped during a drag. The tile moves 75 units and the hand 80 units toward pointAt, and the
    /// hand pulses to 1.2x, all in int.MaxValue yoyo loops. For example, pointAt straight above
    /// makes the tile bob between its start and 75 units up.
    /// </summary>
    public void ShowHandAnimationOnThisTile(GameObject hand, Vector3 pointAt, Action onKill = null)
    {
        if (tileDragInProgress)
            return;

        hand.SetActive(true);
        hand.transform.position = transform.position;
        _isShowingHandAnimation = true;
        var nDir = (pointAt - transform.position).normalized;
        var tileMoveTargetPos = nDir * 75f;
        var handMoveTargetPos = nDir * 80f;

        _dragTween = transform.DOMove(transform.position + tileMoveTargetPos, TILE_HAND_ANIMATION_LOOP_DURATION).SetEase(Ease.Linear).SetLoops(int.MaxValue, LoopType.Yoyo);
        _handSequence = DOTween.Sequence();
        _handSequence.Insert(0f, hand.transform.DOMove(hand.transform.position + handMoveTargetPos, TILE_HAND_ANIMATION_LOOP_DURATION).SetEase(Ease.Linear).SetLoops(int.MaxValue, LoopType.Yoyo));
        _handSequence.Insert(0f, hand.transform.DOScale(TILE_HAND_ANIMATION_SIZE, TILE_HAND_ANIMATION_LOOP_DURATION).SetEase(Ease.Linear).SetLoops(int.MaxValue, LoopType.Yoyo));
        _handSequence.OnKill(() =>
        {
            _isShowingHandAnimation = false;
            hand.SetActive(false);
            onKill?.Invoke();
        });
    }

    /// <summary>
    /// Turns the animator off, clears the hint flag after one second and hides the particle object
    /// after 2.5 s, using a sequence that starts on its own.
    /// </summary>
    private void DisableAnimator()
    {
        _animator.enabled = false;
        Sequence sequence = DOTween.Sequence();
        sequence.InsertCallback(1f, () =>
        {
            HintAnimationInProgess = false;
        });
        sequence.InsertCallback(2.5f, () =>
        {
            _particleSystemObj.SetActive(false);
        });
    }
}
