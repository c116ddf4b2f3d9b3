/*
 * Shows the daily login reward card in one of three states, claimable, already claimed with a
 * countdown, or locked, and sends one view counter naming that state. The state comes from the
 * active DailyBonusEvent and its static checks, and the locked state disables the button.
 * CardClicked opens DailyLoginPopup only when the event is active, registered and has server data.
 */
using ZallaVan;
using WELREREN;
using static Tracking;
using UnityEngine;
using UnityEngine.UI;

public class PromoCardRightDLR : MonoBehaviour
{
        #region Serialized Fields

        [SerializeField] private WELRERENImage _raysImage;
        [SerializeField] private WELRERENText _heading;
        [SerializeField] private GameObject _daysTag;
        [SerializeField] private WELRERENText _daysTagText;
        [SerializeField] private WELRERENImage _promoCardPattern;
        [SerializeField] private Button _button;
        [SerializeField] private SpriteBundleReference _raysSpriteBundleReference;
        [SerializeField] private SpriteBundleReference _promoCardPatternBundleReference;
        #endregion

        #region Constants

        private const string DLR_LOCKED_TEXT = "Owly’s Daily Gift will  be here soon";
        private const string DAY_TAG_TEXT = "Day {DAY}";
        private const string DLR_CLAIMABLE_HEADING_TEXT = "Owly’s Daily Gift is here";
        private const string DLR_ALREADY_CLAIMED = "Bonus in \n{TIME}";

        #endregion

    #region Public APIs
    /// <summary>
    /// The button is made interactable again on every call, because only the locked branch turns it
    /// off and the home screen reuses this card across shows.
    /// </summary>
    public void Init()
        {
            var tracking = string.Empty;
            _raysImage.sprite = _raysSpriteBundleReference.GetAsset();
            _promoCardPattern.sprite = _promoCardPatternBundleReference.GetAsset();
            
            var featureEvent = (DailyBonusEvent)EventsManager.Instance.GetActiveEvent("DailyBonusEvent");
            _button.interactable = true;
            
            if (featureEvent != null && DailyBonusEvent.CanClaimDailyLoginReward())
            {
                _daysTag.SetActive(true);
                // Shows the day about to be claimed, which is progress plus one: progress 2 shows
                // "Day 3".
                _daysTagText.text = DAY_TAG_TEXT.Replace("{DAY}", (featureEvent.GetCurrentProgress()+1).ToString());
                _heading.text = DLR_CLAIMABLE_HEADING_TEXT;
                tracking = "dlr_toclaim";
            } 
            else if (featureEvent != null && !DailyBonusEvent.CanClaimDailyLoginReward() && DailyBonusEvent.IsFeatureExperimentOn())
            {
                _daysTag.SetActive(true);
                _daysTagText.text = DAY_TAG_TEXT.Replace("{DAY}", featureEvent.GetCurrentProgress().ToString());
                var currentDateTime = System.DateTime.Now;
                var nextDayDateTime = System.DateTime.Now.AddDays(1).Date;
         
                var diffDateTime = nextDayDateTime - currentDateTime;
                // Uses the Hours component of the gap to the next midnight, so 3:20 remaining
                // shows "3 hrs" and 0:45 shows "45 min".
                if (diffDateTime.Hours > 0)
                {
                    _heading.text = DLR_ALREADY_CLAIMED.Replace("{TIME}", diffDateTime.Hours + " hrs");
                }
                else
                {
                    _heading.text = DLR_ALREADY_CLAIMED.Replace("{TIME}", (diffDateTime.Minutes) + " min");
                }
                
                tracking = "dlr_claimed";
            }
            else
            {
                _heading.text = DLR_LOCKED_TEXT;
                _daysTag.SetActive(false);
                _button.interactable = false;
                tracking = "dlr_locked";
            }
        
            Track.TrackCounter("promo_section", "", "view", tracking);
        }

        #endregion

        #region Click Callbacks

        public void CardClicked()
        {
            // The popup needs an active event, a registered DailyBonusEvent and its server data;
            // the counter after this block is sent whether or not the popup opens.
            if (DailyBonusEvent.IsEventActive())
            {
                Track.TrackCounter("main", "footer", "game", "daily_bonus");
                DailyBonusEvent dailyLoginRewardEvent = (DailyBonusEvent)(EventsManager.Instance.GetActiveEvent("DailyBonusEvent"));
                if (dailyLoginRewardEvent != null && dailyLoginRewardEvent.EventServerData != null)
                {
                    PSScreenManager.ShowPopup<DailyLoginPopup>();
                }
            }
            Track.TrackCounter("main", "footer", "game", "daily_bonus");
        }

        #endregion
}
