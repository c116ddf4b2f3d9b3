/*
 * Fills the game-over best-word panel by choosing either the player's or the opponent's best word.
 * It sets the owner label, passes the word in upper case with its score to the tile layout, then
 * activates the layout.
 */
using WELREREN;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameOverBestWordSection : MonoBehaviour
{
    private const string YOU = "YOU";
    private const string THEY = "THEY";

    #region REFERENCES

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private LetterTileLayout _letterTileLayout;

    [SerializeField]
    private WELRERENText _bestWordPlayerText;

    #endregion REFERENCES

    #region PUBLIC_METHODS

    /// <summary>
    /// On a draw the player's own word is shown. Otherwise the higher score wins, and a tie also
    /// goes to the player: 12 vs 12 shows YOU, 9 vs 15 shows THEY.
    /// </summary>
    public void InitUI(MultiPlayerGame mpGame, MultiPlayerGame.GameCompletionType completionType)
    {
        string playerAndWord = "";
        MultiPlayerGame.BestWord currentPlayerBestWord = mpGame.CurrentPlayer.BestWordFormed;
        MultiPlayerGame.BestWord opponentPlayerBestWord = mpGame.OpponentPlayer.BestWordFormed;

        MultiPlayerGame.BestWord bestWordToShow = null;

        if(completionType == MultiPlayerGame.GameCompletionType.DRAW)
        {
            bestWordToShow = currentPlayerBestWord;
            playerAndWord = YOU;
        }
        else
        {
            if (currentPlayerBestWord.score >= opponentPlayerBestWord.score)
            {
                bestWordToShow = currentPlayerBestWord;
                playerAndWord = YOU;
            }
            else
            {
                bestWordToShow = opponentPlayerBestWord;
                playerAndWord = THEY;
            }
        }

        _bestWordPlayerText.text = playerAndWord;

        // The score is passed as text, so the layout receives, for example, "15" rather than a
        // number.
        _letterTileLayout.Init(bestWordToShow.word.ToUpper(), bestWordToShow.score.ToString());
        _letterTileLayout.gameObject.SetActive(true);
    }

    #endregion PUBLIC_METHODS
}
