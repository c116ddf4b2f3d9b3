/*
 * Shows the end-of-game result as one label written to three text components: shadow, background
 * and main. Call InitUI with the game's completion type. It picks the label, then looks up a color
 * scheme for that type in an array set in the inspector and applies that scheme's colors and font
 * sizes. Each GameOverResultTextColorScheme holds the styling for one outcome.
 */
using System;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class GameOverResultText : MonoBehaviour
{
    const string YOU_WIN = "YOU WIN!";
    const string HARD_LUCK = "HARD LUCK!";
    const string GAME_DRAW = "GAME DRAW";
    const string GAME_EXPIRED = "GAME EXPIRED";
    const string YOU_RESIGNED = "YOU RESIGNED";
    const string THEY_RESIGNED = "THEY RESIGNED";
    const string THEY_DECLINED = "THEY DECLINED";
    const string YOU_DECLINED = "YOU DECLINED";
    
    
    [Space][Header("GAMEOBJECT REFERENCES")]
    [SerializeField] WELRERENText _shadowText;
    [SerializeField] WELRERENText _bgText;
    [SerializeField] WELRERENText _mainText;
    
    [SerializeField] GameOverResultTextColorScheme[] _gameOverResultTextColorSchemes;

    MultiPlayerGame.GameCompletionType _gameCompletionType;
    
    public void InitUI(MultiPlayerGame.GameCompletionType gameCompletionType)
    {
        _gameCompletionType = gameCompletionType;
        // Stays empty if no case below matches, so an unlisted completion type leaves all three
        // layers blank.
        string mainText = "";
        
        switch (gameCompletionType)
        {
            case MultiPlayerGame.GameCompletionType.WON:
                mainText = YOU_WIN;
                break;
            case MultiPlayerGame.GameCompletionType.LOST:
                mainText = HARD_LUCK;
                break;
            case MultiPlayerGame.GameCompletionType.DRAW:
                mainText = GAME_DRAW;
                break;
            case MultiPlayerGame.GameCompletionType.WON_BY_RESIGN:
                mainText = THEY_RESIGNED;
                break;
            case MultiPlayerGame.GameCompletionType.LOSS_BY_RESIGN:
                mainText = YOU_RESIGNED;
                break;
            case MultiPlayerGame.GameCompletionType.WON_BY_DECLINE:
                mainText = THEY_DECLINED;
                break;
            case MultiPlayerGame.GameCompletionType.LOSS_BY_DECLINE:
                mainText = YOU_DECLINED;
                break;
            // Both timeout outcomes share one label, so only the matched color scheme can tell a
            // timeout win from a timeout loss.
            case MultiPlayerGame.GameCompletionType.LOSS_BY_TIMEOUT:
            case MultiPlayerGame.GameCompletionType.WON_BY_TIMEOUT:
                mainText = GAME_EXPIRED;
                break;
        }

        _shadowText.text = mainText;
        _bgText.text = mainText;
        _mainText.text = mainText;
        
        //Init ColorScheme
        GameOverResultTextColorScheme textColorScheme = new GameOverResultTextColorScheme();
        for (int i = 0; i < _gameOverResultTextColorSchemes.Length; i++)
        {
            if (_gameOverResultTextColorSchemes[i].CompletionType == _gameCompletionType)
            {
                textColorScheme = _gameOverResultTextColorSchemes[i];
                break;
            }
            
            textColorScheme = _gameOverResultTextColorSchemes[i];
        }

        _shadowText.color = textColorScheme.ShadowColor;
        _bgText.colorGradient = textColorScheme.BgColorGradient;
        _mainText.colorGradient = textColorScheme.TextGradient;

        //Font Size
        _mainText.fontSize = textColorScheme.BgAndShadowFontSize * 0.85f;
        // The main text is drawn at 85% of the scheme's size, so 40 gives 34. The background and
        // shadow layers get the full size.
        _bgText.fontSize = _shadowText.fontSize = textColorScheme.BgAndShadowFontSize;
    }
}

/// <summary>
/// Per-outcome styling edited in the inspector and exposed through read-only properties. InitUI
/// selects one entry by matching CompletionType.
/// </summary>
[Serializable]
public struct GameOverResultTextColorScheme
{
    [SerializeField] VertexGradient _textGradient;
    [SerializeField] VertexGradient _bgColorGradient;
    [SerializeField] Color32 _shadowColor;
    [SerializeField] MultiPlayerGame.GameCompletionType _completionType;
    [SerializeField] float _bgAndShadowFontSize;

    public VertexGradient TextGradient => _textGradient;
    public VertexGradient BgColorGradient => _bgColorGradient;
    public Color32 ShadowColor => _shadowColor;
    public MultiPlayerGame.GameCompletionType CompletionType => _completionType;
    public float BgAndShadowFontSize => _bgAndShadowFontSize;
}
