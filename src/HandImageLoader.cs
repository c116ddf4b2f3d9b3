/*
 * Picks the tutorial hand sprite and its rotation once at start, based on the onboarding
 * experiment value.
 */
using WELREREN;
using UnityEngine;

/// <summary>
/// Loads the hand image used during In-game tutorial
/// </summary>
public class HandImageLoader : MonoBehaviour
{
    private const string HAND_IMAGE_ASSET_NAME = "Nudge";
    private const string HAND_IMAGE_V2_ASSET_NAME = "Hand";

    [SerializeField]
    private WELRERENImage handImage;

    private void Start()
    {
        // A value of 0 uses the first sprite rotated to 225 degrees. Any other value uses the
        // second sprite rotated to 145 degrees.
        if (Experiments.OnBoardingOpts == 0)
        {
            handImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromUIRevampAtlas(HAND_IMAGE_ASSET_NAME);
            handImage.gameObject.transform.localEulerAngles = new Vector3 (0, 0, 225);
        }
        else 
        {
            handImage.sprite = WordOnAssetLoader.LoadSpriteAssetFromUIRevampAtlas(HAND_IMAGE_V2_ASSET_NAME);
            handImage.gameObject.transform.localEulerAngles = new Vector3 (0, 0, 145);
        }
    }
}
