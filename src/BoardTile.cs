using DG.Tweening;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages a single tile on the game board, including initialization, visual updates, and animations.
/// This class is responsible for displaying the tile's properties and interactions.
/// </summary>
public class BoardTile : MonoBehaviour
{
    #region REFERENCES
    [SerializeField] private TMP_Text letterText;                    // Displays the letter on the tile
    [SerializeField] private TMP_Text scoreText;                     // Displays the score of the tile
    [SerializeField] private Image scoreMultiplierImage;             // Displays the score multiplier icon

    #endregion
    #region FUNCTIONS
    /// <summary>
    /// Initializes the tile with the specified letter, score multiplier type, and word multiplier.
    /// Sets up the letter and score texts, updates the score multiplier image, and activates the tile.
    /// </summary>
    /// <param name="letter">The letter to display on the tile.</param>
    /// <param name="scoreMultiplierType">The type of score multiplier applied to this tile.</param>
    /// <param name="wordMultiplier">The word multiplier that applies to the word containing this tile.</param>
    public void Init(string letter, ScoreMultiplier scoreMultiplierType, ScoreMultiplier wordMultiplier)
    {
        // Set the letter text
        letter = letter.ToUpper();

        // Clears offsets and stretches the tile across its parent slot, undoing any drag or tween.
        ResetPosition();
        ResetRectTransform();

        letterText.text = letter;


        // FTUE screens take letter scores from the screen itself instead of the game's letter bag.
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardFTUEScreen)))
        {
            GameboardFTUEScreen gameboardFTUEScreen = ActionSequenceManager.Instance.CurrentlyActiveScreen as GameboardFTUEScreen;
            // Only the first character is used for the score lookup.
            scoreText.text = gameboardFTUEScreen.GetLetterScore(letter[0]).ToString();
        }
        else if (PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardFtueScreenV2)))
        {
            GameboardFtueScreenV2 gameboardFTUEScreen = ActionSequenceManager.Instance.CurrentlyActiveScreen as GameboardFtueScreenV2;
            int finalTileScore = BaseUITile.GetFinalTileScore(GameboardFtueScreenV2.RaiseonGetLetterScoreForCharacter(letter[0]).Value, scoreMultiplierType, wordMultiplier);
            scoreText.text = finalTileScore.ToString();
        }
        else
        {
            // Calculate and set the score text
            int letterScore = StateMachine.StateMachineManager.Instance.MainGameBoard.AssociatedGame.LBag.LetterScoreMap[letter.ToUpper()];
            // Multipliers go into the shown score only when SpecialTileAnim is 1. Otherwise the
            // base letter score is shown.
            if (RuntimeWrapper.SpecialTileAnim.value == 1)
            {
                letterScore = BaseUITile.GetFinalTileScore(letterScore, scoreMultiplierType, wordMultiplier);
            }

            scoreText.text = letterScore.ToString();
        }

        // Manage color multiplier visibility and set color
        if (scoreMultiplierType != ScoreMultiplier.NONE)
        {
            scoreMultiplierImage.gameObject.SetActive(true);
            scoreMultiplierImage.color = Constants.smTileColorMap[scoreMultiplierType];
        }
        else
        {
            scoreMultiplierImage.gameObject.SetActive(false);
        }

        // Activate the GameObject
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Resets the position of the tile to its default local position.
    /// </summary>
    private void ResetPosition()
    {
        transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Resets the RectTransform properties of the tile. Specifically, 
    /// it sets the anchor points and offsets back to their default values.
    /// </summary>
    private void ResetRectTransform()
    {
        GetComponent<RectTransform>().offsetMax = Constants.VECTOR3_ZERO;
        GetComponent<RectTransform>().offsetMin = Constants.VECTOR3_ZERO;

        GetComponent<RectTransform>().anchorMin = Constants.VECTOR3_ZERO;
        GetComponent<RectTransform>().anchorMax = Constants.VECTOR3_ONE;
    }

    /// <summary>
    /// Hides the tile from view by deactivating the GameObject.
    /// </summary>
    public void Hide()
    {
        // Deactivate the GameObject instead of destroying it
        gameObject.SetActive(false);
    }
    #endregion
}
