/*
 * Loading popup that can show a caller-supplied message and hides itself when the login flow
 * completes. Initialize subscribes to PSEngineEvents.onLoginFlowComplete, and OnDestroy
 * unsubscribes. parameters[0] must be a bool and parameters[1] a string; fewer items or other
 * types make Initialize throw.
 */
using UnityEngine;
using WELREREN;
using WellaLor;

public class LoadingScreen : PopupScreen
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELRERENText loadingText;
    [SerializeField] private WELRERENImage loadingBgImage;

    private bool showScreen = false;
    private string textToShow;

    //========================================
    // PROCESS
    //========================================
    public override BaseScreen Initialize(params object[] parameters)
    {
        PSEngineEvents.onLoginFlowComplete += OnLoginComplete;
        showScreen = (bool)parameters[0];
        textToShow = (string)parameters[1];
        return base.Initialize(parameters);
    }

    private void OnDestroy()
    {
        PSEngineEvents.onLoginFlowComplete -= OnLoginComplete;
    }

    public override void PostShow()
    {
        base.PostShow();
        if (showScreen)
        {
            loadingText.text = textToShow;
        }
    }
    //========================================
    // EVENTS
    //========================================
    private void OnLoginComplete(params object[] args) {
        // When the flow was entered from the profile popup, the screen stays up.
        if (!EditProfileDummyPopup.ComingFromProfilePopup)
            CheckHide();
    }

    /// <summary>
    /// The empty override makes the hardware back button do nothing on this screen.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
    }
}
