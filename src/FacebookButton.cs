/*
 * Sets up a single button in one of two modes based on the Facebook login state. When logged in,
 * it opens the friends screen; otherwise it shows a reward ribbon and starts a login. Init stores
 * the caller's tracking callbacks, and each mode's click handler runs its callback before acting.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class FacebookButton : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private GameObject ribbon = null;
    [SerializeField] private WELREREN.WELRERENText rewardText = null;
    [SerializeField] private Button fbButton = null;
    [SerializeField] private WELREREN.WELRERENText buttonText = null;
    
    private System.Action _onFBClickTracking;
    private System.Action _onFriendsClickTracking;

    public void Init(System.Action onFBClickTracking, System.Action onFriendsClickTracking)
    {
        _onFriendsClickTracking = onFriendsClickTracking;
        _onFBClickTracking = onFBClickTracking;
        if (Util.IsFbLoggedIn())
        {
            HideRibbon();
        }
        else
        {
            ShowRibbon();
        }
    }

    private void HideRibbon()
    {
        ribbon.gameObject.SetActive(false);
        var sb = new StringBuilder();
        sb.Append("Facebook");
        sb.Append("\n");
        sb.Append("Friends");
        buttonText.text = sb.ToString();
        // Clearing listeners first keeps repeated Init calls from stacking handlers on one click.
        fbButton.onClick.RemoveAllListeners();
        fbButton.onClick.AddListener(() =>
        {
            // The tracking callbacks may be null; the ?. operator skips them.
            _onFriendsClickTracking?.Invoke();
            PSScreenManager.ShowScreen<FriendScreen>();
        });
    }

    private void ShowRibbon()
    {
        ribbon.gameObject.SetActive(true);
        var sb = new StringBuilder();
        sb.Append("FREE");
        sb.Append("\n");
        // The ribbon reads "FREE" over the reward count, on two lines.
        sb.Append(Constants.FB_CONNECT_COINS_COUNT);
        rewardText.text = sb.ToString();
        buttonText.text = "Login";
        fbButton.onClick.RemoveAllListeners();
        fbButton.onClick.AddListener(() =>
        {
            _onFBClickTracking?.Invoke();
            FacebookWrappper.Login(true); 
        });
    }
}
