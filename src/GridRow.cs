using System;
using System.Collections.Generic;
using DG.Tweening;
using StateMachine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a multiplayer game board: letter slots, a score slot and, with the new leaderboard,
/// a ticket. It keeps the tiles played into it so they go back to the pool when the row goes away.
/// </summary>
public class GridRow : MonoBehaviour
{
    private const float BOARD_TILE_WIDTH = 84f;
    private const float BOARD_TILE_SPACING = 10f;
    private const float BINGO_OUTLINE_FADE_DURATION = 0.2f;

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private BoardSlot[] _boardSlots;
    [SerializeField] private ScoreSlot _scoreSlot;
    [SerializeField] private Image _bingoBingoOutline;
    [SerializeField] private GameboardTicket _gameboardTicket;
    [SerializeField] private GameObject _dictionaryFtueHighlight;
    [SerializeField] private RectTransform _touchReceiver;
    [SerializeField] private GridRowTouchReceiver _gridRowTouchReceiver;

    private GridRowData _gridRowData;
    private List<BoardTile> _gridBoardTiles = new List<BoardTile>();

    /// <summary>
    /// Tickets of the player's rows on the board shown last, by row index.
    /// </summary>
    public static Dictionary<int, GameboardTicket> RowToGameboardTicketMap = new Dictionary<int, GameboardTicket>();

    /// <summary>
    /// Raised with the row's word and whether it is an opponent row when a row is tapped.
    /// </summary>
    public static Action<string, bool> OnGridRowTouched;

    private static void RaiseOnGridRowTouched(string word, bool isOpponentRow)
    {
        OnGridRowTouched?.Invoke(word, isOpponentRow);
    }

    public GridRowData GridRowData => _gridRowData;
    public BoardSlot[] BoardSlots => _boardSlots;
    public ScoreSlot ScoreSlot => _scoreSlot;
    public List<BoardTile> GridBoardTile => _gridBoardTiles;
    public GameboardTicket GameboardTicket => _gameboardTicket;
    public Image BingoBingoOutline => _bingoBingoOutline;

    /// <summary>
    /// Sets the row up empty. An opponent row that is not hidden shows its score slot as played (an
    /// empty score marks a missed row); a hidden one stays blank until its word is revealed.
    /// </summary>
    public void Init(GridRowData gridRowData, bool hidden = false)
    {
        _gridRowData = gridRowData;
        _gridBoardTiles.Clear();

        for (int i = 0; i < _boardSlots.Length; i++)
        {
            if (i < _gridRowData.noOfBoardSlotsToBeShown)
            {
                _boardSlots[i].gameObject.SetActive(true);
                int multiplier = 0;
                if (_gridRowData.scoreMultiplierPosData != null)
                {
                    _gridRowData.scoreMultiplierPosData.TryGetValue(i, out multiplier);
                }
                _boardSlots[i].Init(multiplier);
            }
            else
            {
                _boardSlots[i].gameObject.SetActive(false);
            }
        }

        if (_scoreSlot != null)
        {
            _scoreSlot.Reset();
            if (!_gridRowData.isOpponentRow)
            {
                _scoreSlot.SetScoreSlotRow(_gridRowData.rowIndex);
            }
            else if (!hidden)
            {
                _scoreSlot.InitOpponent(_gridRowData.score);
            }
        }

        if (_bingoBingoOutline != null)
        {
            _bingoBingoOutline.gameObject.SetActive(false);
        }
        if (_dictionaryFtueHighlight != null)
        {
            _dictionaryFtueHighlight.SetActive(false);
        }

        SetupTouchReceiver();
        SetupGameboardTicket();
    }

    public void UpdateGridRowData(GridRowData gridRowData)
    {
        _gridRowData = gridRowData;
    }

    private void SetupTouchReceiver()
    {
        if (_gridRowTouchReceiver == null)
        {
            return;
        }
        _gridRowTouchReceiver.OnTouchReceiverClicked -= OnRowTouched;
        _gridRowTouchReceiver.OnTouchReceiverClicked += OnRowTouched;
        if (_touchReceiver != null)
        {
            // The touch area spans the visible slots, each slot a tile plus its spacing.
            float width = _gridRowData.noOfBoardSlotsToBeShown * (BOARD_TILE_WIDTH + BOARD_TILE_SPACING);
            _touchReceiver.sizeDelta = new Vector2(width, _touchReceiver.sizeDelta.y);
        }
    }

