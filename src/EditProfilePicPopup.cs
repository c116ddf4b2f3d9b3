/*
 * Popup for changing the player's profile picture. After it shows, the upload button is always on,
 * the Facebook-photo button appears only when the player is logged in to Facebook and the current
 * picture isn't already from Facebook, and the remove button appears unless no picture is set.
 * Each action plays a tap sound, hands off to the gallery chooser or ImageDataSet, asks to hide,
 * then sends a dialog counter tagged edit_pic with the action name.
 */
using WellaLor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class EditProfilePicPopup : PopupScreen
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private GameObject uploadPhotonButton;

    [SerializeField]
    private GameObject facebookPhotonButton;

    [SerializeField]
    private GameObject removePhotoButton;

    /// <summary>
    /// Set from the first Initialize parameter when one is passed, otherwise left empty.
    /// </summary>
    private string _editedName = "";

    public override BaseScreen Initialize(params object[] parameters)
    {

        if (parameters.Length != 0)
        {
            // A first parameter that is not a string throws InvalidCastException here, before base
            // initialization runs.
            _editedName = (string)parameters[0];
        }

        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        base.PostShow();
        // Buttons are refreshed on every show, so they match the picture type at that moment.
        CheckAndSetButtons();
        SendTracking("view");
    }

    private void CheckAndSetButtons()
    {
        uploadPhotonButton.SetActive(true);

        if (Util.IsFbLoggedIn() && Game.GameInstance.ProfilePicTypeSet != Game.ProfilePicType.FACEBOOK)
        {
            facebookPhotonButton.SetActive(true);
        }
        else
        {
            facebookPhotonButton.SetActive(false);
        }

        removePhotoButton.SetActive(Game.GameInstance.ProfilePicTypeSet == Game.ProfilePicType.NONE ? false : true);

    }

    private void SendTracking(string track_f = "")
    {
        Track.TrackCounter("dialog", "", "", "edit_pic", track_f, "", "", "", "");
    }

    public void UploadPhotoButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        Util.ChoosePhotoFromGallery();
        CheckHide();
        SendTracking("upload");
    }

    public void FacebookPhotoButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        ImageDataSet.imageDataSet.ChooseFBProfilePicture();
        CheckHide();
        SendTracking("fb_pic");
    }

    public void RemovePhotoButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        ImageDataSet.imageDataSet.RemoveUserProfilePicture();
        CheckHide();
        SendTracking("remove");
    }

    public void CrossButtonClicked()
    {
        SoundController.instance.PlayTapSound();
        // Closing reuses the back-button path, so both ways of closing send the close event
        // exactly once.
        HardwareBackButtonPressed();
    }

    public override void HardwareBackButtonPressed()
    {
        base.HardwareBackButtonPressed();
        SendTracking("close");
    }

    public override bool CheckHide()
    {
        return base.CheckHide();
    }
}
