/*
 * The friends tab screen. On each show it sets up the friends and recommended sections, records
 * the view, and clears the friends notification time. It also logs the positions of the first five
 * taps in the app session, as well as search and invite actions.
 */
using WellaLor;
using PSCommon.Game;
using UnityEngine;

public class FriendsScreenV2 : TweenedScreen {
    
    [SerializeField] private RecommendedSection _recommendedSection;
    [SerializeField] private FriendsSection _friendsSection;

    private const int MAX_TOUCH_TRACKINGS_SENT = 5;
    /// <summary>
    /// Static, so the cap of five tap events holds across every instance of this screen for the
    /// whole session, not per showing.
    /// </summary>
    private static int _screenTouchTrackCount = 0;

    public override void PostShow() {
        // The friends section must be set up before its view tracking, because tracking reads the
        // friend count that Setup stores.
        _friendsSection.Setup();
        _friendsSection.SendViewTracking();
        _recommendedSection.Setup();

        // Incremented after the sections are set up. On the first showing FriendsSection therefore
        // still reads a shown count of 0 and can offer the Facebook connect prompt.
        LastScreenShownTimes.Instance.IncrementTotalShownCountForScreen<FriendsScreenV2>(false);
        FriendsDataManager.FriendsDataManagerInstance.ResetJewelNotifTime();

        Track.TrackCounter("main", "footer", "game", "friends");
    }

    public void SearchButtonClicked(string trackF = "") {
        FriendsUIController.instance.ShowSearchScreen();
        Track.TrackCounter("main", "footer", "friends", "search", trackF);
    }
    public void SearchIconClicked() {
        SearchButtonClicked("icon");
    }

    public void SearchInputClicked() {
        SearchButtonClicked("input_field");
    }

    public void InviteButtonClicked() {
        SoundController.instance.PlayTapSound();
        Util.ShareTo(PlayerPrefs.GetString("friends_screen"), "Can you beat me in a game of Word Bingo?\nDownload now for free! ", "", "", "friends");
        Track.TrackCounter("main", "footer", "friends", "invite");
    }

    private void Update() {
        // Mouse button 0 also covers a first touch. The event records the press point and screen
        // size as strings such as "540_960" and "1080_1920".
        if(Input.GetMouseButtonDown(0) && _screenTouchTrackCount < MAX_TOUCH_TRACKINGS_SENT) {
            Vector3 clickPoint = Input.mousePosition;
            string f = clickPoint.x + "_" + clickPoint.y;
            string g = Screen.width + "_" + Screen.height;
            Track.TrackCounter("main", "footer", "friends", "click", f, g);
            _screenTouchTrackCount++;
        }
    }
}
