using DG.Tweening;
using WELREREN;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BaseUITile : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler
{
    #region Constants

    /// <summary>
    /// Identifier used to check if the gameobject is a tile object
    /// </summary>
    private const string TAG_UI_TILE = "UITile";

    /// <summary>
    /// Identifier used to check if the pointer is hovering on tile rack area
    /// </summary>
    private const string TAG_TILE_RACK_AREA = "TileRackArea";

    /// <summary>
    /// Identifier used to check if the pointer is hovering on tile drag area
    /// </summary>
    private const string TAG_TILE_DRAG_AREA = "TileDragArea";

    /// <summary>
    /// Identifier used to check if the pointer is hovering on gameboard
    /// </summary>
    private const string TAG_GAMEBOARD = "Gameboard";

    /// <summary>
    /// Two rack anim & it's duration
    /// </summary>
    private const float RACK_TO_SLOT_TIME = 0.2f;

    /// <summary>
    /// Flying in animation duration
    /// </summary>
    public const float TILE_FLY_IN_TIME = 0.2f;

    /// <summary>
    /// Shine fading animation duration
    /// </summary>
    private const float SHINE_FADE_TIME = 0.5f;

    /// <summary>
    /// Hide delay when fly in animation
    /// </summary>
    private const float TILES_FLY_IN_HIDE_WITH_FADE_DELAY = 0f;

    /// <summary>
    /// Hide delay when normal hide
    /// </summary>
    private const float TILES_HIDE_WITH_FADE_DELAY = 0.3f;

    /// <summary>
    /// Hide duration when fly in animation
    /// </summary>
    private const float TILES_FLY_IN_HIDE_WITH_FADE_TIME = 0.2f;

    /// <summary>
    /// Hide duration when normal hide
    /// </summary>
    private const float TILES_HIDE_WITH_FADE_TIME = 0.5f;

    /// <summary>
    /// Particle runtime from word creation is to tile creation
    /// </summary>
    public const float TILE_BURN_PARTICLE_RUNTIME = 1.4f;

    /// <summary>
    /// Tile shake animaton rotation angle
    /// </summary>
    public const float TILE_SHAKE_AFTER_FLY_IN_ROT = 14f;

    /// <summary>
    /// Tile shake animaton duration
    /// </summary>
    public const float TILE_SHAKE_AFTER_FLY_IN_DURATION = 0.7f;

    private const float TILE_HAND_ANIMATION_LOOP_DURATION = 0.6f;

    /// <summary>
    /// In tile fly in, a random delay starting at this value
    /// </summary>
    public const float TILE_FLY_IN_DELAY_FIRST_HALF = 0.075f;

    /// <summary>
    /// In tile fly in, a random delay starting after tile FLY_IN_DELAY_FIRST_HALF, while adding with delay SECOND_HALF
    /// </summary>
    public const float TILE_FLY_IN_DELAY_SECOND_HALF = 0.02f;

    /// <summary>
    /// While rack to slot, tile scaling duration
    /// </summary>
    private const float RACK_TO_RACK_SCALE_TIME = 0.15f;

    /// <summary>
    /// While rack to slot, tile position duration
    /// </summary>
    private const float RACK_TO_RACK_TIME = 0.2f;

    /// <summary>
    /// When tile is dragged, duration of its scale increase
    /// </summary>
    private const float TILE_SCALE_INCREASE_TIME = 0.3f;

    /// <summary>
    /// When tile is placed, animate the score text to show,
    /// </summary>
    private const float SCORE_SCALE_DURATION = 0.15f;

    /// <summary>
    /// When tile is placed, delay before the score text scales back down
    /// </summary>
    private const float SCORE_SCALE_DOWN_DELAY = 0.25f;

    #endregion

    #region Variables

    /// <summary>
    /// Stores the reference of the tile's slot
    /// </summary>
    protected UISlot _uiSlot;

    /// <summary>
    /// Reference to the parent gameobject to bring it back in place, if the tile was returned
    /// </summary>
    protected Transform parent;

    /// <summary>
    /// Stores the reference of the tileRackSlot while tile is in the tileRack
    /// </summary>
    protected TileRackSlot _tileRackSlot;

    protected bool scaleIncreaseInProgress = false;

    protected bool tileDragInProgress = false;

    /// <summary>
    /// Stores the character of the tile
    /// </summary>
    protected string _ch;

    /// <summary>
    /// Reference to the tweener instance, to pause/play the tween 
    /// </summary>
    protected Tween tileScaleTween;

    /// <summary>
    /// Stores the actual score of the tile
    /// </summary>
    protected string _scoreValue;

    private bool _rectTransformInitialized = false;

    private RectTransform _rectTransform;

    /// <summary>
    /// Reference to show hand anmation sequence
    /// </summary>
    protected Sequence _handSequence;

    /// <summary>
    /// Reference to show hand dragging path animation
    /// </summary>
    private Tween _dragTween;

    /// <summary>
    /// If playing hand show animation then it become true
    /// </summary>
    protected bool _isShowingHandAnimation;

    private Tween tileShakeTween;
    private bool tileShakeAnimationInProgress = false;

    private TileRackSlot draggingTileTargetSlot;
    private static Camera _camera;

    /// <summary>
    /// Store the value whether tile is being pulled from inside rack area or from outside the rack area
    /// </summary>
    private bool startedFromTileRackArea = false;

    /// <summary>
    /// Store the value whether tile is being pulled from the drag area
    /// </summary>
    private bool startedFromTileDragArea = false;

    /// <summary>
    /// While dragging the tile keep track of the last hovered rack slot, to put tile in
    /// </summary>
    protected TileRackSlot targetRackSlotForShifting = null;

    private bool isTileRackSlotEnabled = false;
    #endregion

    #region Gameobject References

    [Space]
    [Header("BASE CLASS GAMEOBJECT REFERENCES")]
    [SerializeField] public CanvasGroup _canvasGroup;
    [SerializeField] private GameObject shine;
    [SerializeField] protected WELRERENText letter;
    [SerializeField] private WELRERENText score;
    [SerializeField] private GameObject tileDragAreaParticle;
    [SerializeField] private AnimationCurve handAnimationCurve;
    [SerializeField] private GameObject tilePartile;
    [SerializeField] private WELRERENImage circularFocus;

    #endregion

    #region Property

    public TileRackSlot TileRackSlot { get { return _tileRackSlot; } }

    public UISlot UiSlot { get { return _uiSlot; } }

    public string Ch { get { return _ch; } }

    //Used by flyingTile class to get particle to play
    public GameObject TileDragAreaParticle { get { return tileDragAreaParticle; } }

    //Used by flyingTile class to get particle to play
    public GameObject TilePartile { get { return tilePartile; } }

    public WELRERENImage CircularFocus { get { return circularFocus; } }

    #endregion

    #region Initialization

    private readonly Vector3 TILE_LOAD_ANIM_START_SIZE = new Vector3(2, 2, 1);
    private readonly Vector3 TILE_SIZE_SLOT = new Vector3(1.11f, 1.11f, 1);
    private readonly Vector3 TILE_HAND_ANIMATION_SIZE = new Vector3(1.2f, 1.2f, 1);
    private readonly Vector3 TILE_PATH_ANIMATION_SIZE = new Vector3(1.3f, 1.3f, 1);
    private readonly Vector3 TILE_DRAG_SIZE = new Vector3(1.5f, 1.5f, 1);
    
    /// <summary>
    /// Empty or null character picks a random lowercase letter from 'a' to 'z'. The range passed is
    /// 0 to 26, which assumes the upper bound is exclusive. The default letterScore of -1 is shown
    /// as "-1".
    /// </summary>
    public void Init(UISlot slot = null, string character = "", Transform parent = null, int letterScore = -1)
    {
        if (string.IsNullOrEmpty(character))
            _ch = ((char)('a' + PSUtil.GetRandomIntInRange(0, (int)'z' - 'a' + 1))).ToString();
        else
            _ch = character;

        //For dragging tile from here or to here, and to reset orgin
        if (parent != null)
            this.parent = parent;

        // The RectTransform is cached once per instance. Init and ReInitTileChar both guard this,
        // because either one may be the first call on a pooled tile.
        if (!_rectTransformInitialized) {
            _rectTransformInitialized = true;
            _rectTransform = GetComponent<RectTransform>();
        }

        letter.text = _ch;

        //Init tile char
        _scoreValue = letterScore.ToString();
        score.text = letterScore.ToString();

        //Reset tile,in init, place tile on slot
        GoToUISlot(slot, false, true);
        SetUISlot(slot);

        // Cleared after GoToUISlot, because that call resets the rack slot held here, if any.
        _tileRackSlot = null;

        this.gameObject.SetActive(true);

        // Camera.main is cached in a static field shared by every tile and looked up only while
        // the field is null.
        if (_camera == null)
            _camera = Camera.main;
    }

    #endregion

    #region Tile placement/pickup event logic

    /// <summary>
    /// Check if the pick/drop is allowed or not
    /// </summary>
    public virtual void OnPointerClick(PointerEventData eventData) 
    {
        // Multi-touch is ignored in the pointer handlers, so that a second finger cannot start a
        // placement; only an end-drag still finishes a drag already in progress.
        if (Input.touchCount > 1) 
            return;

        BaseGameboardScreen.RaiseOnUiTileClicked();

        //Check if hand show animation is true and kill its tween
        CheckAndHideHandAnimation();

        SoundController.instance.PlayTilePickSound();

        // A tap moves the tile back to its UI slot when it sits in the rack and has a UI slot.
        // Otherwise the tap sends it to the first empty rack slot.
        if (!eventData.dragging) 
        {
            if (_tileRackSlot != null && _uiSlot != null)
                GoToUISlot(_uiSlot, true);
            else
                GoToRackSlot(true);

            if (targetRackSlotForShifting != null) 
            {
                targetRackSlotForShifting = null;
                isTileRackSlotEnabled = false;
            }
        }
    }

    /// <summary>
    /// Place tile in new tileRackSlot, and Replace the tile in the rack slot if needed
    /// </summary>
    private void GoToRackSlot(bool enableOtherSlot = false, TileRackSlot targetRackSlot = null, bool withAnimation = false, UnityAction onAnimationComplete = null)
    {
        // Only the tap path passes enableOtherSlot as true, so the flag also tells the placement
        // tracking whether the move came from a click.
        bool isTileClicked = enableOtherSlot;

        TileRackSlot rackSlot = null;
        // On a tap, a new rack slot is enabled and then taken as the first empty one. During a
        // drag, the slot found while hovering is used, or else the current rack slot.
        if (enableOtherSlot)
        {
            TileRack.instance.EnableOtherSlot();
            rackSlot = TileRack.instance.GetEmptySlot();
        }
        else
        {
            if (targetRackSlot != null)
                rackSlot = targetRackSlot;
            else if (_tileRackSlot != null)
                rackSlot = _tileRackSlot;
        }

        //If there is an empty slot, place tile in that slot, otherwise put back in UISlot
        if (rackSlot != null)
        {
            if (withAnimation)
            {
                transform.DOMove(rackSlot.transform.position, RACK_TO_SLOT_TIME).OnComplete(() =>
                {
                    OnGoToRackSlotComplete(rackSlot, isTileClicked);
                    onAnimationComplete?.Invoke();
                });
            }
            else
            {
                transform.position = rackSlot.transform.position;
                OnGoToRackSlotComplete(rackSlot, isTileClicked);
            }
        }
        else
            GoToUISlot(_uiSlot);
    }

    /// <summary>
    /// This function is called after completeing GoToRackSlot, it setups the tile and rackslot to the newly applied place
    /// </summary>
    public virtual void OnGoToRackSlotComplete(TileRackSlot tileRackSlot, bool isTileClicked)
    {
        //Tile to placeholder to show as a child of tileRackSlotPlaceHolder   
        transform.SetParent(tileRackSlot.gameObject.transform, false);
        // The tile is reparented with worldPositionStays false, so the local position and anchors
        // must be reset to fill the slot.
        ResetPosition();
        ResetRectTransform();

        //Keep track of ui-tile and rack-slot, reference for each other
        tileRackSlot.SetUITile(this);

        _tileRackSlot = tileRackSlot;
        // The UI slot is marked empty while its tile sits in the rack. The tile keeps _uiSlot, so
        // it can still return there.
        _uiSlot.SetTileEmptyState(true);
        // A drag-grow tween that is still running would fight the scale-down tween below, so it is
        // killed first.
        if (scaleIncreaseInProgress)
        {
            tileScaleTween.Kill();
            scaleIncreaseInProgress = false;
        }

        FireOnPlacedTracking(isTileClicked);

        //Fire event
        bool placementRaised = false;
        transform.DOScale(Constants.VECTOR3_ONE, RACK_TO_RACK_SCALE_TIME).SetEase(Ease.Linear).OnComplete(() =>
        {
            placementRaised = true;
            BaseGameboardScreen.RaiseOnSuccessfullyTilePlacement(false, false);
            GameboardFTUEScreen.RaiseOnTilePlaced();
            GameboardFtueScreenV2.RaiseOnTilePlaced();
        }).OnKill(() =>
        {
            transform.localScale = Constants.VECTOR3_ONE;
            if (placementRaised)
                return;
            BaseGameboardScreen.RaiseOnSuccessfullyTilePlacement(false, false);
            GameboardFTUEScreen.RaiseOnTilePlaced();
            GameboardFtueScreenV2.RaiseOnTilePlaced();
        });
    }

    protected virtual void FireOnPlacedTracking(bool isTileClicked)
    {

    }

    /// <summary>
    /// Start the tile movement when begin drag
    /// </summary>
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (Input.touchCount > 1)
            return;

        CheckAndHideHandAnimation();

        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, raycastResults);
        // A drag that does not start over the rack area counts as started from the drag area. The
        // two flags are always opposites.
        startedFromTileRackArea = CheckIfPointerOverTileRackArea(raycastResults);
        startedFromTileDragArea = !startedFromTileRackArea;

        // When the drag starts in the rack, the tile's own rack slot is used as the target, so the
        // other tiles keep a gap where it was.
        if (startedFromTileRackArea)
        {
            targetRackSlotForShifting = _tileRackSlot;
            isTileRackSlotEnabled = true;
        }

        //Set tile to its parent which is tileSlot place holder to show above rest
        transform.SetParent(parent);

        //Reset tile position to zero
        ResetPosition();

        //Increase its size
        scaleIncreaseInProgress = true;
        // The kill callback clears the flag. Placement code checks this flag to decide whether it
        // must cut the grow tween short.
        tileScaleTween = transform.DOScale(TILE_DRAG_SIZE, TILE_SCALE_INCREASE_TIME).OnKill(() =>
        {
            scaleIncreaseInProgress = false;
        });
    }

    /// <summary>
    /// Keep moving tile with pointer
    /// </summary>
    public virtual void OnDrag(PointerEventData eventData) 
    {
        if (Input.touchCount > 1)
            return;

        Vector3 position = (Vector3)eventData.position;
        position.z = 0;
        // The tile is clamped vertically to the threshold set on the gameboard screen, so it
        // cannot be dragged above that line.
        if (position.y > BaseGameboardScreen.maxUiTileDragThreshold)
            position.y = BaseGameboardScreen.maxUiTileDragThreshold;

        gameObject.transform.position = position;

        tileDragInProgress = true;
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, raycastResults);

        bool isOverRackArea = CheckIfPointerOverTileRackArea(raycastResults);
        bool isOverUiTile = CheckIfPointerOverUITile(raycastResults);

        //If it started from tileDragArea 
        if (startedFromTileDragArea)
        {
            //If tile over rackArea
            if (isOverRackArea)
            {
                //First check if its its first time hovering over rack area or if, the first rack created, is deleted
                if (!isTileRackSlotEnabled && targetRackSlotForShifting == null)
                {
                    isTileRackSlotEnabled = true;
                    CheckAndEnableRackSlot(raycastResults, position);
                }

                //whether or not is over UI Tile, or you are only over empty rack
                if (isOverUiTile)
                {
                    BaseUITile overlappedTile = GetOverlappedUITile(raycastResults);

                    //If has tile rack attached, means there is a tile, not slot
                    if (overlappedTile.TileRackSlot)
                    {
                        if (targetRackSlotForShifting)
                        {
                            AdjustTilePlacement(overlappedTile, targetRackSlotForShifting);
                        }
                    }
                }
            }
            else //Tile departed rack area
            {
                // When the tile leaves the rack, the placeholder slot is hidden and unlinked, so
                // the other tiles close the gap. Coming back creates a fresh slot.
                if (isTileRackSlotEnabled)
                {
                    if (targetRackSlotForShifting)
                    {
                        targetRackSlotForShifting.ShowSlot(false);
                        targetRackSlotForShifting.SetUITile(null); //So that it removes its reference in the tile
                        targetRackSlotForShifting = null; //From its slot reference also
                    }

                    isTileRackSlotEnabled = false;
                }
            }
        }
        //Started dragging tile from rack area
        else
        {
            //If tile is over rack area
            if (isOverRackArea)
            {
                //First check if its its first time hovering over rack area or if, the first rack created, is deleted
                if (!isTileRackSlotEnabled && targetRackSlotForShifting == null)
                {
                    isTileRackSlotEnabled = true;
                    CheckAndEnableRackSlot(raycastResults, position);
                }

                //whether or not is over UI Tile, or you are only over empty rack
                if (isOverUiTile)
                {
                    BaseUITile overlappedTile = GetOverlappedUITile(raycastResults);

                    //If has tile rack attached, means there is a tile, not slot
                    if (overlappedTile.TileRackSlot)
                    {
                        if (targetRackSlotForShifting)
                        {
                            //Adjust the position on slot update live
                            AdjustTilePlacement(overlappedTile, targetRackSlotForShifting);
                        }
                    }
                }
            }
            else //Tile dragged out of the rack area
            {
                if (isTileRackSlotEnabled)
                {
                    if (targetRackSlotForShifting)
                    {
                        targetRackSlotForShifting.ShowSlot(false);
                        targetRackSlotForShifting.SetUITile(null); //So that it removes its reference in the tile
                        targetRackSlotForShifting = null; //From its slot reference also
                    }

                    isTileRackSlotEnabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Place the tile once gesture completes
    /// </summary>
    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (Input.touchCount > 1 && !tileDragInProgress)
            return;

        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, raycastResults);

        // The raycast results are checked in order. The first rack area, drag area or gameboard
        // hit decides the move. A hit on another tile moves the tile into the rack and ends the
        // loop when the pointer is also over the rack area; otherwise the loop goes on.
        foreach (var r in raycastResults)
        {
            //If pointer is over itself, skip this check
            if (r.gameObject == gameObject)
            {
            }
            //If pointer is over UITile
            else if (r.gameObject.CompareTag(TAG_UI_TILE))
            {
                bool isOverRackArea = CheckIfPointerOverTileRackArea(raycastResults);

                if (isOverRackArea)
                {
                    GoToRackSlot(false, targetRackSlotForShifting); //For occupied slot, there can be two cases
                    break;
                }
            }
            //If pointer is over tileRackArea, either empty or being used, but no tile is marked as a target to place
            else if (r.gameObject.CompareTag(TAG_TILE_RACK_AREA))
            {
                GoToRackSlot(false, targetRackSlotForShifting);
                break;
            }
            //Its not a target to place, go back to its ui slot
            else if (r.gameObject.CompareTag(TAG_TILE_DRAG_AREA) || r.gameObject.CompareTag(TAG_GAMEBOARD))
            {
                GoToUISlot(_uiSlot);
                break;
            }
        }

        startedFromTileRackArea = false;
        draggingTileTargetSlot = null;

        // The rack target is cleared once the drop is handled. With no target, the tile returns to
        // its UI slot. If a rack move above is still animating, this makes it go to the UI slot at
        // the same time.
        if (targetRackSlotForShifting != null)
        {
            targetRackSlotForShifting = null;
            isTileRackSlotEnabled = false;
        }
        else
        {
            GoToUISlot(_uiSlot);
        }

        tileDragInProgress = false;
    }

    /// <summary>
    /// Moves the placeholder slot to the hovered tile's sibling index. The rack's child order
    /// decides the order on screen, so the neighbours shift around it.
    /// </summary>
    private void AdjustTilePlacement(BaseUITile overlappedTile, TileRackSlot newTileRackSlot)
    {
        //Store current tile rack index
        int newSiblingIndex = overlappedTile._tileRackSlot.transform.GetSiblingIndex();

        //Set new tilerackslot at its index
        newTileRackSlot.transform.SetSiblingIndex(newSiblingIndex);
    }

    private bool CheckIfPointerOverTileRackArea(List<RaycastResult> raycastResults)
    {
        for (int i = 0, len = raycastResults.Count; i < len; i++)
        {
            GameObject target = raycastResults[i].gameObject;

            //Check if current target is itself, in that case skip it
            if (target == gameObject)
                continue;

            if (target.CompareTag(TAG_TILE_RACK_AREA))
            {
                return true;
            }
        }
        return false;
    }

    public virtual bool CheckIfPointerOverUITile(List<RaycastResult> list)
    {
        for (int i = 0, len = list.Count; i < len; i++)
        {
            GameObject target = list[i].gameObject;

            //Check if current target is itself, in that case skip it
            if (target == gameObject)
                continue;

            if (target.CompareTag(TAG_UI_TILE))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The last matching tile in the raycast list is returned, not the first, and the result is
    /// null if none is found. Callers check CheckIfPointerOverUITile first.
    /// </summary>
    private BaseUITile GetOverlappedUITile(List<RaycastResult> list)
    {
        BaseUITile tile = null;
        for (int i = 0, len = list.Count; i < len; i++)
        {
            GameObject target = list[i].gameObject;

            if (target == gameObject)
                continue;

            if (target.CompareTag(TAG_UI_TILE))
            {
                tile = target.GetComponent<BaseUITile>();
            }
        }
        return tile;
    }

    /// <summary>
    /// Checks for empty rack slot
    /// Check point is position recorded by list before tile dragging is started,
    /// If start point is ahead of end point, then going to right, if its behind, then going to left, according its new slot is found
    /// </summary>
    public virtual void CheckAndEnableRackSlot(List<RaycastResult> list, Vector2 curPos)
    {
        // Only slots holding a tile count. Their order follows the rack's children.
        List<TileRackSlot> usedRackSlots = new List<TileRackSlot>();
        int jointTileSlotID = -1;
        int inCurrentTileSlotID = -1;
        int emptyCornerTileSlotID = -1;

        int trackRackSlotsCount = TileRack.instance.TileRackParent.childCount;
        //Store all slots with a tile
        for (int i = 0; i < trackRackSlotsCount; i++)
        {
            TileRackSlot tileRackSlot = TileRack.instance.TileRackParent.GetChild(i).GetComponent<TileRackSlot>();
            if (tileRackSlot.UiTile != null && !tileRackSlot.IsEmpty)
            {
                usedRackSlots.Add(tileRackSlot);
            }
        }

        if (jointTileSlotID == -1)
        {
            if (inCurrentTileSlotID == -1)
            {
                if (usedRackSlots.Count == 0)
                {
                    jointTileSlotID = 0;
                }
                else if (usedRackSlots[usedRackSlots.Count - 1].transform.position.x < curPos.x)
                {
                    jointTileSlotID = usedRackSlots[usedRackSlots.Count - 1].transform.GetSiblingIndex() + 1;
                }
                else if (usedRackSlots[0].transform.position.x > curPos.x)
                {
                    jointTileSlotID = 0;
                }
                else
                {
                    jointTileSlotID = 0;
                }
            }
        }

        // A slot is enabled and the first empty one is taken as the shifting target. GetEmptySlot
        // is assumed to return that newly enabled slot, since the result is used without a null
        // check.
        TileRack.instance.EnableOtherSlot();
        TileRackSlot trackSlot = TileRack.instance.GetEmptySlot();
        targetRackSlotForShifting = trackSlot;
        trackSlot.transform.SetSiblingIndex(jointTileSlotID);

        //for shifting right
        SetCurrentTileRack(this, trackSlot); //Reference of current rack slot in ui tile
    }

    /// <summary>
    /// Keep track of the tile in current slot
    /// </summary>
    protected void SetCurrentTileRack(BaseUITile uitile, TileRackSlot tr)
    {
        uitile._tileRackSlot = tr;
    }

    #endregion

    #region Animation functions

    /// <summary>
    /// Alpha is set to zero straight away, so the tile stays hidden until the fade inside the
    /// sequence reaches its delay.
    /// </summary>
    public void FadeInForFlyAnim(Sequence sequence, float delay)
    {
        _canvasGroup.alpha = 0;
        sequence.Insert(delay, _canvasGroup.DOFade(1, TILE_FLY_IN_TIME));
    }

    public void HideWithFade(Sequence sequence = null, bool forFlyInAnimation = false)
    {
        float delay = forFlyInAnimation ? TILES_FLY_IN_HIDE_WITH_FADE_DELAY : TILES_HIDE_WITH_FADE_DELAY;
        float fadeTime = forFlyInAnimation ? TILES_FLY_IN_HIDE_WITH_FADE_TIME : TILES_HIDE_WITH_FADE_TIME;

        shine.SetActive(true);
        tileDragAreaParticle.gameObject.SetActive(true);
        // When a sequence is supplied, the tile fades out at 0.2 seconds and its alpha snaps back
        // to 1 at 1.4 seconds, after the burn particle. The object stays active in this case.
        if (sequence != null)
        {
            sequence.Insert(0, shine.transform.DOScale(new Vector3(0.6f, 0.6f, 1), TILE_FLY_IN_TIME).SetDelay(delay));
            sequence.Insert(TILE_FLY_IN_TIME, _canvasGroup.DOFade(0, fadeTime).OnComplete(() =>
            {
                shine.SetActive(false);
            }));
            sequence.Insert(TILE_BURN_PARTICLE_RUNTIME, _canvasGroup.DOFade(1, 0f));
        }
        else
        {
            // Without a sequence, the tile fades and is then deactivated with its alpha restored
            // to 1, whether the fade completes or is killed. This keeps a pooled tile reusable.
            shine.transform.DOScale(new Vector3(0.6f, 0.6f, 1), TILE_FLY_IN_TIME).SetDelay(delay).OnComplete(() =>
            _canvasGroup.DOFade(0, fadeTime).OnKill(() =>
            {
                shine.SetActive(false);
                _canvasGroup.alpha = 1;
                this.gameObject.SetActive(false);
            }).OnComplete(() =>
            {
                shine.SetActive(false);
                _canvasGroup.alpha = 1;
                this.gameObject.SetActive(false);
            }));
        }
    }

    /// <summary>
    /// Set various property of tile chararcter when it is placed in slot
    /// </summary>
    public void GoToUISlot(UISlot slot, bool withAnimation = false, bool init = false)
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
    /// Store the reference of the tile
    /// </summary>
    private void SetUISlot(UISlot uiSlot)
    {
        if (uiSlot != null)
        {
            _uiSlot = uiSlot;
            _uiSlot.SetTileEmptyState(false);
        }
    }

    /// <summary>
    /// Following function is called to set various tile character property once the animation to ui slot is completed
    /// </summary>
    private void OnGoToUISlotComplete(UISlot slot, bool init = false)
    {
        transform.SetParent(slot.transform, false);
        ResetPosition();
        ResetRectTransform();
        // Tiles in UI slots are drawn at 1.11 scale, not at 1.
        transform.localScale = TILE_SIZE_SLOT;

        SetUISlot(slot);

        if (_tileRackSlot != null)
        {
            _tileRackSlot.ResetTileRackSlot();
            _tileRackSlot.ShowSlot(false);
        }

        _tileRackSlot = null;
        _uiSlot.SetUITile(this);

        //Check and disable the other slot
        DisableEmptyRackSlot();

        BaseGameboardScreen.RaiseOnSuccessfullyTilePlacement(true, init);
        GameboardFTUEScreen.RaiseOnTilePlaced();
        GameboardFtueScreenV2.RaiseOnTilePlaced();

        //If scale increase tween havent been completed, need to reset scale
        if (scaleIncreaseInProgress)
        {
            // Cuts a drag-grow tween short and snaps the scale back to the slot size right away.
            tileScaleTween.Kill();
            transform.DOScale(TILE_SIZE_SLOT, 0);
            scaleIncreaseInProgress = false;
        }
    }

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

    private void ResetRectTransform()
    {
        _rectTransform.offsetMax = Constants.VECTOR3_ZERO;
        _rectTransform.offsetMin = Constants.VECTOR3_ZERO;
        _rectTransform.anchorMin = Constants.VECTOR3_ZERO;
        _rectTransform.anchorMax = Constants.VECTOR3_ONE;
    }

    public void ReInitTileChar(string character, string charScore)
    {
        if (!_rectTransformInitialized) {
            _rectTransformInitialized = true;
            _rectTransform = GetComponent<RectTransform>();
        }

        _ch = character;
        letter.text = _ch;

        _scoreValue = charScore;
        score.text = charScore;
    }

    public void ShowAndFadeShine()
    {
        Sequence sequence = DOTween.Sequence();

        WELRERENImage shineImage = shine.GetComponent<WELRERENImage>();
        // The shine becomes visible when the fade starts. On kill, which also runs on completion,
        // the image's alpha goes back to 1 and the shine is hidden, ready for the next time.
        sequence.Insert(0, shineImage.DOFade(0, SHINE_FADE_TIME).OnStart(() =>
        {
            shine.SetActive(true);
        }).OnKill(() =>
        {
            shineImage.DOFade(1, 0);
            shine.SetActive(false);
        }));

        sequence.WaitForCompletion();
    }

    public void ScaleForTileLoadAnim(Sequence sequence, float delay)
    {
        transform.localScale = TILE_LOAD_ANIM_START_SIZE;
        sequence.Insert(delay, transform.DOScale(TILE_SIZE_SLOT, 0.2f));
    }

    public void Shake()
    {
        tileShakeAnimationInProgress = true;

        //Store intial value
        Vector2 savedPivot = _rectTransform.pivot;

        //Set pivot in center bottom of tile for 
        SetPivotForShake(new Vector2(savedPivot.x, 1));

        //Shake tile
        tileShakeTween = _rectTransform.DOPunchRotation(new Vector3(0, 0, TILE_SHAKE_AFTER_FLY_IN_ROT), TILE_SHAKE_AFTER_FLY_IN_DURATION, 5, TILE_SHAKE_AFTER_FLY_IN_DURATION).SetEase(Ease.InOutCubic).OnKill(() =>
        {
            //Reset pivot to its original place
            SetPivotForShake(savedPivot);
            _rectTransform.localPosition = Vector2.zero;
        });
    }

    /// <summary>
    /// Moves the pivot without moving the tile on screen. The pivot change is turned into a local
    /// offset, scaled by the rect size and converted to world space, then the position is shifted
    /// by that amount. For a 100x100 rect, moving the pivot from (0.5, 0.5) to (0.5, 1) shifts the
    /// position up by 50 local units.
    /// </summary>
    private void SetPivotForShake(Vector2 pivot)
    {
        Vector2 offset = pivot - _rectTransform.pivot;
        offset.Scale(_rectTransform.rect.size);
        Vector3 worldPosition = _rectTransform.position + _rectTransform.TransformVector(offset);

        _rectTransform.pivot = pivot;
        _rectTransform.position = worldPosition;
    }

    /// <summary>
    /// With resetPosToUISlot, _uiSlot must be set. The tile may be partway through the hand
    /// movement when it is snapped back.
    /// </summary>
    public void CheckAndHideHandAnimation(bool resetPosToUISlot = false)
    {
        //If hand tween is running, then kill the tween and hide the hand animation
        if (_isShowingHandAnimation)
        {
            _dragTween?.Kill();
            _handSequence?.Kill();

            if (resetPosToUISlot)
            {
                transform.position = _uiSlot.transform.position;
            }
        }
    }

    private void DisableEmptyRackSlot()
    {
        TileRackSlot trackSlot = TileRack.instance.GetEmptySlot();
        if (trackSlot != null)
        {
            trackSlot.ShowSlot(false);
        }
    }

    /// <summary>
    /// Show the hand animation on this tile, till the tile is not dragged
    /// </summary>
    public void ShowHandAnimationOnThisTile(GameObject hand, Vector3 pointAt, float showPathAfter = -1, Image path = null, System.Action onKill = null)
    {
        // No hint is shown while the player is dragging.
        if (tileDragInProgress)
            return;

        hand.SetActive(true);
        hand.transform.position = transform.position;

        _isShowingHandAnimation = true;

        // The tile moves 75 units and the hand 80 units in the direction of the target. Both go
        // back and forth with yoyo loops, in practice without end.
        Vector3 dir = (pointAt - transform.position).normalized;
        Vector3 toPosTile = dir * 75f;
        Vector3 toPosHand = dir * 80f;

        _dragTween = transform.DOMove(transform.position + toPosTile, TILE_HAND_ANIMATION_LOOP_DURATION).SetLoops(int.MaxValue, LoopType.Yoyo).SetEase(handAnimationCurve);

        _handSequence = DOTween.Sequence();
        _handSequence.Insert(0, hand.transform.DOMove(hand.transform.position + toPosHand, TILE_HAND_ANIMATION_LOOP_DURATION).SetLoops(int.MaxValue, LoopType.Yoyo).SetEase(handAnimationCurve));
        _handSequence.Insert(0, hand.transform.DOScale(TILE_HAND_ANIMATION_SIZE, TILE_HAND_ANIMATION_LOOP_DURATION).SetLoops(int.MaxValue, LoopType.Yoyo).SetEase(handAnimationCurve));

        // A negative showPathAfter means there is no path phase, so the hand only loops until it
        // is killed.
        if (showPathAfter >= 0)
        {
            if (path == null)
            {
                _handSequence.OnKill(() =>
                {
                    _isShowingHandAnimation = false;
                    hand.SetActive(false);

                    onKill?.Invoke();
                });
            }
            else
            {
                //In case of path animation, set parent/set path directly under this tile , set position as tile position and re-parent accordingly
                Transform originalParent = path.transform.parent;
                // The path is placed one tile height along the tile's up direction and put first
                // under the UI slot, so it is drawn behind the tile. Its original parent is
                // restored on kill.
                path.transform.position = _rectTransform.position + _rectTransform.up * _rectTransform.rect.height;
                path.transform.SetParent(UiSlot.transform);
                path.transform.SetAsFirstSibling();
                path.fillAmount = 0;

                path.gameObject.SetActive(true);

                _handSequence.Insert(showPathAfter, transform.DOScale(TILE_PATH_ANIMATION_SIZE, 0.2f).OnStart(() =>
                {
                    // When the path phase starts, the tile's back-and-forth movement stops and the
                    // tile snaps back to its slot before it grows.
                    if (_isShowingHandAnimation)
                    {
                        _dragTween.Kill(false);
                        transform.position = UiSlot.transform.position;
                    }
                }).OnComplete(() =>
                {
                    path.DOFillAmount(1, 0.2f);
                }));

                _handSequence.OnKill(() =>
                {
                    hand.SetActive(false);
                    path.gameObject.SetActive(false);
                    _isShowingHandAnimation = false;

                    path.transform.SetParent(originalParent);

                    onKill?.Invoke();
                });
            }
        }
        else
        {
            _handSequence.OnKill(() =>
            {
                _isShowingHandAnimation = false;
                hand.SetActive(false);

                onKill?.Invoke();
            });
        }
    }

    private static readonly Vector3 SCORE_SCALE = new Vector3(2, 2, 1);

    public void PlayScoreAnimation(Sequence animationSequence, float position, int finalScore)
    {
        // Both tweens start at the same point in the sequence. The text changes to the final score
        // when the grow finishes, and the shrink waits 0.25 seconds, so it begins after the grow.
        animationSequence.Insert(position, score.transform.DOScale(SCORE_SCALE, SCORE_SCALE_DURATION).OnComplete(() => score.text = finalScore.ToString()));
        animationSequence.Insert(position, score.transform.DOScale(Vector3.one, SCORE_SCALE_DURATION).SetDelay(SCORE_SCALE_DOWN_DELAY));
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Recall()
    {
        GoToUISlot(_uiSlot, true);
    }

    /// <summary>
    /// Applies the letter multiplier first, then the word multiplier, so both stack: a 3-point
    /// letter on a TL slot inside a DW word scores 3 * 3 * 2 = 18. Any other multiplier value
    /// leaves the score unchanged.
    /// </summary>
    public static int GetFinalTileScore(int initialScore, ScoreMultiplier slotMultiplier, ScoreMultiplier wordMultiplier)
    {
        int score = initialScore;
        //Calculate slot multiplier
        if (slotMultiplier == ScoreMultiplier.DL)
        {
            score *= 2;
        }
        else if (slotMultiplier == ScoreMultiplier.TL)
        {
            score *= 3;
        }

        //Calculate word multiplier
        if (wordMultiplier == ScoreMultiplier.DW)
        {
            score *= 2;
        }
        else if (wordMultiplier == ScoreMultiplier.TW)
        {
            score *= 3;
        }

        return score;
    }

    #endregion

    /// <summary>
    /// A disabled tile must not leave tweens running. Kill(true) completes the shake first, so its
    /// kill callback restores the pivot.
    /// </summary>
    private void OnDisable()
    {
        CheckAndHideHandAnimation();
        if (tileShakeAnimationInProgress)
        {
            // The shake flag is never cleared when the tween completes normally, so this can kill
            // a tween that has already finished.
            tileShakeTween.Kill(true);
            tileShakeTween = null;
            tileShakeAnimationInProgress = false;
        }
    }
}
