/*
 * Lays out one WOTDTile clone per character of a word. The template tile is scaled first, so every
 * clone inherits the size.
 */
using System.Collections.Generic;
using UnityEngine;

public class WOTDWordHolder : MonoBehaviour
{
    [SerializeField]
    private WOTDTile wotdTile;

    private RectTransform _rectTransform;
    private string _word;

    private List<GameObject> _tiles;

    private static readonly Vector2 TILE_SCALE_UPTO_7_LETTERS = new Vector2(0.72f, 0.72f);
    private static readonly Vector2 TILE_SCALE_8_TO_9_LETTERS = new Vector2(0.65f, 0.65f);
    private static readonly Vector2 TILE_SCALE_10_PLUS_LETTERS = Vector2.zero;

    private const float TILE_SPACING = 5;
    private const float TILE_SIZE = 128f; 

    /// <summary>
    /// Words of up to 7 letters use a fixed scale of 0.72. Longer words are scaled so the tiles and
    /// their 5-unit gaps fill this holder's width. For 10 letters in a 700-wide holder, the gaps
    /// total 45, each tile gets 65.5, and the scale is 65.5 / 128 ≈ 0.51. An empty word creates no
    /// tiles.
    /// </summary>
    public void Init(DictionaryWord word)
    {
        _rectTransform = GetComponent<RectTransform>();
        _word = word.Word;

        int wordLen = _word.Length;
        float widthOfScrollRect = _rectTransform.rect.width;

        if (wordLen <= 7)
        {
            wotdTile.SetScale(TILE_SCALE_UPTO_7_LETTERS);
        }
        else
        {
            var totalSpacing = (wordLen - 1) * TILE_SPACING;
            var totalWidthOfTiles = widthOfScrollRect - totalSpacing;
            var widthForEachTile = totalWidthOfTiles / wordLen;
            float ratio = widthForEachTile / TILE_SIZE;
            wotdTile.SetScale(Vector2.one * ratio);
        }
        ClearAllTiles();
        for (var i = 0; i < wordLen; i++)
        {
            var newTile = Instantiate(wotdTile, _rectTransform);
            newTile.Init(_word[i].ToString());
            _tiles.Add(newTile.gameObject);
        }
    }


    /// <summary>
    /// Creates the list on first use and destroys every tile from the previous word. Destroy is
    /// deferred, so old tiles vanish at the end of the frame while the list is emptied at once.
    /// </summary>
    private void ClearAllTiles()
    {
        if (_tiles == null)
        {
            _tiles = new List<GameObject>();
        }
        for (int index = _tiles.Count - 1; index >= 0; index--)
        {
            Destroy(_tiles[index]);
        }
        _tiles.Clear();
    }
}
