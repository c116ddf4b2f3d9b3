/*
 * Holds one rack slot's index and tile and keeps TileRack.instance in step: Init registers the
 * slot, and showing or hiding it adds or removes its index in the active set.
 */
using UnityEngine;

public class TileRackSlot : MonoBehaviour
{
    private BaseUITile _uiTile;
    private bool isEmpty = false;
    private int index = -1;
    
    public bool IsEmpty => isEmpty;
    public BaseUITile UiTile => _uiTile;
    public int Index => index;

    public void Init(int index, bool showSlot = false)
    {
        isEmpty = true;
        _uiTile = null;
        this.index = index;
        ShowSlot(showSlot);
        // Needs TileRack.instance to be set first.
        TileRack.instance.RegisterTileRackSlot(this);
    }

    public void SetUITile(BaseUITile uiTile)
    {
        // A null tile is ignored and the slot keeps its state.
        if (uiTile != null)
        {
            _uiTile = uiTile;
            isEmpty = false;
        }
    }

    public void ShowSlot(bool showSlot)
    {
        this.gameObject.SetActive(showSlot);
        if (showSlot)
        {
            TileRack.instance.AddToActiveSlots(this);
        }
        else
        {
            TileRack.instance.RemoveFromActiveSlots(this);
            // Hidden slots move to the end so sibling-order scans meet shown slots first.
            this.gameObject.transform.SetAsLastSibling();
            ResetTileRackSlot();
        }
    }

    public void ResetTileRackSlot()
    {
        isEmpty = true;
        _uiTile = null;
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public bool IsSlotEmpty()
    {
        return (isEmpty && _uiTile == null);
    }
}
