/*
 * Lets the user pick between a local (device) account card and a server account card, and records
 * the pick in a static ServerLoginType. Initialize takes two sync ids and builds the local card
 * from in-game data. PopulateServerData later fills the server card and hides the loading screen,
 * and PostShow schedules the same hide after 2s as a fallback. Tapping a card checks connectivity
 * and opens a confirmation panel whose Yes button is rewired to ConfirmChooseDevice or
 * ConfirmChooseServer, which apply the choice.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using WELREREN;

public class MultipleLoginsPopup : WellaLor.PopupScreen
{
    private readonly Color32 LOCAL_SELECTED_COLOR = new Color32(255, 235, 163, 255); //Yellow
    private readonly Color32 SERVER_SELECTED_COLOR = new Color32(212, 223, 255, 255); //Blue
    /// <summary>
    /// oldSyncCache is the id used for the device choice and newSyncCache the id for the server
    /// choice. Both stay empty until Initialize receives two strings.
    /// </summary>
    private string oldSyncCache = "";
    private string newSyncCache = "";
    public MultipleLoginPopupServerData cachedServerData = new MultipleLoginPopupServerData();

    [Space]
    [Header("GAMEOBJECT_REFERENCES")]
    [SerializeField]
    private UserAccountSelectCard _localCard;

    [SerializeField]
    private UserAccountSelectCard _serverCard;

    [SerializeField]
    private Button confirmYes;

    [SerializeField]
    private ProfileImage confirmProfilePic;
    [SerializeField]
    private GameObject confirmationPanel;
    [SerializeField]
    private Image confirmationBackground;
    [SerializeField]
    private GameObject confirmationPopup;
    [SerializeField]
    private GameObject _dummyText;

    [SerializeField]
    private WELRERENImage confirmationPanelBgImage;

    /// <summary>
    /// Static, so other code can read the last choice through the property after this popup is
    /// gone. It stays LOCAL until ConfirmChooseServer runs.
    /// </summary>
    private static ServerLoginType _serverLoginType = ServerLoginType.LOCAL;
    public static ServerLoginType ServerLoginType { get => _serverLoginType; }

    private ProfileManager _profileManager;

    private void Awake()
    {
        _dummyText.gameObject.SetActive(true);
        _profileManager = ProfileManager.profileManager;
    }

    /// <summary>
    /// Used to populate server card
    /// </summary>
    /// <param name="data"></param>
    public void PopulateServerData(MultipleLoginPopupServerData data)
    {
        _serverCard.Init(data);
        HideLoading();
    }

    public override void PostShow()
    {
        base.PostShow();
        // Fallback that closes a leftover loading screen after 2s even if PopulateServerData never
        // runs.
        Invoke(nameof(HideLoading), 2f);
    }

    public void HideLoading()
    {
        // Acts only when the loading screen is the topmost screen, so other screens are left
        // alone.
        if (PSScreenManager.GetTopMostBaseScreen() is LoadingScreen)
        {
            UIController.instance.ToggleLoadingScreen(false);
        }
        
    }

    /// <summary>
    /// Used to initialize popup with local data & oldSync, newSync values 
    /// </summary>
    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        // Needs at least two parameters, since fewer throws on indexing. A non-string in either
        // slot makes `as string` yield null, which logs an error and leaves the cached ids and
        // local card untouched, though base.Initialize still runs.
        if (parameters[0] as string != null && parameters[1] as string != null)
        {
            oldSyncCache = parameters[0] as string;
            newSyncCache = parameters[1] as string;

            if (PSScreenManager.GetTopMostBaseScreen() is LoadingScreen)
            {
                UIController.instance.ToggleLoadingScreen(false);
            }

            // Set before the local card is built, so the card never shows an empty name.
            if (string.IsNullOrEmpty(UserWrapper.Instance.Name))
            {
                UserWrapper.Instance.Name = "Guest";
            }

            _localCard.Init(GetMultipleLoginPopupDataForLocal());
        }
        else
        {
            PSGameUtil.LoggerError("MultipleLoginPopup", "Initialize", "Something went wrong!");
        }

        return base.Initialize(parameters);
    }

    /// <summary>
    /// UIController UnityEvent to Choose Server card on Click
    /// </summary>
    public void ConfirmChooseServer() // Server
    {
        SoundController.instance.PlayTapSound();

        // Connectivity is checked again here because it can drop while the confirmation panel is
        // open.
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "choose_account", "server");

            // Recorded before CheckHide and the sync calls, so anything they trigger already sees
            // SERVER.
            _serverLoginType = ServerLoginType.SERVER;

            CheckHide();

            UIController.RaiseOnToggleLoadingScreen(true, "Loading");
            // The old id is passed first and the new id second, the reverse of the call in
            // ConfirmChooseDevice.
            UserWrapper.Instance.syncToServerUpdateIds(oldSyncCache, newSyncCache);

            UserWrapper.Instance.ResetSyncAndFetchProgress();
        }
    }

    /// <summary>
    /// UIController UnityEvent to Choose Local card on Click
    /// </summary>
    public void ConfirmChooseDevice() // LOCAL PROGRESS
    {
        SoundController.instance.PlayTapSound();

        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "choose_account", "device");

            _serverLoginType = ServerLoginType.LOCAL;

            // Passes the ids in the swapped order compared with ConfirmChooseServer, then makes
            // the old id the active SyncId.
            UserWrapper.Instance.syncToServerUpdateIds(newSyncCache, oldSyncCache);
            UserWrapper.Instance.SyncId = oldSyncCache;

            CheckHide();

            bool isSyncContinues = true;

            // Name and email are copied into the game data before it is saved, so the saved
            // content carries the current user's values.
            Game.GameInstance.Name = UserWrapper.Instance.Name;
            Game.GameInstance.Email = UserWrapper.Instance.Email;

            PSGameUtil.RequestSaveContent(Game.GameInstance, true);
            UserWrapper.Instance.OnSuccesFullLoginComplete(isSyncContinues);
        }
    }

    public void ShowConfirmation(bool chosenDevice = false)
    {
        confirmationPopup.SetActive(true);
        AnimationManager.instance.AnimateSlideupPopupNew(confirmationPanel, confirmationBackground);
        // Cleared first so that repeated opens never stack handlers, and Yes runs exactly one
        // confirm method.
        confirmYes.onClick.RemoveAllListeners();
        if (chosenDevice)
        {
            // The device confirmation shows the profile for the old id, and the server
            // confirmation shows the profile for the new id.
            ProfileData profile = _profileManager.GetProfile(oldSyncCache);
            confirmProfilePic.Setup(profile);
            confirmYes.onClick.AddListener(ConfirmChooseDevice);
        }
        else
        {
            ProfileData profile = _profileManager.GetProfile(newSyncCache);
            confirmProfilePic.Setup(profile);
            confirmYes.onClick.AddListener(ConfirmChooseServer);
        }
        confirmationPanelBgImage.color = chosenDevice ? LOCAL_SELECTED_COLOR : SERVER_SELECTED_COLOR;
    }

    public void CancelConfirmation()
    {
        SoundController.instance.PlayTapSound();
        // The popup object is deactivated only after the close animation finishes, so the
        // slide-down stays visible.
        AnimationManager.instance.CloseSlideupPopupNew(confirmationPanel, confirmationBackground).OnComplete(() => {
            confirmationPopup.SetActive(false);
        });
    }

    public void ChooseServer()
    {
        SoundController.instance.PlayTapSound();
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
        }
        else
        {
            ShowConfirmation();
        }
    }

    public void ChooseDevice()
    {
        SoundController.instance.PlayTapSound();
        if (!UIController.instance.CheckForInternet(false))
        {
            GameEvents.RaiseOnInGameNotifTrigger(InGameNotifType.Internet, "You are offline. Please check your internet.");
        }
        else
        {
            ShowConfirmation(true);
        }
    }

    /// <summary>
    /// Used to get Local data so that UserAccount Card can be populated
    /// </summary>
    /// <returns>Local data MultipleLoginPopupServerData of current user</returns>
    private MultipleLoginPopupServerData GetMultipleLoginPopupDataForLocal()
    {
        // Id is the old sync id, the same id the device confirmation uses to look up its profile.
        MultipleLoginPopupServerData data = new MultipleLoginPopupServerData
        {
            Cash = Economy.instance.Coins,
            Fbid = UserWrapper.Instance.FbId,
            Id = oldSyncCache,
            Name = UserWrapper.Instance.Name,
            AverageGameScore = Game.GameInstance.AvgGameScore
        };
        data.profilePicType = Game.GameInstance.ProfilePicTypeSet;
        data.profilePicName = Game.GameInstance.ProfilePicName;
        return data;
    }

    public override void HardwareBackButtonPressed()
    {
        // Cannot exit from here
    }
}
