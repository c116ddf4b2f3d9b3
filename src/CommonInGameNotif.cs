/*
 * Fills the shared notification panel's profile image from the profile data stored by Init, and
 * skips this when no image is assigned.
 */
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class CommonInGameNotif : InGameNotifPanel
{
    [Space]
    [Header("COMMON NOTIF REFERENCES")]
    [SerializeField] private ProfileImage profileImage = default;
    
    public override void InitUI()
    {
        if (profileImage == null)
        {
            return;
        }

        profileImage.Setup(_profileData);
    }
}
