using WellaLor;

/// <summary>
/// First screen for a player who is not signed in: connect with Facebook or go on as a guest.
/// Whoever finishes the sign-in hides it through instance.
/// </summary>
public class LoginScreen : TweenedScreen
{
    public static LoginScreen instance;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void FacebookLoginClicked()
    {
        FacebookWrappper.Login();
    }

    public void GuestLoginClicked()
    {
        PSScreenManager.ShowPopup<LoginConfirmationPopup>();
    }

    /// <summary>
    /// There is nothing behind the login screen to go back to, so back only closes its popups.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        if (Popups != null && Popups.Count > 0)
        {
            base.HardwareBackButtonPressed();
        }
    }
}
