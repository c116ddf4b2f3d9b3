/*
 * A rack slot that shows either the filled tile for a Used letter or the ghost tile for an Unused
 * one, hiding the other.
 */
using UnityEngine;

public class WotdLetterRackSlot : MonoBehaviour
{
    
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private WotdUITile _wotdUITile;
    [SerializeField]
    private WotdGhostUITile _wotdGhostUITile;

    public void Init(string letter, WotdTileStatus status)
    {
        if (status == WotdTileStatus.Used)
        {
            _wotdUITile.Init(letter);
            _wotdUITile.gameObject.SetActive(true);
            _wotdGhostUITile.gameObject.SetActive(false);
        }
        else if (status == WotdTileStatus.Unused)
        {
            _wotdUITile.gameObject.SetActive(false);
            _wotdGhostUITile.gameObject.SetActive(true);
            _wotdGhostUITile.Init(letter);
        }
    }
}
