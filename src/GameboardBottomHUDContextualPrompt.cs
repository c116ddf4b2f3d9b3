/*
 * Shows a text prompt by setting its text, activating it and fading it in with a slight upward
 * move; hiding destroys the object, so each instance shows only once.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(CanvasGroup))]
public class GameboardBottomHUDContextualPrompt : MonoBehaviour
{
    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private TMP_Text _promptText;

    public void ShowPrompt(string prompt)
    {
        _promptText.text = prompt;
        gameObject.SetActive(true);
        AnimationManager.instance.AnimateFadeInWithSlightMoveUp(_canvasGroup, -30);
    }

    public void HidePrompt()
    {
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
