/*
 * Tracks one rack slot's Index, its tile and an empty flag, and keeps the rack's active set and
 * registry in step with the slot's visibility. Hiding a slot through ShowSlot also clears its tile
 * and sends it to the end of the rack, while Hide only deactivates the GameObject.
 */
using System;
using UnityEngine;

public class DbhTileRackSlot : MonoBehaviour
{
    #region Private Fields
    private bool isEmpty = false;
    private int index = -1;
    private DbhUITile _dbhUITile;
    #endregion
    
    #region Public Properties
    public bool IsEmpty
    {
        get { return isEmpty; }
    }

    public DbhUITile DbhUITile
    {
        get { return _dbhUITile; }
    }

    public int Index
    {
        get { return index; }
    }
    #endregion
    
    #region Public Functions

    public void Init(int index, bool showSlot = false)
    {
        isEmpty = true;
        _dbhUITile = null;
        this.index = index;
        ShowSlot(showSlot);
        // Registration happens after ShowSlot, so a slot shown here enters the active set before
        // the registry holds it.
        DbhTileRack.instance.RegisterTileRackSlot(this);
    }

    public void SetUITile(DbhUITile dbhUITile)
    {
        // A null tile is ignored and leaves the slot's state as it was.
        if (dbhUITile != null)
        {
            _dbhUITile = dbhUITile;
            isEmpty = false;
        }
    }

    public void ShowSlot(bool showSlot)
    {
        gameObject.SetActive(showSlot);
        if (showSlot)
        {
            DbhTileRack.instance.AddToActiveSlots(this);
        }
        else
        {
            DbhTileRack.instance.RemoveFromActiveSlots(this);
            gameObject.transform.SetAsLastSibling();
            ResetTileRackSlot();
        }
    }

    public void ResetTileRackSlot()
    {
        isEmpty = true;
        _dbhUITile = null;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public bool IsSlotEmpty()
    {
        // True only when the flag is set and no tile is held.
        return isEmpty && _dbhUITile == null;
    }
    #endregion
}
