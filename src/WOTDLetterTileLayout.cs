/*
 * Builds one tile per letter of a word under this transform. Letters with Used status get a filled
 * tile and all others get a ghost tile. Tiles from any earlier call are destroyed first.
 */
using System.Collections.Generic;
using UnityEngine;

public class WOTDLetterTileLayout : MonoBehaviour
{
    [SerializeField]
    private WotdUITile _uiTile;
    [SerializeField]
    private WotdGhostUITile _ghostUITile;
    
    private List<GameObject> _tiles;

    public void Init(string word)
    {
        ClearAllTiles();

        for (int i = 0; i < word.Length; i++)
        {
            // The status map is indexed by letter position, so it needs at least word.Length
            // entries.
            var status = WotdDataManager.instance.WotdData.LetterToTileStatusMap[i].Value;
            if (status == WotdTileStatus.Used)
            {
                var wotdUITile = Instantiate(_uiTile, transform);
                wotdUITile.gameObject.SetActive(true);
                wotdUITile.Init(word[i].ToString());
                _tiles.Add(wotdUITile.gameObject);
            }
            else
            {
                var wotdGhostTile = Instantiate(_ghostUITile, transform);
                wotdGhostTile.gameObject.SetActive(true);
                wotdGhostTile.Init(word[i].ToString());
                _tiles.Add(wotdGhostTile.gameObject);
            }
        }
    }

    public void ClearAllTiles()
    {
        // Creates the list lazily. An empty list is simply replaced.
        if (_tiles == null || _tiles.Count == 0) _tiles = new List<GameObject>();

        var tilesCount = _tiles.Count;
        for (int i = 0; i < tilesCount; i++)
        {
            // Destroy removes the objects at the end of the frame. Clear drops the references
            // right away.
            Destroy(_tiles[i]);
        }
        
        _tiles.Clear();
    }
}
