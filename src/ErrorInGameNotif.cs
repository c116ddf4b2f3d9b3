/*
 * Sets the icon on the combined error and internet notification panel. The notification type
 * stored by the base Init decides which sprite is loaded from the current atlas.
 */
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class ErrorInGameNotif : InGameNotifPanel
{
    [Space]
    [Header("ERROR NOTIF REFERENCES")]
    [SerializeField] private Image errorIcon = null;
    
    private readonly string NO_INTERNET_SPRITE = "NoInternetIcon"; 
    private readonly string ERROR_SPRITE = "SadFaceIcon"; 
    
    public override void InitUI()
    {
        switch (_notifType)
        {
            case InGameNotifType.Error:
                errorIcon.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(ERROR_SPRITE);
                break;
            case InGameNotifType.Internet:
                errorIcon.sprite = WordOnAssetLoader.LoadSpriteAssetFromCurrentAtlas(NO_INTERNET_SPRITE);
                break;
            // Any other type keeps whatever sprite the icon already shows and only logs an error.
            default:
                PSGameUtil.LoggerError("ErrorInGameNotif", "InitUI", "Something went wrong");
                break;   
        }
    }
}
