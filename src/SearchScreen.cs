/*
 * Drives a friend search screen: as the user types, input-field value callbacks toggle the
 * recommended list, the labels and the result sections, and a search is sent through
 * SearchDataManager whose OnSearchComplete event rebuilds the results. Results fall into two
 * sections: local friends whose names start with the typed text, and an other section of server
 * profiles not already in that friend list, topped up with matching bot profiles. Row objects are
 * pooled in _searchPanels: each rebuild parks them under a hidden container, and GetSearchPrefab
 * hands them out again before instantiating new ones. Most user actions also send tracking
 * counters.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using WELREREN;
using ZallaVan;
using ObsaRioCore;
using WellaLor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SearchScreen : TweenedScreen
{
    [Space(10), Header("GAMEOBJECT REFERENCES"), SerializeField] private WELRERENInputField _searchInputfield;
    /// <summary>
    /// Overlay kept active while the field is empty, so the search button reads as disabled.
    /// </summary>
    [SerializeField] private GameObject _searchButtonDisabledLayer;
    [SerializeField] private RectTransform _recommendedSectionRt;
    [SerializeField] private RectTransform _friendSectionRt;
    [SerializeField] private RectTransform _otherSectionRt;
    [SerializeField] private WELRERENText _searchLabelText;
    [SerializeField] private WELRERENText _showingResultLabelText;
    [SerializeField] private WELRERENText _noResultText;
    [SerializeField] private GameObject _searchLabelSection;
    [SerializeField] private GameObject _showingResultLabelSection;
    [SerializeField] private RectTransform _contentRt;
    /// <summary>
    /// Parking parent for pooled rows that are not currently displayed.
    /// </summary>
    [SerializeField] private RectTransform _hiddenPanelContainerTransform;
    [SerializeField] private GameObject _searchAndShowResultLabelSection;
    
    [Space(10), Header("ASSET REFERENCES"), SerializeField] private AssetBundleReference<GameObject> _searchFriendPrefab;

    /// <summary>
    /// %INPUTFIELD_TEXT% is replaced with the current input text before display, here and in
    /// SHOWING_RESULT_TEXT.
    /// </summary>
    private const string NO_RESULT_TEXT = "Sorry! no results found for '%INPUTFIELD_TEXT%'\nTry using a different keyword";
    private const string SHOWING_RESULT_TEXT = "Showing results for \"%INPUTFIELD_TEXT%\"";
    private const string NO_INTERNET_TEXT = "Uh-Oh! no internet found\nTry again after reconnecting";
    
    /// <summary>
    /// Refilled from FriendsUIController on every prefix match.
    /// </summary>
    private List<FriendDataModel> _friendData;
    private List<RecommendedFriendDataModel> _recommendedFriendData;
    private bool _recommendedSectionShown;
    /// <summary>
    /// Every row object this screen has handed out, shown or parked; created lazily by
    /// GetSearchPrefab.
    /// </summary>
    private List<GameObject> _searchPanels;
    /// <summary>
    /// Last term sent to the server; SearchUser skips a request equal to it, and it is cleared when
    /// the field is emptied.
    /// </summary>
    private string _recentSearchString;
    /// <summary>
    /// Caps the other section only when topping up with bots; usable server profiles are all added
    /// even past this number.
    /// </summary>
    private const int MAX_PROFILES_ALLOWED_IN_OTHER_SECTION = 20;

    /// <summary>
    /// Subscribes to the static completion event; OnDestroy removes it so the event does not keep
    /// calling a destroyed screen.
    /// </summary>
    private void Awake()
    {
        SearchDataManager.OnSearchComplete += OnSearchComplete;
        _recommendedSectionShown = false;
        _recentSearchString = string.Empty;
        AssignInputfieldCallbacks();
    }

    /// <summary>
    /// Each OnValueChanged listener runs on every edit with the new text, in the order added; most
    /// act on only one of empty or non-empty, so emptying the field restores the initial layout
    /// while typing just hides the recommended section and shows the hint row.
    /// </summary>
    private void AssignInputfieldCallbacks()
    {
        _searchInputfield.OnInputfieldClicked += OnInputfieldClicked;
        _searchInputfield.OnEndEdit.AddListener(OnEndEdit);
        _searchInputfield.OnValueChanged.AddListener(CheckAndSetSearchButtonState);
        _searchInputfield.OnValueChanged.AddListener(CheckAndHideRecommenedSection);
        _searchInputfield.OnValueChanged.AddListener(CheckAndShowSearchLabelSection);
        _searchInputfield.OnValueChanged.AddListener(CheckAndShowShowResultLabelSection);
        _searchInputfield.OnValueChanged.AddListener(CheckAndShowScrollViewContent);
        _searchInputfield.OnValueChanged.AddListener(CheckAndShowNoResultText);
        _searchInputfield.OnValueChanged.AddListener(CheckAndShowSearchAndShowResultLabelSection);
        _searchInputfield.OnValueChanged.AddListener(CheckAndShowFriendsSection);
        _searchInputfield.OnValueChanged.AddListener(CheckAndShowOtherSection);
        _searchInputfield.OnValueChanged.AddListener(CheckAndResetRecentSearchString);
    }

    #region SCREEN CONTROLLER
    public override void PostShow()
    {
        base.PostShow();
        SetupSearchScreenUI();
        Track.TrackCounter("dialog", "", "", "friends_search", "view", "", "", "", "");
    }

    /// <summary>
    /// Puts the screen in its empty-text state each time it is shown: button disabled, recommended
    /// list rebuilt, result labels hidden, then the field is focused.
    /// </summary>
    private void SetupSearchScreenUI()
    {
        CheckAndSetSearchButtonState("");
        CheckAndHideRecommenedSection("");
        CheckAndShowSearchLabelSection("");
        CheckAndShowShowResultSection("");
        CheckAndShowScrollViewContent("");
        CheckAndShowNoResultText("");
        StartCoroutine(CheckAndShowKeyboard());
    }

    private void CheckAndSetSearchButtonState(string inputfieldText) => _searchButtonDisabledLayer.SetActive(string.IsNullOrEmpty(inputfieldText));

    /// <summary>
    /// With text present the hint asks for a tap on search; the hint is hidden again when results
    /// arrive.
    /// </summary>
    private void CheckAndShowSearchLabelSection(string inputfieldText)
    {
        if (string.IsNullOrEmpty(inputfieldText))
        {
            _searchLabelSection.SetActive(false);
            return;
        }
        _searchLabelSection.SetActive(true);
        _searchLabelText.text = "Tap on search button to check results";
    }

    /// <summary>
    /// Acts only on empty text; non-empty text leaves an existing results label in place until the
    /// next search completes.
    /// </summary>
    private void CheckAndShowShowResultLabelSection(string inputfieldText)
    {
        if (string.IsNullOrEmpty(inputfieldText))
        {
            _showingResultLabelSection.SetActive(false);
            _showingResultLabelText.text = "";
        }
    }

    private void CheckAndShowShowResultSection(string inputfieldText)
    {
        if (string.IsNullOrEmpty(inputfieldText))
        {
            _showingResultLabelSection.SetActive(false);
        }
    }

    /// <summary>
    /// Only re-shows the content; hiding it happens on the no-result and no-internet paths.
    /// </summary>
    private void CheckAndShowScrollViewContent(string inputfieldText)
    {
        if(!string.IsNullOrEmpty(inputfieldText))
        {
            _contentRt.gameObject.SetActive(true);
        }
    }

    private void CheckAndShowNoResultText(string inputfieldText)
    {
        if (!string.IsNullOrEmpty(inputfieldText))
        {
            _noResultText.gameObject.SetActive(false);
        }
    }

    private void CheckAndShowSearchAndShowResultLabelSection(string inputfieldText)
    {
        if (!string.IsNullOrEmpty(inputfieldText))
        {
            _searchAndShowResultLabelSection.SetActive(true);
        }
        else
        {
            _searchAndShowResultLabelSection.SetActive(false);
        }
    }

    private void CheckAndShowFriendsSection(string inputfieldText)
    {
        if (string.IsNullOrEmpty(inputfieldText))
        {
            _friendSectionRt.gameObject.SetActive(false);
        }
    }

    private void CheckAndShowOtherSection(string inputfieldText)
    {
        if (string.IsNullOrEmpty(inputfieldText))
        {
            _otherSectionRt.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Static, so the cap of MAX_TOUCH_TRACKINGS_SENT click events is shared by every instance of
    /// this screen; nothing here resets it.
    /// </summary>
    private static int _screenTouchTrackCount = 0;
    private const int MAX_TOUCH_TRACKINGS_SENT = 5;
    /// <summary>
    /// Clearing the field forgets the last search, so the same term can be searched again after
    /// retyping it.
    /// </summary>
    private void CheckAndResetRecentSearchString(string inputfieldText)
    {
        if (string.IsNullOrEmpty(inputfieldText))
        {
            _recentSearchString = "";
        }
    }

    /// <summary>
    /// Selects the input field half a second after SetupSearchScreenUI starts this coroutine,
    /// giving it focus.
    /// </summary>
    private IEnumerator CheckAndShowKeyboard()
    {
        yield return new WaitForSeconds(0.5f);
        _searchInputfield.Select();
    }

    /// <summary>
    /// Empty text rebuilds the recommended list every time, parking any result rows first.
    /// </summary>
    private void CheckAndHideRecommenedSection(string inputfieldText)
    {
        if (string.IsNullOrEmpty(inputfieldText))
        {
            _recommendedSectionRt.gameObject.SetActive(true);
            SetupRecommendedSection();
        }
        else
        {
            _recommendedSectionRt.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// With no recommendations the section is hidden and existing rows are left as they are;
    /// otherwise every pooled row is parked and one row is reissued from the pool per
    /// recommendation.
    /// </summary>
    private void SetupRecommendedSection()
    {
        _recommendedFriendData = FriendsUIController.instance.GetRecommendedFriendsList();
        if (_recommendedFriendData.Count == 0)
        {
            _recommendedSectionRt.gameObject.SetActive(false);
            return;
        }

        if (_searchPanels != null)
        {
            for (int i = 0; i < _searchPanels.Count; i++)
            {
                _searchPanels[i].gameObject.SetActive(false);
                _searchPanels[i].transform.SetParent(_hiddenPanelContainerTransform, false);
            }
        }

        for (int i = 0; i < _recommendedFriendData.Count; i++)
        {
            GameObject temp = GetSearchPrefab(i);
            SearchFriendPanel tempSearchFriendPanel = temp.GetComponent<SearchFriendPanel>();
            // SetParent keeps world position here, so scale is reset to one afterwards to undo any
            // scale change from the reparent.
            tempSearchFriendPanel.transform.SetParent(_recommendedSectionRt);
            tempSearchFriendPanel.transform.localScale = Constants.VECTOR3_ONE;
            tempSearchFriendPanel.Init(_recommendedFriendData[i]);
            temp.SetActive(true);
            // Re-adding at the end of the pool is what lets GetSearchPrefab reuse rows, since it
            // takes from the front.
            _searchPanels.Add(temp);
        }
    }
    /// <summary>
    /// Only the keyboard Done key searches; other end-edit reasons are ignored. The tap sound plays
    /// only for non-empty text, and SearchUser itself drops empty or repeated terms.
    /// </summary>
    private void OnEndEdit(string text, AdvancedInputFieldPlugin.EndEditReason endEditReason)
    {
        if (endEditReason == AdvancedInputFieldPlugin.EndEditReason.KEYBOARD_DONE)
        {
            Track.TrackCounter("dialog", "", "", "friends_search", "search", "native", text, "", "");
            if (!string.IsNullOrEmpty(_searchInputfield.text))
            {
                SoundController.instance.PlayTapSound();
            }
            SearchUser(text);
        }
    }

    /// <summary>
    /// Without internet, results are hidden and the no-result text shows the no-internet message
    /// instead; no request is sent.
    /// </summary>
    public void SearchButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "friends_search", "search", "icon", _searchInputfield.text, "", "");
        SoundController.instance.PlayTapSound();
        if(!UIController.instance.CheckForInternet(false))
        {
            _contentRt.gameObject.SetActive(false);
            _noResultText.gameObject.SetActive(true);
            StringBuilder noIntText = new StringBuilder();
            noIntText.Append(NO_INTERNET_TEXT);
            _noResultText.text = noIntText.ToString();
            return;
        }

        SearchUser(_searchInputfield.text);
    }

    /// <summary>
    /// Receives the profile ids found by the server; prefix matching and the labels below use the
    /// field's current text.
    /// </summary>
    private void OnSearchComplete(List<string> searchProfileListFromServer)
    {
        // Park every existing row before rebuilding; GetSearchPrefab takes them back below.
        if (_searchPanels != null)
        {
            for (int i = 0; i < _searchPanels.Count; i++)
            {
                _searchPanels[i].gameObject.SetActive(false);
                _searchPanels[i].transform.SetParent(_hiddenPanelContainerTransform, false);
            }
        }

        int searchProfileCount = searchProfileListFromServer.Count;
        Track.TrackCounter("dialog", "", "", "friends_search", "search", "success", searchProfileCount.ToString(), "", "");
        // Friends are matched locally and case-insensitively by name prefix; server results
        // already in this list are skipped so a person appears only in the friends section.
        List<FriendDataModel> friendListWithSamePrefix = GetFriendsWithSamePrefix(_searchInputfield.text);
        List<FriendDataModel> searchProfileFilteredWithAddedFriends = new List<FriendDataModel>();
        for (int i = 0; i < searchProfileCount; i++)
        {
            ProfileData tempProfileData = ProfileManager.profileManager.GetProfile(searchProfileListFromServer[i]);

            bool exist = CheckIfSearchedUserAlreadyExistInFriendsList(tempProfileData.RefId,
                friendListWithSamePrefix);
            bool searchNameEmptyCheck = string.IsNullOrEmpty(tempProfileData.Name); //if search name is empty, we don't show
            
            if (exist || searchNameEmptyCheck)
            {
                continue;
            }
            searchProfileFilteredWithAddedFriends.Add(new FriendDataModel
            {
                FriendType = FriendType.None,
                ProfileData = ProfileManager.profileManager.GetProfile(searchProfileListFromServer[i]),
                SyncId = searchProfileListFromServer[i]
            });
        }

        int searchProfileFilteredCount = searchProfileFilteredWithAddedFriends.Count;
        // Example: 15 usable server profiles leave 5 slots; with 8 matching bots only the first 5
        // by bot name are added, with 3 bots all 3 are added and allowedBotProfileCount becomes 3.
        int remainingProfilesAllowedInOtherSection = MAX_PROFILES_ALLOWED_IN_OTHER_SECTION - searchProfileFilteredCount;
        int allowedBotProfileCount = remainingProfilesAllowedInOtherSection;
        if (remainingProfilesAllowedInOtherSection > 0)
        {
            // The prefix is lowercased here because GetBotSyncIdList compares it against lowercase
            // first names without lowering it again.
            List<FriendDataModel> botSyncIdList = GetBotSyncIdList(_searchInputfield.text.ToLower(),
                friendListWithSamePrefix);
            
            if (botSyncIdList.Count < remainingProfilesAllowedInOtherSection)
            {
                allowedBotProfileCount = botSyncIdList.Count;
            }
            List<FriendDataModel> bosIdListWithAllowedCount = botSyncIdList.GetRange(0, allowedBotProfileCount);
            searchProfileFilteredWithAddedFriends.AddRange(bosIdListWithAllowedCount);
        }

        searchProfileFilteredCount = searchProfileFilteredWithAddedFriends.Count;

        // Uses the raw server count, so the no-result message appears only when the server, the
        // friend prefix match and the bot top-up all give nothing.
        int totalSearchCount = searchProfileCount + friendListWithSamePrefix.Count + allowedBotProfileCount;
        if (totalSearchCount == 0)
        {
            _contentRt.gameObject.SetActive(false);
            _searchLabelSection.SetActive(false);
            _noResultText.gameObject.SetActive(true);
            StringBuilder noSearchResultText = new StringBuilder();
            noSearchResultText.Append(NO_RESULT_TEXT);
            noSearchResultText.Replace("%INPUTFIELD_TEXT%", _searchInputfield.text);
            _noResultText.text = noSearchResultText.ToString();
            _showingResultLabelText.text = "";
            _showingResultLabelSection.SetActive(false);
        }
        else
        {
            _contentRt.gameObject.SetActive(true);
            _showingResultLabelSection.SetActive(true);
            StringBuilder showResultText = new StringBuilder();
            showResultText.Append(SHOWING_RESULT_TEXT);
            showResultText.Replace("%INPUTFIELD_TEXT%", _searchInputfield.text);
            _showingResultLabelText.text = showResultText.ToString();
            _noResultText.gameObject.SetActive(false);
            _searchLabelSection.SetActive(false);
        }

        // Friend rows take pool indices 0 to F-1 and other rows continue from F, so each row gets
        // a distinct index and the pool is used up before new prefabs are instantiated.
        int friendSectionCount = 0;
        int friendListWithSamePrefixCount = friendListWithSamePrefix.Count; 
        for (int i = 0; i < friendListWithSamePrefixCount; i++)
        {
            GameObject tempGameObject = GetSearchPrefab(i);
            tempGameObject.transform.SetParent(_friendSectionRt);
            tempGameObject.SetActive(true);
            tempGameObject.transform.localScale = Constants.VECTOR3_ONE;
            SearchFriendPanel tempSearchFriendPanel = tempGameObject.GetComponent<SearchFriendPanel>();
            tempSearchFriendPanel.Init(friendListWithSamePrefix[i]);
            _searchPanels.Add(tempGameObject);
            friendSectionCount++;
        }
        
        if (friendSectionCount == 0)
        {
            _friendSectionRt.gameObject.SetActive(false);
        }
        else
        {
            _friendSectionRt.gameObject.SetActive(true);
        }
        
        if (searchProfileFilteredCount == 0)
        {
            _otherSectionRt.gameObject.SetActive(false);
        }
        else
        {
            _otherSectionRt.gameObject.SetActive(true);
        }

        for (int i = 0; i < searchProfileFilteredWithAddedFriends.Count; i++)
        {
            GameObject tempGameObject = GetSearchPrefab(i + friendSectionCount);
            tempGameObject.transform.SetParent(_otherSectionRt);
            tempGameObject.SetActive(true);
            tempGameObject.transform.localScale = Constants.VECTOR3_ONE;
            SearchFriendPanel tempSearchFriendPanel = tempGameObject.GetComponent<SearchFriendPanel>();
            tempSearchFriendPanel.Init(searchProfileFilteredWithAddedFriends[i]);
            _searchPanels.Add(tempGameObject);
        }
        // Forces the layout groups under the content to update now, so the newly parented rows are
        // sized in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_contentRt);
    }

    /// <summary>
    /// For an index below the pool size, removes and returns the first pooled row; otherwise
    /// instantiates a new prefab. Callers add the row back at the end, so with a pool of 6, indices
    /// 0 to 5 reuse rows and index 6 creates one.
    /// </summary>
    private GameObject GetSearchPrefab(int index)
    {
        // An empty pool is also replaced by a fresh list.
        if (_searchPanels == null || _searchPanels.Count == 0)
        {
            _searchPanels = new List<GameObject>();
        }

        int count = _searchPanels.Count;
        if (index < count)
        {
            GameObject szTemp = _searchPanels[0];
            _searchPanels.RemoveAt(0);
            return szTemp;
        }

        return Instantiate(_searchFriendPrefab.GetAsset());
    }

    /// <summary>
    /// Empty text and a repeat of the last searched term send no request.
    /// </summary>
    private void SearchUser(string userToSearch)
    {
        if (string.IsNullOrEmpty(userToSearch) || _recentSearchString.Equals(userToSearch))
        {
            return;
        }
        SearchDataManager.instance.SearchUser(userToSearch);
        _recentSearchString = userToSearch;
    }

    /// <summary>
    /// Linear match of the id against the SyncId of each given friend.
    /// </summary>
    private bool CheckIfSearchedUserAlreadyExistInFriendsList(string syncId, List<FriendDataModel> friendListWithSamePrefix)
    {
        int friendCount = friendListWithSamePrefix.Count;
        for (int i = 0; i < friendCount; i++)
        {
            if (friendListWithSamePrefix[i].SyncId.Equals(syncId))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// An empty prefix matches every friend, since every string starts with the empty string.
    /// </summary>
    private List<FriendDataModel> GetFriendsWithSamePrefix(string prefix)
    {
        List<FriendDataModel> friendListWithSamePrefix = new List<FriendDataModel>();
        _friendData = FriendsUIController.instance.GetFriendsListToShow();
        int friendCount = _friendData.Count;
        for (int i = 0; i < friendCount; i++)
        {
            ProfileData friendProfileData = _friendData[i].ProfileData;
            if (friendProfileData.Name.ToLower().StartsWith(prefix.ToLower()))
            {
                friendListWithSamePrefix.Add(_friendData[i]);
            }
        }
        return friendListWithSamePrefix;
    }

    /// <summary>
    /// Collects bots whose first name starts with the already-lowercased prefix and whose refId is
    /// not a friend's SyncId, ordered by full bot name through the SortedDictionary. Add throws if
    /// two matching bots share a name, so bot names must be unique.
    /// </summary>
    private List<FriendDataModel> GetBotSyncIdList(string prefixSearched, List<FriendDataModel> friendListWithSamePrefix)
    {
        SortedDictionary<string, FriendDataModel> nameToBotProfileData = new SortedDictionary<string, FriendDataModel>();
        List<FriendDataModel> botProfileList = new List<FriendDataModel>();

        List<Stat> botStats = WordOnAssetLoader.instance.BotStatsScriptableObject.stats;
        for (int i = 0; i < botStats.Count; i++)
        {
            Stat stat = botStats[i];
            string firstName = Util.GetFirstName(stat.name).ToLower();
            
            if (firstName.StartsWith(prefixSearched) && !CheckIfSearchedUserAlreadyExistInFriendsList(stat.refId, friendListWithSamePrefix))
            {
                FriendDataModel temp = new FriendDataModel
                {
                    FriendType = FriendType.None,
                    ProfileData = ProfileManager.profileManager.GetProfile(stat.refId),
                    SyncId = stat.refId
                };
                
                nameToBotProfileData.Add(stat.name, temp);
            }
        }
        botProfileList = nameToBotProfileData.Values.ToList();
        return botProfileList;
    }

    public void OnInputfieldClicked()
    {
        Track.TrackCounter("dialog", "", "", "friends_search", "input_field", "", "", "", "");
    }

    public override void HardwareBackButtonPressed()
    {
        Track.TrackCounter("dialog", "", "", "friends_search", "back", "", "", "", "");
        base.HardwareBackButtonPressed();
    }
    
    /// <summary>
    /// Unhooks everything wired in Awake; RemoveAllListeners clears every listener on these two
    /// events, not only this screen's.
    /// </summary>
    private void OnDestroy()
    {
        _searchInputfield.OnInputfieldClicked -= OnInputfieldClicked;
        _searchInputfield.OnValueChanged.RemoveAllListeners();
        _searchInputfield.OnEndEdit.RemoveAllListeners();
        SearchDataManager.OnSearchComplete -= OnSearchComplete;
    }

    /// <summary>
    /// Reports the position of the first few taps along with the screen size, up to the shared cap.
    /// </summary>
    private void Update()
    {
        if (Input.GetMouseButtonDown(0) && _screenTouchTrackCount < MAX_TOUCH_TRACKINGS_SENT)
        {
            Vector3 tempMousePosVec = Input.mousePosition;
            // Sent as x_y, so a tap at (120, 300) sends 120_300.
            string tempMousePosition = tempMousePosVec.x.ToString() + "_" + tempMousePosVec.y.ToString();
            string screenPosition = Screen.width + "_" + Screen.height;
            Track.TrackCounter("dialog", "", "", "friends_search", "click", tempMousePosition, screenPosition, "", "");
            _screenTouchTrackCount++;
        }
    }
    #endregion
}
