/*
 * Holds a tile reference and an empty flag for one UI slot, along with a serialized move factor
 * exposed for tile load animations.
 */
using UnityEngine;

public class UISlot : MonoBehaviour
{
    private bool isEmpty = false;
    private BaseUITile _uiTile;
    
    [SerializeField] private Vector2 tileLoadAnimationMoveFactor;

    public Vector2 TileLoadAnimationMoveFactor =>  tileLoadAnimationMoveFactor;
    public BaseUITile UiTile => _uiTile;
    public bool IsEmpty => isEmpty;

    public void Init(BaseUITile uiTile)
    {
        _uiTile = uiTile;
        // The slot counts as empty when its tile already sits in a rack slot.
        isEmpty = (_uiTile.TileRackSlot != null);
        this.gameObject.SetActive(true);
    }

    public void SetTileEmptyState(bool isEmpty)
    {
        this.isEmpty = isEmpty;
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void SetUITile(BaseUITile uiTile)
    {
        this._uiTile = uiTile;
    }
}
