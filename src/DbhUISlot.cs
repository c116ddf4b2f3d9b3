/*
 * Board slot that remembers the tile placed on it and an empty flag, and exposes a serialized move
 * factor for the tile load animation.
 */
using UnityEngine;

public class DbhUISlot: MonoBehaviour
{
    #region SerializedFields
    
    private bool isEmpty = false;
    private DbhUITile _dbhUITile;
    [SerializeField] private Vector2 tileLoadAnimationMoveFactor;
    public Vector2 TileLoadAnimationMoveFactor => tileLoadAnimationMoveFactor;

    #endregion

    #region Public Fields

    public DbhUITile DbhUITile => _dbhUITile;

    public bool IsEmpty => isEmpty;

    #endregion

    #region Public Functions

    public void Init(DbhUITile dbhUITile)
    {
        _dbhUITile = dbhUITile;
        // The slot counts as empty when its tile already has a rack slot; a null tile throws
        // NullReferenceException here.
        isEmpty = _dbhUITile.DbhTileRackSlot != null;
        gameObject.SetActive(true);
    }

    public void SetTileEmptyState(bool isEmpty)
    {
        this.isEmpty = isEmpty;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    public void SetUITile(DbhUITile uiTile)
    {
        // Changes only the tile; the empty flag keeps its current value.
        _dbhUITile = uiTile;
    }
    #endregion
}
