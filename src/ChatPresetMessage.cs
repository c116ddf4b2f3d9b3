using System;
using WELREREN;
using UnityEngine;

/// <summary>
/// A ready-made chat message the player can send with one tap.
/// </summary>
public class ChatPresetMessage : MonoBehaviour
{
    [SerializeField] private WELRERENText _messageText;

    private string _message;
    private Action<string> _onMessageSelected;

    public void Init(string message, MultiPlayerGame mpGame, Action<string> onMessageSelected)
    {
        _message = message;
        _onMessageSelected = onMessageSelected;
        if (_messageText != null)
        {
            _messageText.text = message;
        }
    }

    public void PresetMessageClicked()
    {
        _onMessageSelected?.Invoke(_message);
    }
}
