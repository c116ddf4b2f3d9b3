/*
 * Confirmation popup offering Facebook login or guest play; "not now" hides itself and opens the
 * guest-name popup. Each view and choice is tracked under guest_confirm.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;

public class LoginConfirmationPopup : PopupScreen
{
    [SerializeField] RectTransform panelRect;
    [SerializeField] WELRERENImage overlay;

    public override void PostShow()
    {
        Track.TrackCounter("dialog", "", "", "guest_confirm", "view");
    }

    public override void IntroAnimation()
    {
        AnimationManager.instance.AnimateSlideupPopupNew(panelRect, overlay);
    }

    public void FacebookLoginClicked()
    {
        FacebookWrappper.Login();
        Track.TrackCounter("dialog", "", "", "guest_confirm", "fb_connect");
    }

    public void NotNowClicked()
    {
        CheckHide();
        PSScreenManager.ShowPopup<AnonymousLogin>();
        Track.TrackCounter("dialog", "", "", "guest_confirm", "guest");
    }
}
