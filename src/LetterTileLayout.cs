/*
 * Lays out a word as a row of letter tiles cloned from a template under this object, with an
 * optional score bubble attached to the last tile. Init first clears the previous tiles through
 * ClearAllTiles. ClearAllTiles also creates the tracking list on first use and moves the bubble
 * away before tiles are destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using WELREREN;

public class LetterTileLayout : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private RectTransform _finalScoreBubblePosRT;
    [SerializeField] private GameObject tileImage;
    [SerializeField] private GameObject bubbleScore;
    [SerializeField] private WELRERENText bubbleScoreText;

    //========================================
    // PRIVATE VARIABLES
    //========================================

    private List<GameObject> _tiles;

    //========================================

    public void Init(string word, string wordScore = "", bool setCustomBubblePos = false)
    {
        ClearAllTiles();

        // An empty word creates no tiles and leaves the bubble in whatever state it already had.
        for (int i = 0; i < word.Length; i++)
        {
            GameObject tile = Instantiate(tileImage, this.transform);
            // Clones copy the template's active state, so each one is switched on explicitly.
            tile.SetActive(true);
            tile.GetComponent<LetterTile>().Init(word[i].ToString());

            _tiles.Add(tile);

            if (i == word.Length - 1)
            {
                if (!string.IsNullOrEmpty(wordScore))
                {
                    bubbleScore.SetActive(true);
                    // Parenting the bubble to the last tile makes it follow that tile.
                    bubbleScore.transform.SetParent(tile.transform);
                    RectTransform transRT = bubbleScore.GetComponent<RectTransform>();

                    if (setCustomBubblePos && _finalScoreBubblePosRT != null) {
                        RectTransformTool.CopyRectTransform(transRT, _finalScoreBubblePosRT);
                    } else {
                        // Without a custom target, anchors at the tile's bottom-right corner with
                        // zero offset put the bubble's pivot on that corner.
                        transRT.anchorMax = new Vector2(1, 0);
                        transRT.anchorMin = new Vector2(1, 0);
                        transRT.anchoredPosition = Vector2.zero;
                    }

                    bubbleScoreText.text = wordScore;
                }
                else
                {
                    bubbleScore.SetActive(false);
                }
            }
        }
    }

    public void ClearAllTiles()
    {
        if (_tiles == null || _tiles.Count == 0)
        {
            _tiles = new List<GameObject>();
        }
        else
        {
            int noOfTiles = _tiles.Count;

            // Moves the bubble off a tracked tile so that it outlives the tiles destroyed below.
            Transform bubbleParent = bubbleScore.transform.parent;
            if (bubbleParent != null && _tiles.Contains(bubbleParent.gameObject))
            {
                bubbleScore.SetActive(false);
                // worldPositionStays false keeps the bubble's local layout values rather than
                // recomputing them for the new parent.
                bubbleScore.transform.SetParent(this.transform, false);
            }

            for (int i = 0; i < noOfTiles; i++)
            {
                Destroy(_tiles[i]);
            }

            _tiles.Clear();
        }
    }
}