    /// <summary>
    /// A ticket shows on the player's rows while the new leaderboard runs, as collected or not yet
    /// collected; it sits on the last slot of the row.
    /// </summary>
    private void SetupGameboardTicket()
    {
        if (_gameboardTicket == null)
        {
            return;
        }

        MultiPlayerGame mpGame = StateMachineManager.Instance != null ? StateMachineManager.Instance.CurrentlyPlayedGame : null;
        bool showTicket = !_gridRowData.isOpponentRow && mpGame != null
                          && LeaderBoardDataManager.Instance != null && LeaderBoardDataManager.Instance.IsNewLeaderboardEnabled()
                          && mpGame.CurrentPlayer.RowToTicketStatusMap != null
                          && mpGame.CurrentPlayer.RowToTicketStatusMap.ContainsKey(_gridRowData.rowIndex)
                          && mpGame.CurrentPlayer.RowToTicketCountMap != null
                          && mpGame.CurrentPlayer.RowToTicketCountMap.ContainsKey(_gridRowData.rowIndex);

        if (!showTicket)
        {
            _gameboardTicket.gameObject.SetActive(false);
            return;
        }

        MpGameTicketStatus status = (MpGameTicketStatus)mpGame.CurrentPlayer.RowToTicketStatusMap[_gridRowData.rowIndex];
        bool visible = status == MpGameTicketStatus.Collected || status == MpGameTicketStatus.NotCollected;
        _gameboardTicket.gameObject.SetActive(visible);
        if (visible)
        {
            _gameboardTicket.Init(status, _gridRowData.rowIndex, mpGame);
        }
        RowToGameboardTicketMap[_gridRowData.rowIndex] = _gameboardTicket;
    }

    /// <summary>
    /// Previews a word on the row: its letters with their scores and the row score in the score
    /// slot. The letters stay in the slots until the row is reset.
    /// </summary>
    public void ShowWord(string word, int score, Dictionary<string, int> letterScoreMap = null, ScoreMultiplier wordMultiplier = ScoreMultiplier.NONE)
    {
        if (string.IsNullOrEmpty(word) || word.Length > _gridRowData.noOfBoardSlotsToBeShown)
        {
            return;
        }

        for (int i = 0; i < word.Length; i++)
        {
            string letter = word[i].ToString();
            _boardSlots[i].ShowLetter(letter);
            _boardSlots[i].ShowScore(letter, letterScoreMap, wordMultiplier);
        }

        if (_scoreSlot != null)
        {
            _scoreSlot.EnableScoreSlot(score, _gridRowData.rowIndex);
        }
    }

    /// <summary>
    /// Puts the played word on the row as tiles (from the board tile pool, or new from the prefab)
    /// and shows its score.
    /// </summary>
    public void PlayWord(string wordPlayed, string score, GameObject boardTilePrefab, int roundNo = -1, ScoreMultiplier wordMultiplier = ScoreMultiplier.NONE)
    {
        if (string.IsNullOrEmpty(wordPlayed))
        {
            return;
        }

        ResetSlots();
        ReturnTilesToPool();

        int length = Mathf.Min(wordPlayed.Length, _boardSlots.Length);
        for (int i = 0; i < length; i++)
        {
            GameObject boardTileObj = BaseGameboardScreen.BoardTileObjectPool != null ? BaseGameboardScreen.BoardTileObjectPool.Get() : null;
            if (boardTileObj == null)
            {
                boardTileObj = Instantiate(boardTilePrefab);
            }
            boardTileObj.SetActive(true);
            boardTileObj.transform.SetParent(_boardSlots[i].ParentForUITile);
            boardTileObj.transform.localScale = Constants.VECTOR3_ONE;
            boardTileObj.transform.localPosition = Constants.VECTOR3_ZERO;

            BoardTile tile = boardTileObj.GetComponent<BoardTile>();
            tile.Init(wordPlayed[i].ToString(), _boardSlots[i].ScoreMultiplier, wordMultiplier);
            _gridBoardTiles.Add(tile);
        }

        _gridRowData.word = wordPlayed;
        _gridRowData.score = score;
        _gridRowData.roundNo = roundNo;

        if (_scoreSlot != null)
        {
            if (_gridRowData.isOpponentRow)
            {
                _scoreSlot.InitOpponent(score);
            }
            else
            {
                _scoreSlot.DisableScoreSlot(score);
            }
        }
    }

