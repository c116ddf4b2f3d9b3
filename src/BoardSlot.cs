using DG.Tweening;
using WELREREN;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages the board slots in the game board, handling properties, initialization, 
/// animations, and score updates for each slot. This class controls the display of 
/// the score multiplier, letter, and various animations for different game actions.
/// </summary>
public class BoardSlot : MonoBehaviour
{
    #region REFERENCES

    // UI References
    [SerializeField] private TMP_Text scoreMultiplierText;          // Displays the score multiplier text
    [SerializeField] private TMP_Text letterText;                  // Displays the letter placed in the slot
    [SerializeField] private Image boardSlotImage;                 // Image representing the board slot
    [SerializeField] private Image scoreMultiplierIconImage;       // Icon representing the score multiplier
    [SerializeField] private Transform parentForUITile;            // Parent transform for UI tiles

    [SerializeField] private RectTransform scoreTextRectTransform; // RectTransform for the score text element
    [SerializeField] private WELRERENText scoreText;                    // WELREREN text element for displaying score

    // Data References
    private ScoreMultiplier scoreMultiplier;                      // The multiplier for this board slot (e.g., None, DW, TW, DL, TL)

    // Prefabs
    private GameObject _gameboardBonusSlotsPromptPrefab;          // Prefab for the bonus prompt for score multipliers
    private GameboardBonusSlotsPrompt _gameboardBonusSlotsPrompt; // Instance of the bonus prompt for score multipliers

    #endregion

    #region FIELDS

    private const float SCORE_MULTIPLIER_PROMPTS_OFFSET_VERTICAL = 50f;         // Vertical offset for score multiplier prompts
    private const float SCORE_MULTIPLIER_PROMPTS_OFFSET_HORIZONTAL = 40f;       // Horizontal offset for score multiplier prompts
    private const string GAMEBOARD_BONUS_SLOTS_PROMPTS_PREFAB_NAME = "GameboardBonusSlotsPrompt"; // Prefab name for the bonus prompt

    // Animation Constants
    private const float PUNCH_SCALE_DURATION = 0.15f;                            // Duration of the punch scale animation for score text (in seconds)
    private const float PUNCH_SCALE_DELAY = 0.15f;                               // Delay before starting the punch scale animation
    private const float SCALE_DOWN_POSITION = 0.5f;                              // Final scale of the tile when it moves to the board

    private const float FADE_DURATION = 0.1f;                                    // Duration of the fade animation (in seconds)
    private static readonly Vector3 SCORE_SCALE = new Vector3(2f, 2f, 1);        // Scale to apply to the score text during animation

    #endregion

    #region PROPERTIES

    /// <summary>
    /// Set only through Init.
    /// </summary>
    public ScoreMultiplier ScoreMultiplier { get { return scoreMultiplier; } }   // Public property to access the score multiplier
    public Transform ParentForUITile { get { return parentForUITile; } }        // Public property to access the parent transform for UI tiles

    private GameObject GameboardBonusSlotPromptPrefabGetter                    // Lazy-loading for the bonus prompt prefab
    {
        get
        {
            if (_gameboardBonusSlotsPromptPrefab == null)
            {
                _gameboardBonusSlotsPromptPrefab = (GameObject)WordOnAssetLoader.LoadAsset(_gameboardBonusSlotsPromptPrefab, PSAssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, GAMEBOARD_BONUS_SLOTS_PROMPTS_PREFAB_NAME, "gameboard");
            }
            return _gameboardBonusSlotsPromptPrefab;
        }
    }
    #endregion

    #region FUNCTIONS
    /// <summary>
    /// Initializes the board slot with the provided score multiplier and sets up the UI elements.
    /// </summary>
    /// <param name="scoreMultiplierValue">The score multiplier value to set for the board slot.</param>
    public void Init(int scoreMultiplierValue)
    {
        InitData(scoreMultiplierValue);
        InitUI();
    }

    /// <summary>
    /// Sets the score multiplier value for the board slot.
    /// </summary>
    /// <param name="scoreMultiplierValue">The score multiplier value to be assigned to the slot.</param>
    private void InitData(int scoreMultiplierValue)
    {
        this.scoreMultiplier = (ScoreMultiplier)scoreMultiplierValue;
    }

