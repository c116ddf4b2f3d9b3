using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class is supposed to add new behaviour to Button.
/// </summary>
public class PSButton : MonoBehaviour
{
    private const string ENABLE_SPRITE = "OvalButtonWithShadow";
    private const string DISABLE_SPRITE = "OvalButtonDisabled";
    
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private Image buttonImage = default;
    [SerializeField] private WELREREN.WELRERENGradient welreRenGradient = default;
	
	[SerializeField] private WELREREN.WELRERENIndexInPalette enableColorTopIndex = default;
	[SerializeField] private WELREREN.WELRERENIndexInPalette enableColorBottonIndex = default;

    [SerializeField] private Button button;
    private bool buttonEnabled = true;
    public bool ButtonEnabled => buttonEnabled;

    /// <summary>
    /// Enable button by switching to enable sprite
    /// </summary>
    public void EnableButton()
    {
        buttonImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(ENABLE_SPRITE);

        buttonEnabled = true;
        button.interactable = true;
    }

    /// <summary>
    /// Disable button by switching to disable sprite
    /// </summary>
    public void DisableButton(bool keepInteractableOn = false)
    {
        // Disabled look comes from the sprite alone; keepInteractableOn leaves clicks live while
        // it shows.
        buttonImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(DISABLE_SPRITE);

        // ButtonEnabled follows the look, not button.interactable, so the two differ when
        // keepInteractableOn is true.
        buttonEnabled = false;
        button.interactable = keepInteractableOn;
    }
}