    /// <summary>
    /// Clears the row: slots, score slot (fading out when withAnimation) and its tiles, which go
    /// back to the pool.
    /// </summary>
    public void Reset(bool withAnimation = false)
    {
        ResetSlots();
        if (_scoreSlot != null)
        {
            _scoreSlot.Reset(withAnimation);
        }
        ReturnTilesToPool();
        _gridRowData.word = string.Empty;
        _gridRowData.score = string.Empty;
        _gridRowData.roundNo = -1;
    }

    private void ResetSlots()
    {
        for (int i = 0; i < _boardSlots.Length; i++)
        {
            _boardSlots[i].Reset();
        }
    }

    private void ReturnTilesToPool()
    {
        if (_gridBoardTiles.Count > 0)
        {
            BaseGameboardScreen.RaiseDoRegisterBoardTileInPool(new List<BoardTile>(_gridBoardTiles));
            _gridBoardTiles.Clear();
        }
    }

    public void CheckAndRemoveCanvasFromGameboardTicket()
    {
        if (_gameboardTicket != null && _gameboardTicket.gameObject.activeSelf)
        {
            _gameboardTicket.CheckAndRemoveCanvas();
        }
    }

    public void PlayTicketCollectAnimation(float delay)
    {
        if (_gameboardTicket != null)
        {
            _gameboardTicket.gameObject.SetActive(true);
            _gameboardTicket.PlayTicketCollectAnimation(delay);
        }
    }

    public void PlayTicketMissedAnimation(float delay)
    {
        if (_gameboardTicket != null)
        {
            _gameboardTicket.gameObject.SetActive(true);
            _gameboardTicket.PlayTicketMissedAnimation(delay);
        }
    }

    public void PlayBingoOutlineAnimation()
    {
        if (_bingoBingoOutline == null)
        {
            return;
        }
        _bingoBingoOutline.gameObject.SetActive(true);
        Color color = _bingoBingoOutline.color;
        color.a = 0f;
        _bingoBingoOutline.color = color;
        _bingoBingoOutline.DOFade(1f, BINGO_OUTLINE_FADE_DURATION);
    }

    public void HideBingoOutline()
    {
        if (_bingoBingoOutline == null)
        {
            return;
        }
        _bingoBingoOutline.DOFade(0f, BINGO_OUTLINE_FADE_DURATION).OnKill(() =>
        {
            if (_bingoBingoOutline != null)
            {
                _bingoBingoOutline.gameObject.SetActive(false);
            }
        });
    }

    /// <summary>
    /// Highlights the row to teach that tapping a played word opens the dictionary; the first tap
    /// removes the highlight.
    /// </summary>
    public void ShowDictionaryFtue()
    {
        if (_dictionaryFtueHighlight != null)
        {
            _dictionaryFtueHighlight.SetActive(true);
            _dictionaryFtueHighlight.transform.SetAsLastSibling();
        }
    }

    public void OnRowTouched()
    {
        if (_dictionaryFtueHighlight != null)
        {
            _dictionaryFtueHighlight.SetActive(false);
        }
        RaiseOnGridRowTouched(_gridRowData.word, _gridRowData.isOpponentRow);
    }

    private void OnDisable()
    {
        ReturnTilesToPool();
        if (_gridRowTouchReceiver != null)
        {
            _gridRowTouchReceiver.OnTouchReceiverClicked -= OnRowTouched;
        }
    }

    private void OnDestroy()
    {
        if (_gameboardTicket != null && RowToGameboardTicketMap.TryGetValue(_gridRowData.rowIndex, out GameboardTicket ticket) && ticket == _gameboardTicket)
        {
            RowToGameboardTicketMap.Remove(_gridRowData.rowIndex);
        }
    }
}
