/*
 * Displays one board cell's letter. Init stores the cell's score multiplier and hides the letter.
 * ShowLetter then reveals a letter in normal or hint colour, and during an active game it starts
 * the slot animator for letters revealed by the hint button.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DbhBoardSlot : MonoBehaviour
{
    [SerializeField] private TMP_Text letterText;
    [SerializeField] private Transform _parentForUITile;
    [SerializeField] private Animator _animator;
    [SerializeField] private GameObject _particleSystemObj;

    public Transform ParentForUITile { get => _parentForUITile; }
     
    private ScoreMultiplier scoreMultiplier;
    
    private static readonly Color32 NORMAL_COLOR = new Color32(79, 82, 106, 255);
    private static readonly Color32 HINT_COLOR = new Color32(192, 73, 27, 255);

    public void Init(int scoreMultiplierValue)
    {
        InitData(scoreMultiplierValue);
        InitUI();
    }

    private void InitData(int scoreMultiplierValue)
    {
        // The int is cast to ScoreMultiplier with no range check, so values outside the enum are
        // still stored.
        scoreMultiplier = (ScoreMultiplier)scoreMultiplierValue;
    }

    private void InitUI()
    {
        letterText.gameObject.SetActive(false);
        letterText.text = string.Empty;
    }

    public void ShowLetter(String letter, bool useHintColor = false, bool fromHintButton = false) 
    {
        letterText.gameObject.SetActive(true);
        letterText.text = letter;

        if (useHintColor) {
            letterText.color = HINT_COLOR;
            // The animator is enabled only for hints requested from the hint button while the game
            // is not over. Hints shown otherwise keep only the colour.
            if (!DbhDataManager.instance.DbhSpGame.GameOver && fromHintButton)
            {
                _animator.enabled = true;
            }
            
        } else {
            letterText.color = NORMAL_COLOR;
        }
    }
    
    public void Reset()        
    {
        letterText.gameObject.SetActive(false);
        letterText.text = "";
    }

    /// <summary>
    /// Stops the animator at once, then hides the particle object through a DOTween callback 2.5
    /// seconds later.
    /// </summary>
    private void DisableAnimator()
    {
        _animator.enabled = false;
        var sequence = DOTween.Sequence();
        sequence.InsertCallback(2.5f, () => {
            _particleSystemObj.SetActive(false);
        });
    }
}
