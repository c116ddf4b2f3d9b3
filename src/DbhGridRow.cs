/*
 * Presents one row of the board: a set of letter slots, a score slot and a touch area sized to the
 * row. Init stores the row's data, activates only as many slots as the row shows, widens the touch
 * receiver to match and binds the score slot to the row index. After that, ShowWord,
 * ShowHintOnGrid and PlayWord fill the slots with plain letters, hint letters or pooled tile
 * objects. Tiles spawned by PlayWord are tracked in _dbhBoardTiles and handed back to the board
 * screen's pool when the row is disabled. A tap on the row is re-raised as a static event carrying
 * the row's word.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DbhGridRow : MonoBehaviour
{
    #region PRIVATE VARIABLES

    /// <summary>
    /// Set by Init or UpdateGridRowData; every other method reads the slot count, multipliers, word
    /// and row index from it, so Init must run first.
    /// </summary>
    private DbhGridRowData _dbhGridRowData;

    /// <summary>
    /// Tiles this row has placed through PlayWord; the same list instance is reused across Init
    /// calls and only cleared.
    /// </summary>
    private List<DbhBoardTile> _dbhBoardTiles;

    #endregion

    #region GETTER FUNCTIONS

    public DbhGridRowData DbhGridRowData => _dbhGridRowData;
    
    public DbhBoardSlot[] DbhBoardSlots => _dbhBoardSlots;

    public DbhScoreSlot DbhScoreSlot => _dbhScoreSlot;

    public List<DbhBoardTile> DbhBoardTiles => _dbhBoardTiles;

    #endregion

    #region GAMEOBJECT REFERENCES

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private DbhBoardSlot[] _dbhBoardSlots;
    [SerializeField] private DbhScoreSlot _dbhScoreSlot;
    [SerializeField] private RectTransform _touchReceiver;
    [SerializeField] private GridRowTouchReceiver _gridRowTouchReceiver;
    /// <summary>
    /// Width of one tile and the gap after it, in UI units, used to size the touch area: five slots
    /// give 5 × 84 + 5 × 10 = 470.
    /// </summary>
    private const float BOARD_TILE_WIDTH = 84f;
    private const float BOARD_TILE_SPACING = 10f;
    private Image _bingoBingoOutline;
    
    #endregion

    private static GameObject _dictionaryFtueOutline;
    private static List<BoardTile> _dictionaryFtueBoardTiles;

    #region STATIC FUNCTIONS
    /// <summary>
    /// Static, so all rows share one subscriber list; listeners receive the tapped row's word, not
    /// the row itself.
    /// </summary>
    public static Action<string> OnDbhGridRowTouched;
    
    private static void RaiseOnDbhGridRowTouched(string word)
    {
        OnDbhGridRowTouched?.Invoke(word);
    }

    #endregion

    #region INITIAL FUNCTIONS
    public void Init(DbhGridRowData dbhRowData, bool isScoreSlotEmpty = false)
    {
        _dbhGridRowData = dbhRowData;
        if (_dbhBoardTiles == null)
        {
            _dbhBoardTiles = new List<DbhBoardTile>();
        }
        else
        {
            _dbhBoardTiles.Clear();
        }
        InitUI();
        SetupTouchReceiver();
        InitScoreSlotButton();
    }

    /// <summary>
    /// Slots with an index below noOfSlotsToBeShown are shown and given the matching multiplier
    /// entry; the rest are hidden. With 7 slots and a 5-letter row, slots 0–4 are active and 5–6
    /// hidden, and scoreMultiplierPosData must hold at least 5 entries.
    /// </summary>
    private void InitUI()
    {
        for (var i = 0; i < _dbhBoardSlots.Length; i++)
        {
            if(i < _dbhGridRowData.noOfSlotsToBeShown)
            {
                _dbhBoardSlots[i].gameObject.SetActive(true);
                _dbhBoardSlots[i].Init(_dbhGridRowData.scoreMultiplierPosData[i]);
            }
            else
            {
                _dbhBoardSlots[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Swaps the data without refreshing the slots or the touch area; only later calls see the new
    /// values.
    /// </summary>
    public void UpdateGridRowData(DbhGridRowData dbhGridRowData)
    {
        _dbhGridRowData = dbhGridRowData;
    }
    
    #endregion
    
    public void ShowWord(string word)
    {
        // A word whose length differs from the visible slot count is ignored entirely, so no slot
        // is partly filled and the score slot stays off.
        if (word.Length != _dbhGridRowData.noOfSlotsToBeShown)
        {
            return;
        }

        for (var i = 0; i < word.Length; i++)
        {
            _dbhBoardSlots[i].ShowLetter(word[i].ToString(), false, false);
        }

        ShowScoreSlot();
    }

    private void ShowScoreSlot()
    {
        _dbhScoreSlot.EnableScoreSlot(_dbhGridRowData.rowIndex);
    }

    public void Reset(bool withAnimation = false)
    {
        for (var i = 0; i < _dbhBoardSlots.Length; i++)
        {
            _dbhBoardSlots[i].Reset();
            _dbhScoreSlot.Reset(false);
        }
    }

    /// <summary>
    /// The letter index also picks the slot, so the word must be no longer than the slot array.
    /// </summary>
    public void PlayWord(GameObject prefabToSpawn)
    {
        var wordToSpawn = _dbhGridRowData.word;
        if (string.IsNullOrEmpty(wordToSpawn))
        {
            return;
        }
        
        for (var i = 0; i < wordToSpawn.Length; i++)
        {
            var parentTransform = _dbhBoardSlots[i].ParentForUITile;
            // Takes a tile from the shared pool first and instantiates the given prefab only when
            // the pool returns null.
            var boardTile = DbhGameboardScreen.DbhBoardTileObjectPool.Get();
            if (boardTile == null)
            {
                boardTile = Instantiate(prefabToSpawn);
            }
            
            boardTile.transform.SetParent(parentTransform);
            // SetParent keeps world scale by default, which can change the local scale, so it is
            // set back to one to match the slot.
            boardTile.transform.localScale = Constants.VECTOR3_ONE;
            
            var tile = boardTile.GetComponent<DbhBoardTile>();
            // Every spawned tile gets no score multiplier, whatever multiplier its slot has.
            tile.Init(wordToSpawn[i].ToString(), ScoreMultiplier.NONE);
            _dbhBoardTiles.Add(tile);
        }
    }

    public void OnRowTouched()
    {
        RaiseOnDbhGridRowTouched(this._dbhGridRowData.word);
    }
    
    private void SetupTouchReceiver()
    {
        if (_gridRowTouchReceiver != null)
        {
            _gridRowTouchReceiver.OnTouchReceiverClicked += OnRowTouched;
            // Width is count × (tile width + spacing); only the x size changes and the existing
            // height is kept.
            float width = (this._dbhGridRowData.noOfSlotsToBeShown * BOARD_TILE_WIDTH) + (this._dbhGridRowData.noOfSlotsToBeShown * BOARD_TILE_SPACING);
            _touchReceiver.sizeDelta = new Vector2(width, _touchReceiver.sizeDelta.y);
        }
    }

    /// <summary>
    /// hintIndex indexes both the word and the slot array, so it must be in range for both;
    /// ShowLetter gets true where ShowWord passes false, plus whether the hint button triggered it.
    /// </summary>
    public void ShowHintOnGrid(string word, int hintIndex, bool fromHintButton = false)
    {
        _dbhBoardSlots[hintIndex].ShowLetter(word[hintIndex].ToString(), true, fromHintButton);
    }

    /// <summary>
    /// Gives the tracked tiles back to the board screen's pool before resetting the slots, then
    /// drops the tap subscription made in SetupTouchReceiver.
    /// </summary>
    private void OnDisable()
    {
        DbhGameboardScreen.RaiseDoRegisterDbhBoardTileInPool(_dbhBoardTiles);
        Reset();
        
        if (_gridRowTouchReceiver != null)
        {
            _gridRowTouchReceiver.OnTouchReceiverClicked -= OnRowTouched;
        }
    }

    private void InitScoreSlotButton()
    {
        _dbhScoreSlot.SetScoreSlotRow(_dbhGridRowData.rowIndex);
    }
}