    /// <summary>
    /// Initializes the UI components for the board slot, including score multiplier text, letter text, and visibility.
    /// </summary>
    private void InitUI()
    {
        // Set score multiplier text visibility and content
        scoreMultiplierText.gameObject.SetActive(true);
        // A slot with no multiplier shows blank text, and any other slot shows the enum name.
        scoreMultiplierText.text = scoreMultiplier == ScoreMultiplier.NONE ? string.Empty : scoreMultiplier.ToString();

        // Set letter text visibility and reset its content
        letterText.gameObject.SetActive(false);
        letterText.text = string.Empty;

        // Set the board slot image's color based on the score multiplier
        boardSlotImage.color = Constants.smTileColorMap[scoreMultiplier];

        // Set score multiplier icon visibility
        scoreMultiplierIconImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows a letter in the board slot, updating the letter text and handling score multiplier visibility.
    /// </summary>
    /// <param name="letter">The letter to display in the board slot.</param>
    public void ShowLetter(string letter)
    {
        // Update and show the letter text
        letterText.gameObject.SetActive(true);
        letterText.text = letter;

        // Hide the score multiplier text when a letter is shown
        scoreMultiplierText.gameObject.SetActive(false);

        // If the score multiplier is not NONE, show the score multiplier icon
        if (scoreMultiplier != ScoreMultiplier.NONE)
        {
            // The icon marks a bonus that is now covered by a letter.
            scoreMultiplierIconImage.color = Constants.smIconColorMap[scoreMultiplier];
            scoreMultiplierIconImage.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Displays the score for a specific letter placed on the board slot, adjusting for score multipliers and word-based bonuses.
    /// </summary>
    /// <param name="letter">The letter to display the score for.</param>
    /// <param name="letterScoreMap">A dictionary containing the base score values for each letter.</param>
    /// <param name="wordMultiplier">The score multiplier by placing the tile on specific board slot.</param>
    public void ShowScore(string letter, Dictionary<string, int> letterScoreMap, ScoreMultiplier wordMultiplier = ScoreMultiplier.NONE)
    {
        // Nothing is shown without a score map or while SpecialTileAnim is 0.
        if (letterScoreMap == null || RuntimeWrapper.SpecialTileAnim.value == 0)
        {
            #region error cases
            return;
            #endregion
        }

        // Initialize score and score text
        string initialScoreText = string.Empty;
        string finalScoreText = string.Empty;
        int scoreToShow = 0;

        // Get the initial score from the letterScoreMap
        if (letterScoreMap.ContainsKey(letter))
        {
            initialScoreText = letterScoreMap[letter].ToString();
            scoreToShow = letterScoreMap[letter];
        }

        // Adjust the score based on the score multiplier
        if (scoreMultiplier == ScoreMultiplier.DL)
        {
            scoreToShow *= 2;
        }
        else if (scoreMultiplier == ScoreMultiplier.TL)
        {
            scoreToShow *= 3;
        }

        // Adjust the score based on the word multiplier
        if (wordMultiplier == ScoreMultiplier.DW)
        {
            scoreToShow *= 2;
        }
        else if (wordMultiplier == ScoreMultiplier.TW)
        {
            scoreToShow *= 3;
        }

        // Prepare the final score text
        finalScoreText = scoreToShow.ToString();

        // Return if the score strings are invalid
        if (string.IsNullOrEmpty(initialScoreText) || string.IsNullOrEmpty(finalScoreText))
            return;

        // Display the final score text
        scoreText.gameObject.SetActive(true);
        scoreText.text = finalScoreText;
    }

    /// <summary>
    /// Resets the board slot by showing the score multiplier and hiding the letter.
    /// </summary>
    public void Reset()
    {
        // Show the score multiplier
        scoreMultiplierText.gameObject.SetActive(true);

        // Hide the letter
        letterText.gameObject.SetActive(false);

        // Hide the score multiplier icon
        scoreMultiplierIconImage.gameObject.SetActive(false);

        // Clears any scale left on the score text by an animation.
        scoreTextRectTransform.localScale = Vector3.one;
        scoreText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Called when the player clicks the board slot.
    /// If the slot is an empty bonus slot for score multiplier, it shows the slot prompt.
    /// Else hides the slot prompt.
    /// </summary>
    public void BoardSlotClicked()
    {
        // Return if the game board screen is FTUE 
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardFtueScreenV2)))
        {
            return;
        }

        // Get the grid row fo the board slot
        GridRow gridRow = transform.parent.GetComponent<GridRow>();

        // If this is a bonus slot, show the bonus slot prompt
        if (scoreMultiplier != ScoreMultiplier.NONE && string.IsNullOrEmpty(gridRow.GridRowData.word) && !BaseGameboardScreen.isWordPlacedOnRack)
        {
            ShowBonusSlotPrompt(gridRow.GridRowData.isOpponentRow);
        }
        else
        {
            GameboardBonusSlotsPrompt.RaiseOnHideGameboardBonusSlotsPrompt();
        }
    }
    #endregion
    #region PRIVATE_METHODS

    /// <summary>
    /// Shows the instantiated bonus slot prompt
    /// </summary>
    private void ShowBonusSlotPrompt(bool isOpponentBoard = false)
    {
        // Hides any open prompt, including those of other slots, before this one is shown.
        GameboardBonusSlotsPrompt.RaiseOnHideGameboardBonusSlotsPrompt();

        // Initialize the _gameboardBonusSlotsPrompt if required
        if (_gameboardBonusSlotsPrompt == null)
        {
            GameObject tempObject = Instantiate(GameboardBonusSlotPromptPrefabGetter, ScreenManager.GetAnimationCanvasTransform());
            _gameboardBonusSlotsPrompt = tempObject.GetComponent<GameboardBonusSlotsPrompt>();

            RectTransform rectTransform = tempObject.GetComponent<RectTransform>();
            // Opponent rows anchor the prompt on its right edge and shift it right. Player rows
            // anchor on the left edge and shift it left. Both are raised by the vertical offset.
            if (isOpponentBoard)
            {
                rectTransform.pivot = new Vector2(1, 0);
            }
            else
            {
                rectTransform.pivot = new Vector2(0, 0);
            }
            rectTransform.position = new Vector3(transform.position.x + (isOpponentBoard ? SCORE_MULTIPLIER_PROMPTS_OFFSET_HORIZONTAL : -SCORE_MULTIPLIER_PROMPTS_OFFSET_HORIZONTAL), transform.position.y + SCORE_MULTIPLIER_PROMPTS_OFFSET_VERTICAL);
        }

        // Show the bonus prompt based on the score multiplier
        _gameboardBonusSlotsPrompt.ShowPrompt(scoreMultiplier, isOpponentBoard);
    }
    #endregion
}
