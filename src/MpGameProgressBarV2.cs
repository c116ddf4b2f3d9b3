/*
 * Fills a five-slot round progress bar for the current player of a multiplayer game. Init turns
 * each recorded move into SKIP or PLAY, fills the rest with NONE and initialises each element with
 * its round number, marking one of them as current. After a round ends, UpdateProgressBar animates
 * the new round's element in and the previous one out. Init has to run first, because it stores
 * the game that UpdateProgressBar reads.
 */
using static MultiPlayerGame;
using System.Collections.Generic;
using UnityEngine;

public class MpGameProgressBarV2 : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private MpGameProgressBarElementV2[] _progressBarElements;

    MultiPlayerGame _mpGame;
    public MpGameProgressBarElementV2[] ProgressBarElements { get => _progressBarElements; }
    public void Init(MultiPlayerGame mpGame)
    {
        _mpGame = mpGame;

        //if roundno is equal to last player played round then do not consider last player played round number
        //as indicator is already set currrent to second last
        int currentIndicator = _mpGame.RoundNo;
        // Example: RoundNo 3 matches the player's last played round and the multiplier animation
        // is due, so element 2 is marked current instead of element 3.
        if (_mpGame.RoundNo == _mpGame.CurrentPlayer.LastPlayedMove.PlayerRoundNo && _mpGame.ShouldShowRoundMultiplierAnimation())
        {
            currentIndicator = _mpGame.RoundNo - 1;
        }
        List<MoveType> moveTypeList = new List<MoveType>();
        foreach (var item in _mpGame.CurrentPlayer.playerMoves)
        {
            int key = item.Key;
            // A negative move key counts as a skip; zero and positive keys count as plays.
            if (key < 0)
            {
                moveTypeList.Add(MoveType.SKIP);
            }
            else
            {
                moveTypeList.Add(MoveType.PLAY);
            }
        }

        int ro = moveTypeList.Count;
        // Pads the list to five entries, so two recorded moves get three NONE entries. Element i
        // reads moveTypeList[i], so the list needs at least as many entries as there are elements.
        if (ro < 5)
        {
            int count = 5 - ro;
            for (int i = 0; i < count; i++)
            {
                moveTypeList.Add(MoveType.NONE);
            }
        }

        for (int i = 0; i < _progressBarElements.Length; i++)
        {
            // Elements are labelled from 1 but compared by their 0-based index. With RoundNo 2,
            // element index 2, labelled "3", is current.
            _progressBarElements[i].Init(moveTypeList[i], i + 1, currentIndicator == i);
        }
    }

    public void UpdateProgressBar()
    {
        // The length check skips the start animation when RoundNo is past the last element.
        // RoundNo 0 has no earlier round to close.
        if (_progressBarElements.Length > _mpGame.RoundNo)
            _progressBarElements[_mpGame.RoundNo].RoundStartAnimation();

        if (_mpGame.RoundNo != 0)
            _progressBarElements[_mpGame.RoundNo - 1].RoundOverAnimation(_mpGame.CurrentPlayer.LastPlayedMove.LastMoveType);
    }
}
