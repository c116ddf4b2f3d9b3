/*
 * Manages rack slots that are children of _tileRackParent and exposes a static instance that
 * TileRackSlot uses to register itself and report when it is shown or hidden. The child scans walk
 * sibling order and read each child's TileRackSlot component, so sibling order decides which slot
 * a search returns. activeTileRackSlots holds the indices of shown slots, and tileRackRegistery
 * maps each index to its slot. Awake must run before any slot's Init, because the collections are
 * created there.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileRack : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private Transform _tileRackParent;

    private HashSet<int> activeTileRackSlots;
    private Dictionary<int, TileRackSlot> tileRackRegistery;
    
    /// <summary>
    /// Set in Awake, so the last TileRack to wake is the one slots report to.
    /// </summary>
    public static TileRack instance;

    public HashSet<int> ActiveTileRackSlots => activeTileRackSlots;
    public Dictionary<int, TileRackSlot> TileRackRegistery => tileRackRegistery;
    public Transform TileRackParent => _tileRackParent;

    private void Awake()
    {
        instance = this;
        activeTileRackSlots = new HashSet<int>();
        tileRackRegistery = new Dictionary<int, TileRackSlot>();
    }

    /// <summary>
    /// Returns the first child in sibling order that is empty, active and holds no tile, or null
    /// when none does.
    /// </summary>
    public TileRackSlot GetEmptySlot()
    {
        var childCount = _tileRackParent.childCount;
        for (int index = 0; index < childCount; index++)
        {
            var tileRackSlot = _tileRackParent.GetChild(index).GetComponent<TileRackSlot>();
            if(tileRackSlot.IsEmpty && tileRackSlot.gameObject.activeSelf && tileRackSlot.UiTile == null)
                return tileRackSlot;
        }

        return null;
    }

    /// <summary>
    /// Finds the first empty hidden child, optionally moves it to siblingIndex, and shows it, which
    /// adds its index to the active set.
    /// </summary>
    public void EnableOtherSlot(int siblingIndex = -1)
    {
        TileRackSlot slot = null;
        var childCount = _tileRackParent.childCount;
        for (int index = 0; index < childCount; index++)
        {
            slot = _tileRackParent.GetChild(index).GetComponent<TileRackSlot>();
            // If nothing matches, nothing is shown or moved.
            if (slot.IsEmpty && !slot.gameObject.activeSelf)
                break;
        }

        // Covers a parent with no children, where slot stays null, and a loop that ends on a
        // non-matching last child.
        if (slot == null || !slot.IsEmpty || slot.gameObject.activeSelf)
            return;

        // The default of -1 leaves the slot at its current sibling position.
        if(siblingIndex != -1)
            slot.transform.SetSiblingIndex(siblingIndex);
        
        slot.ShowSlot(true);
    }

    public void AddToActiveSlots(TileRackSlot slot)
    {
        // The set ignores a duplicate index, and removing an absent index does nothing.
        activeTileRackSlots.Add(slot.Index);
    }

    public void RemoveFromActiveSlots(TileRackSlot slot)
    {
        activeTileRackSlots.Remove(slot.Index);
    }

    public void RegisterTileRackSlot(TileRackSlot slot)
    {
        // A slot with an already registered index replaces the earlier entry.
        tileRackRegistery[slot.Index] = slot;
    }

    public void Recall()
    {
        // ShowSlot(false) removes indices from activeTileRackSlots, and changing a HashSet while
        // enumerating it throws, so the loop walks a copy.
        var slotIndicies = new List<int>(activeTileRackSlots);
        foreach (var slotIndex in slotIndicies)
        {
            // Throws if the index was never registered.
            var slot = tileRackRegistery[slotIndex];
            if (slot.UiTile != null)
            {
                slot.UiTile.Recall();
            }
            else
            {
                slot.ShowSlot(false);   
            }
        }
    }

    /// <summary>
    /// Get index of the specific tilerackslot in Tilerack
    /// </summary>
    /// <returns></returns>
    public int GetChildIndex(TileRackSlot tileRackSlot)
    {
        // Matches by Index rather than by reference and returns -1 when no child matches.
        var childCount = _tileRackParent.childCount;
        for (int index = 0; index < childCount; index++)
        {
            var slot = _tileRackParent.GetChild(index).GetComponent<TileRackSlot>();
            if(slot.Index == tileRackSlot.Index)
                return index;
        }

        return -1;
    }

    public void EnableAndMoveSlotPostion(bool positiveDirection)
    {
        // GetEmptySlot may return an earlier active empty slot instead of the one just shown.
        EnableOtherSlot();
        // emptySlot is null when no active empty slot exists, and then there is nothing to move.
        var emptySlot = GetEmptySlot();
        if (emptySlot == null)
            return;
        if (positiveDirection)
        {
            emptySlot.transform.SetAsFirstSibling();
        }
        else
        {
            emptySlot.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Get all the tilerackslots of tilerack, irrespective of using or empty slot.
    /// </summary>
    /// <returns></returns>
    public List<TileRackSlot> GetAllTileRackSlots()
    {
        // Hidden children are included.
        var childCount = _tileRackParent.childCount;
        var destList = new List<TileRackSlot>();
        for (int index = 0; index < childCount; index++)
        {
            var slot = _tileRackParent.GetChild(index).GetComponent<TileRackSlot>();
            destList.Add(slot);
        }

        return destList;
    }

    public List<TileRackSlot> GetActiveTileRackSlots()
    {
        var childCount = _tileRackParent.childCount;
        var destList = new List<TileRackSlot>();
        for (int index = 0; index < childCount; index++)
        {
            var slot = _tileRackParent.GetChild(index).GetComponent<TileRackSlot>();
            // Here "active" means holding a tile, which differs from the shown-slot set in
            // ActiveTileRackSlots.
            if(slot.UiTile != null && !slot.IsEmpty)
                destList.Add(slot);
        }
        
        return destList;
    }
}
