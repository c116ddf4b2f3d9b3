/*
 * The friends part of the friends screen. It fills the card scroll from the list that
 * FriendsUIController returns, chooses between the Facebook connect prompt, the no-friends
 * placeholder and neither, and shows the friend count. Setup runs when login completes, when
 * Facebook friends are fetched, and when RaiseOnRefreshFriendSection is called. It also runs when
 * the screen shows. Passing true as the first argument fades out the current placeholder and
 * animates the count.
 */
using DG.Tweening;
using WELREREN;
using ZallaVan;
using UnityEngine;

public class FriendsSection : MonoBehaviour {
    
    [SerializeField] private FriendsSectionScroll _friendsSectionScroll;
    [SerializeField] private CanvasGroup _fbConnectSection;
    [SerializeField] private CanvasGroup _noFriendsSection;
    [SerializeField] private WELRERENText _friendsHeaderText;
    [SerializeField] private WELRERENImage _owlArtImage;

    private string FRIENDS_HEADER_TEXT = "FRIENDS({COUNT})";

    private int totalFriendsCount = 0;
    private const float SECTION_FADE_TIME = 0.33f;
    private const float TIME_4_FRAMES = 0.06f;
    private const float TIME_6_FRAMES = 0.1f;
    private readonly Vector3 TEXT_SCALE = new Vector3(1.2f, 1.2f, 1);

    [SerializeField] private AssetBundleReference<Sprite> _owlArtSprite;

    /// <summary>
    /// A static multicast delegate: each live section subscribes in Awake, so one raise refreshes
    /// all of them. Nothing happens when none exist.
    /// </summary>
    private delegate void OnRefreshFriendSection(params object[] args);
    private static OnRefreshFriendSection onRefreshFriendSection;

    /// <summary>
    /// Public and static, so other code can read whether the last Setup asked for the card
    /// animation.
    /// </summary>
    public static bool CardAnimationToBePlayed = false;

    public static void RaiseOnRefreshFriendSection(params object[] args) {
        onRefreshFriendSection?.Invoke(args);
    }

    /// <summary>
    /// Each subscription here is removed in OnDestroy. They must stay paired, or the static events
    /// would call Setup on destroyed sections.
    /// </summary>
    private void Awake() {
        PSEngineEvents.onLoginFlowComplete += Setup;
        onRefreshFriendSection += Setup;
        FriendsDataManager.OnFacebookFriendsFetched += RefreshFriendsSection;
    }

    private void RefreshFriendsSection() {
        Setup();
    }

    public void Setup(params object[] args) {
        // The static list is assigned before anything else, because the count, the header and the
        // scroll all read it.
        FriendsSectionScroll.FriendsCardDataModelList = FriendsUIController.instance.GetFriendsListToShow();
        totalFriendsCount = FriendsSectionScroll.FriendsCardDataModelList.Count;
        CardAnimationToBePlayed = false;

        // Only a bool in the first position turns the animation on. For example,
        // RaiseOnRefreshFriendSection(true) animates, while no arguments or a non-bool argument
        // leave it off.
        if (args.Length > 0 && args[0] is bool) {
            CardAnimationToBePlayed = (bool)args[0];
        }

        // When animated, section visibility is decided only after the placeholder fade ends. The
        // header goes through the count animation.
        if (CardAnimationToBePlayed) {
            PlaySectionFadeAnimation(SetupFriendSection);
            PlayFriendHeaderTextAnimation();
        } else {
            SetupFriendSection();
            // The header shows just the number, for example "3".
            _friendsHeaderText.text = totalFriendsCount.ToString();
        }

        SetupFriendsScroll();
    }

    public void SendViewTracking() {
        string f = "not_connected";

        if (Util.IsFbLoggedIn()) {
            f = "connected";
        }

        // r is online friends and real friends joined by "_", for example "2_5".
        string r = FriendsUIController.instance.OnlineFriends + "_" + FriendsUIController.instance.RealFriends;
        Track.TrackCounter("main", "footer", "friends", "view", f, totalFriendsCount.ToString());
        Track.TrackCounter("friends", "friends_sec", "view", FriendsDataManager.FriendsDataManagerInstance.GetFacebookFriendsCount().ToString(), FriendsDataManager.FriendsDataManagerInstance.GetIngameFriendsCount().ToString(), FriendsUIController.instance.RecentlyAddedFriendsCount.ToString(), r);
    }

