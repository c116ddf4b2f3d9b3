/*
 * Holds the rack of tile slots under one parent Transform and acts as a static singleton that the
 * slots reach through instance. It keeps two indexes keyed by slot Index. The registry maps each
 * Index to its slot and is filled when a slot calls Init. The active set holds the slots currently
 * shown and is kept up to date by ShowSlot. Lookups for empty or filled slots walk the parent's
 * children in sibling order, so the visible order of the rack decides which slot is found first
 * and the order of letters in GetActiveWord.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class DbhTileRack : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; slots call it from Init and ShowSlot, so this Awake must run before any
    /// slot is initialised.
    /// </summary>
    public static DbhTileRack instance;
    #region SerializedFields

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private Transform _dbhTileRackParent;

    #endregion
    
    #region Private Fields

    /// <summary>
    /// Indexes of shown slots, added and removed by DbhTileRackSlot.ShowSlot.
    /// </summary>
    private HashSet<int> _activeDbhTileRackSlots;
    /// <summary>
    /// Maps Index to slot; a later slot with the same Index replaces the earlier one.
    /// </summary>
    private Dictionary<int, DbhTileRackSlot> _dbhTileRackRegistery;
    #endregion
    
    #region Public Properties

    public HashSet<int> ActiveDbhTileRackSlots
    {
        get { return _activeDbhTileRackSlots; }
    }

    public Dictionary<int, DbhTileRackSlot> TileRackRegistery
    {
        get { return _dbhTileRackRegistery; }
    }

    public Transform DbhTileRackParent
    {
        get { return  _dbhTileRackParent; }
    }
    #endregion 
    
    #region Unity Functions

    private void Awake()
    {
        instance = this;
        _activeDbhTileRackSlots = new HashSet<int>();
        _dbhTileRackRegistery = new Dictionary<int, DbhTileRackSlot>();
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// Get first empty slot from rack
    /// </summary>
    public DbhTileRackSlot GetEmptySlot()
    {
        int childCount = _dbhTileRackParent.childCount;
        for (int i = 0; i < childCount; i++)
        {
            DbhTileRackSlot dbhTileSlot = _dbhTileRackParent.GetChild(i).GetComponent<DbhTileRackSlot>();
            // A slot qualifies only if it is flagged empty, its GameObject is active and it holds
            // no tile; the method returns null when none does or the parent has no children.
            if (dbhTileSlot.IsEmpty && dbhTileSlot.gameObject.activeSelf && dbhTileSlot.DbhUITile == null)
            {
                return dbhTileSlot;
            }
        }

        return null;
    }

    /// <summary>
    /// Show up empty slot in rack
    /// </summary>
    public void EnableOtherSlot(int siblingIndex = -1)
    {
        DbhTileRackSlot dbhTileSlot = null;
        int childCount = _dbhTileRackParent.childCount;
        for (int i = 0; i < childCount; i++)
        {
            dbhTileSlot = _dbhTileRackParent.GetChild(i).GetComponent<DbhTileRackSlot>();
            // Finds the first hidden empty slot; if none matches, nothing is shown.
            if (dbhTileSlot.IsEmpty && !dbhTileSlot.gameObject.activeSelf)
            {
                break;
            }
        }
        
        // When nothing matched, the loop leaves the last child in the variable, so the condition
        // is tested again before showing anything.
        if (dbhTileSlot != null && dbhTileSlot.IsEmpty && !dbhTileSlot.gameObject.activeSelf)
        {
            if (siblingIndex != -1)
            {
                // Moves the slot to the given sibling position before it is shown; -1 keeps its
                // current place, which is last for slots hidden through ShowSlot.
                dbhTileSlot.transform.SetSiblingIndex(siblingIndex);
            }
            dbhTileSlot.ShowSlot(true);
        }
    }

    /// <summary>
    /// Add slot to active slots
    /// </summary>
    public void AddToActiveSlots(DbhTileRackSlot slot)
    {
        _activeDbhTileRackSlots.Add(slot.Index);
    }

    /// <summary>
    /// Remove slot from active slots
    /// </summary>
    public void RemoveFromActiveSlots(DbhTileRackSlot slot)
    {
        _activeDbhTileRackSlots.Remove(slot.Index);
    }

    public void RegisterTileRackSlot(DbhTileRackSlot slot)
    {
        _dbhTileRackRegistery[slot.Index] = slot;
    }
    /// <summary>
    /// Recall DBH Tiles from active slots
    /// </summary>
    public void Recall()
    {
        // Iterates over a copy because ShowSlot(false) removes entries from the active set during
        // the loop.
        var slotsQueue = new List<int>(_activeDbhTileRackSlots);
        foreach (var item in slotsQueue)
        {
            // Every active index must be in the registry, or this lookup throws
            // KeyNotFoundException.
            var tileSlot = _dbhTileRackRegistery[item];
            if (tileSlot.DbhUITile != null)
            {
                // Slots holding a tile hand the recall to the tile; empty slots are hidden
                // directly.
                tileSlot.DbhUITile.Recall(true);
            }
            else
            {
                tileSlot.ShowSlot(false);
            }
        }
    }

    
    public int GetChildIndex(DbhTileRackSlot tileRackSlot)
    {
        int childCount = _dbhTileRackParent.childCount;
        for (int i = 0; i < childCount; i++)
        {
            DbhTileRackSlot dbhTileSlot = _dbhTileRackParent.GetChild(i).GetComponent<DbhTileRackSlot>();
            // Matches by Index, not by reference; -1 means no child has that Index.
            if (dbhTileSlot.Index == tileRackSlot.Index)
            {
                return i;
            }
        }
        return -1;
    }

    public void EnableAndMoveSlotPostion(bool positiveDirection)
    {
        EnableOtherSlot();
        // Does nothing if no enabled empty slot exists afterwards.
        var emptySlot = GetEmptySlot();
        if (emptySlot == null)
        {
            return;
        }
        // Moves the first enabled empty slot to the front when true and to the end otherwise; this
        // may not be the slot that was just enabled.
        if (positiveDirection)
        {
            emptySlot.transform.SetAsFirstSibling();
        }
        else
        {
            emptySlot.transform.SetAsLastSibling();
        }
    }
    
    public List<DbhTileRackSlot> GetAllTileRackSlots()
    {
        int childCount = _dbhTileRackParent.childCount;
        List<DbhTileRackSlot> result = new List<DbhTileRackSlot>();
        for (int i = 0; i < childCount; i++)
        {
            DbhTileRackSlot dbhTileSlot = _dbhTileRackParent.GetChild(i).GetComponent<DbhTileRackSlot>();
            result.Add(dbhTileSlot);
        }

        return result;
    }
    
    public List<DbhTileRackSlot> GetActiveTileRackSlots()
    {
        int childCount = _dbhTileRackParent.childCount;
        List<DbhTileRackSlot> result = new List<DbhTileRackSlot>();
        for (int i = 0; i < childCount; i++)
        {
            DbhTileRackSlot dbhTileSlot = _dbhTileRackParent.GetChild(i).GetComponent<DbhTileRackSlot>();
            // Hidden slots are included if they still hold a tile, because the active flag is not
            // checked.
            if (dbhTileSlot.DbhUITile != null && !dbhTileSlot.IsEmpty)
            {
                result.Add(dbhTileSlot);
            }
        }

        return result;
    }

    public string GetActiveWord()
    {
        StringBuilder sb = new StringBuilder();
        List<DbhTileRackSlot> dbhTileRacksSlots = new List<DbhTileRackSlot>(GetActiveTileRackSlots());
        int count = dbhTileRacksSlots.Count;
        for(int i = 0; i < count; i++)
        {
            if(dbhTileRacksSlots[i].DbhUITile != null && !dbhTileRacksSlots[i].IsEmpty)
            {
                // Letters are joined in sibling order, so tiles C, A, T from left to right give
                // "CAT"; a rack with no filled slots gives an empty string.
                sb.Append(dbhTileRacksSlots[i].DbhUITile.Ch);
            }
        }

        return sb.ToString();
    }
    #endregion
}
