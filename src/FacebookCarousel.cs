/*
 * Carousel card offering a coin reward for logging in to Facebook: Init shows the reward count,
 * and the button starts a login and tracks the click.
 */
using UnityEngine;
using UnityEngine.UI;

public class FacebookCarousel : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private WELREREN.WELRERENText _rewardText = null;
   
    public void Init()
    {
        _rewardText.text = Constants.FB_CONNECT_COINS_COUNT.ToString();
    }

    /// <summary>
    /// Login is started before the click is tracked.
    /// </summary>
    public void LoginButtonClicked()
    {
        FacebookWrappper.Login(true);
        Track.TrackCounter("main", "footer", "game", "fb_login", "", "", "", "", "");
    }
}
