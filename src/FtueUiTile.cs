/*
 * Specializes BaseUITile for a guided tutorial. Pointer and drag input pass only when two flags
 * are true: a static one shared by every instance and a per-tile one. Each accepted click or drag
 * start first raises OnInteractedWithTile and then runs the base handler. When a tile lands in a
 * rack slot, it locks itself and notifies both tutorial screen classes. The class also suppresses
 * pointer-over-tile checks before round 3, moves the empty rack slot just after the occupied ones,
 * and can loop a hand demo using a translucent copy of the tile.
 */
using System;
using DG.Tweening;
using System.Collections;
using ObsaRio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class FtueUiTile : BaseUITile
{
    /// <summary>
    /// Per-tile gate. It becomes false in OnGoToRackSlotComplete, so a placed tile ignores further
    /// clicks and drags.
    /// </summary>
    private bool _allowSelfMovement = true;
    /// <summary>
    /// Static, so setting it false blocks click and drag handling on every FtueUiTile at once.
    /// </summary>
    private static bool _allowMovement = true;
    public static bool AllowMovement
    {
        get => _allowMovement;
        set => _allowMovement = value;
    }

    /// <summary>
    /// Static label passed to Track.TrackCounter in FireOnPlacedTracking; every tile reads the same
    /// value, so it must be set before the placement it should describe.
    /// </summary>
    private static string _onPlacedTrackP = "";

    public static string OnPlacedTrackP
    {
        get => _onPlacedTrackP;
        set => _onPlacedTrackP = value;
    }

    public void ToggleMovement(bool value)
    {
        _allowSelfMovement = value;
    }

    /// <summary>
    /// Only tints the Image (white for true, gray for false); whether input is accepted is
    /// controlled separately through ToggleMovement and AllowMovement.
    /// </summary>
    public void ToggleUiState(bool value)
    {
        if (value) this.GetComponent<Image>().color = Color.white;
        else this.GetComponent<Image>().color = Color.gray;
    }

    /// <summary>
    /// Copy used only by ShowHandDragAnimation. It is created lazily and destroyed when the hand
    /// sequence is killed; Unity's null comparison on a destroyed object is true, so a later call
    /// instantiates a fresh copy.
    /// </summary>
    private BaseUITile _duplicatTile = null;

    /// <summary>
    /// Shared by all tiles: set true on drag start and during drag, false on drag end and on rack
    /// slot completion.
    /// </summary>
    public static bool IsAnyTileDragging = false;

    public event Action OnInteractedWithTile;
    private void RaiseOnInteractedWithTile()
    {
        OnInteractedWithTile?.Invoke();
    }

    /// <summary>
    /// The event fires before the base click handler, so listeners see the interaction before the
    /// base handling runs.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    {
        if (!_allowMovement) return;
        if (!_allowSelfMovement) return;
        RaiseOnInteractedWithTile();
        base.OnPointerClick(eventData);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (!_allowMovement) return;
        if (!_allowSelfMovement) return;
        RaiseOnInteractedWithTile();
        base.OnBeginDrag(eventData);
        IsAnyTileDragging = true;
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (!_allowMovement) return;
        if (!_allowSelfMovement) return;
        base.OnDrag(eventData);
        IsAnyTileDragging = true;
    }

    /// <summary>
    /// When either gate is closed this returns before touching IsAnyTileDragging, leaving it at
    /// whatever value it had.
    /// </summary>
    public override void OnEndDrag(PointerEventData eventData)
    {
        if (!_allowMovement) return;
        if (!_allowSelfMovement) return;

        base.OnEndDrag(eventData);
        IsAnyTileDragging = false;
    }

    /// <summary>
    /// The tile is locked right after the base completion and before the screens are notified, so
    /// handlers reacting to the placement already see this tile immobile.
    /// </summary>
    public override void OnGoToRackSlotComplete(TileRackSlot tileRackSlot, bool isTileClicked)
    {
        base.OnGoToRackSlotComplete(tileRackSlot, isTileClicked);
        ToggleMovement(false);
        GameboardFTUEScreen.RaiseOnSuccessfulTilePlaced();
        GameboardFtueScreenV2.RaiseOnSuccessfulTilePlaced();
        IsAnyTileDragging = false;
    }

    public override bool CheckIfPointerOverUITile(List<RaycastResult> list)
    {
        // For any round number below 3, no tile is reported under the pointer and the base check
        // is skipped.
        if (OnboardingFtueManager.GetCurrentRoundNumber() < 3) return false;
        return base.CheckIfPointerOverUITile(list);
    }
    

    /// <summary>
    /// Repositions the rack's empty slot to sit right after the last occupied slot. For example,
    /// with occupied slots at child indices 0, 1 and 2, maxSiblingIndex is 3 and the empty slot
    /// moves to index 3; with none occupied it moves to index 0.
    /// </summary>
    public override void CheckAndEnableRackSlot(List<RaycastResult> list, Vector2 curPos)
    {
        List<TileRackSlot> occupiedSlot = new List<TileRackSlot>();
        int count = TileRack.instance.TileRackParent.childCount;
        for (int i = 0; i < count; i++)
        {
            TileRackSlot slot = TileRack.instance.TileRackParent.GetChild(i).GetComponent<TileRackSlot>();
            // A slot counts as occupied only when it has a UiTile and also reports itself not
            // empty.
            if (slot.UiTile != null && !slot.IsEmpty)
            {
                occupiedSlot.Add(slot);
            }
        }

        int maxSiblingIndex = -1;
        if (occupiedSlot.Count == 0)
        {
            maxSiblingIndex = 0;
        }
        else
        {
            // The loop walks children in ascending order, so the last occupied slot is the one
            // with the highest sibling index among them.
            maxSiblingIndex = occupiedSlot[occupiedSlot.Count - 1].transform.GetSiblingIndex() + 1;
        }


        TileRack.instance.EnableOtherSlot();
        var emptySlot = TileRack.instance.GetEmptySlot();
        targetRackSlotForShifting = emptySlot;
        emptySlot.transform.SetSiblingIndex(maxSiblingIndex);
        SetCurrentTileRack(this, emptySlot);
    }

    protected override void FireOnPlacedTracking(bool isTileClicked)
    {
        // The input method is reported as "tap" when isTileClicked is true, otherwise "drag".
        Track.TrackCounter("ftue", OnPlacedTrackP, _scoreValue, Ch, "tile_touched", "", isTileClicked?"tap":"drag", "", "");
    }


    /// <summary>
    /// Returns at once while a drag is in progress. Otherwise it builds a looping sequence on a
    /// hand and a copy of the tile: the hand fades in from 0 to 0.08 s; the hand presses to 0.88
    /// scale while both tiles grow to 1.1 until 0.24 s; the copy and hand travel to pointAt over
    /// 0.5 s; the copy settles to 0.85 by 1.25 s; both fade out from 1.45 s.
    /// </summary>
    public void ShowHandDragAnimation(GameObject hand, Vector3 pointAt, bool showCurvePath, Action onKill = null)
    {
        if (tileDragInProgress) return;
        hand.SetActive(true);
        hand.transform.position = this.transform.position;
        _isShowingHandAnimation = true;
     
        if (_duplicatTile == null)
        {
            // The copy is parented to this tile, so it inherits this tile's hierarchy and canvas.
            GameObject duplicatGO = Instantiate(this.gameObject, transform);
            _duplicatTile = duplicatGO.GetComponent<BaseUITile>();
        }
        else
        {
            _duplicatTile.gameObject.SetActive(true);
        }
     
     
        _duplicatTile.transform.position = this.transform.position;
        _duplicatTile.transform.localScale = this.transform.localScale;
        // The copy neither takes input nor blocks raycasts, so pointer events still reach the real
        // tile under it.
        _duplicatTile._canvasGroup.interactable = false;
        _duplicatTile._canvasGroup.blocksRaycasts = false;
        _duplicatTile._canvasGroup.alpha = 0.8f;
     
        _handSequence = DOTween.Sequence();
     
        // Adds a CanvasGroup when the hand has none, so the hand can be faded.
        if (!hand.TryGetComponent(out CanvasGroup handCanvasGroup))
            handCanvasGroup = hand.AddComponent<CanvasGroup>();
        handCanvasGroup.alpha = 0;
     
        var tileOriginalScale = this.transform.localScale;
        var handOriginalScale = hand.transform.localScale;
     
        // Runs at the start of every loop, snapping the copy and hand back to the tile's current
        // position so each repetition starts from where the tile is now.
        _handSequence.InsertCallback(0, () =>
        {
            _duplicatTile.transform.position = this.transform.position;
            _duplicatTile.transform.localScale = this.transform.localScale;
            _duplicatTile.transform.eulerAngles = Vector3.zero;
            hand.transform.position = this.transform.position;
        });
        _handSequence.Insert(0, handCanvasGroup.DOFade(1f, 0.080f));
     
        _handSequence.Insert(0.080f, hand.transform.DOScale(handOriginalScale * 0.88f, 0.160f));
     
        _handSequence.Insert(0.080f, this.transform.DOScale(tileOriginalScale * 1.1f, 0.160f)
            .OnComplete(() => this.transform.localScale = tileOriginalScale));
     
        _handSequence.Insert(0.080f, _duplicatTile.transform.DOScale(tileOriginalScale * 1.1f, 0.160f));
     
     
        // Held outside the callback so the OnKill handler can stop the running curve coroutines.
        IEnumerator tileCurveAnimation = null;
        IEnumerator handCurveAnimation = null;
        if (showCurvePath)
        {
            // The curve coroutines run outside the sequence's own timing, each taking 0.5 s from
            // the 0.24 s mark.
            _handSequence.InsertCallback(0.24f, () =>
            {
                tileCurveAnimation = AnimationManager.instance.PlayQuadraticCurveAnimation(_duplicatTile.gameObject,
                    this.transform.position, pointAt, 0.5f, true);
                StartCoroutine(tileCurveAnimation);
     
                handCurveAnimation = AnimationManager.instance.PlayQuadraticCurveAnimation(hand,
                    this.transform.position, pointAt, 0.5f, true);
                StartCoroutine(handCurveAnimation);
            });
        }
        else
        {
            _handSequence.Insert(0.24f, _duplicatTile.transform.DOMove(pointAt, 0.5f));
            _handSequence.Insert(0.24f, hand.transform.DOMove(pointAt, 0.5f));
        }
     
     
        _handSequence.Insert(0.75f, _duplicatTile.transform.DOScale(TILE_SHAKE_AFTER_FLY_IN_DURATION, 0.25f));
        _handSequence.Insert(0.75f, hand.transform.DOScale(handOriginalScale, 0.25f));

        _handSequence.Insert(1.0f, _duplicatTile.transform.DOScale(0.85f, 0.25f));
     
        _handSequence.Insert(1.45f, handCanvasGroup.DOFade(0, TILE_FLY_IN_TIME));
     
        _handSequence.Insert(1.45f, _duplicatTile._canvasGroup.DOFade(0, TILE_FLY_IN_TIME));
     
     
        // With int.MaxValue loops the demo effectively repeats until the sequence is killed, which
        // triggers the cleanup below.
        _handSequence.SetLoops(int.MaxValue);
     
        // Restores the hand (hidden, full alpha, original scale), clears the showing flag,
        // destroys the copy, and only then calls the caller's onKill.
        _handSequence.OnKill(() =>
        {
            _isShowingHandAnimation = false;
            if(handCurveAnimation != null)
                StopCoroutine(handCurveAnimation);
            if(tileCurveAnimation != null)
                StopCoroutine(tileCurveAnimation);
            hand.SetActive(false);
            hand.transform.position = this.transform.position;
            handCanvasGroup.alpha = 1;
            _duplicatTile.gameObject.SetActive(false);
            _duplicatTile.transform.rotation = this.transform.rotation;
            hand.transform.localScale = handOriginalScale;
            Destroy(_duplicatTile.gameObject);
            onKill?.Invoke();
        });
    }
}