    public void OnDrag() {
        Track.TrackCounter("friends", "friends_sec", "swipe");
    }

    /// <summary>
    /// On start the header reads "0", then holds for the 0.33 s fade. It grows to 120% from 0.33 to
    /// 0.39 s. At 0.49 s it switches to the real count and shrinks back to normal size by 0.59 s.
    /// </summary>
    private void PlayFriendHeaderTextAnimation() {

        Sequence sq = DOTween.Sequence();
        sq.AppendInterval(SECTION_FADE_TIME);

        sq.OnStart(() => { _friendsHeaderText.text = "0"; });
        sq.Insert(SECTION_FADE_TIME, _friendsHeaderText.transform.DOScale(TEXT_SCALE, TIME_4_FRAMES));
        sq.InsertCallback(0.49f, () => { _friendsHeaderText.text = totalFriendsCount.ToString(); });
        sq.Insert(0.49f, _friendsHeaderText.transform.DOScale(Vector3.one, TIME_6_FRAMES));
    }

    

    /// <summary>
    /// Only the active placeholder is faded, with no-friends checked first. OnKill fires when the
    /// finished tween is killed; it restores alpha to 1 so the object can be shown again, then runs
    /// the callback. If neither placeholder is active, no tween starts and the callback does not
    /// run.
    /// </summary>
    private void PlaySectionFadeAnimation(System.Action callback) {
        if (_noFriendsSection.gameObject.activeSelf) {
            _noFriendsSection.DOFade(0, SECTION_FADE_TIME).OnKill(() => {
                _noFriendsSection.alpha = 1;
                callback?.Invoke();
            });
        } else if (_fbConnectSection.gameObject.activeSelf) {
            _fbConnectSection.DOFade(0, SECTION_FADE_TIME).OnKill(() => {
                _fbConnectSection.alpha = 1;
                callback?.Invoke();
            });
        }
    }

    private void SetupFriendSection() {
        long screenShownCount = LastScreenShownTimes.Instance.GetTotalShownCountForScreen<FriendsScreenV2>();

        // The connect prompt appears only when three things hold together: the screen has never
        // been counted as shown, Facebook is not logged in, and there are no friends. Otherwise
        // the no-friends placeholder shows only when the count is zero, and any friend hides both.
        if (screenShownCount == 0 && !Util.IsFbLoggedIn() && totalFriendsCount == 0) {
            _noFriendsSection.gameObject.SetActive(false);
            _fbConnectSection.gameObject.SetActive(true);
            _owlArtImage.sprite = _owlArtSprite.GetAsset();
        } else {
            if (totalFriendsCount > 0) {
                _fbConnectSection.gameObject.SetActive(false);
                _noFriendsSection.gameObject.SetActive(false);
            } else {
                _fbConnectSection.gameObject.SetActive(false);
                _noFriendsSection.gameObject.SetActive(true);
            }
        }
    }

    private void SetupFriendsScroll() {
        // Reads the static list that Setup assigned just before this call.
        _friendsSectionScroll.ShowFriendsCards();
    }

    public void FacebookButtonClicked() {
        SoundController.instance.PlayTapSound();
        FacebookWrappper.Login();
        Track.TrackCounter("main", "footer", "friends", "fb_connect");
    }

    /// <summary>
    /// Unsubscribes the same handlers that Awake added, so the static events drop this destroyed
    /// object.
    /// </summary>
    private void OnDestroy() {
        PSEngineEvents.onLoginFlowComplete -= Setup;
        onRefreshFriendSection -= Setup;
        FriendsDataManager.OnFacebookFriendsFetched -= RefreshFriendsSection;
    }
}
