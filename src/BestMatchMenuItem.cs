/*
 * Lists best-match profiles from RandomPlayersDataManager in a scrollable container, as one cloned
 * panel per profile. Buttons rebuild the list, show only bots, show only real players, or show the
 * profile behind the current message of the day. Start caches the manager, wires each button and
 * builds the list once. Every list handler sets one flag, calls SetUpCustomData, and then restores
 * the flag, so a filter or a forced rebuild lasts for that single rebuild only. Every rebuild
 * first clears the container's earlier panels.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BestMatchMenuItem : QADashBoardMenuItem
{
    [SerializeField]
    public Button RefreshBestMatchList = null;

    [SerializeField]
    public Button showRealPlayers = null;

    [SerializeField]
    public Button showBots = null;

    [SerializeField]
    public Button showMOTD = null;

    private RandomPlayersDataManager bestMatchManager = null;

    bool forceCreateList = false;
    private bool showRealPlayersVal = true;
    private bool showBotsVal = true;

    public void Start()
    {
        bestMatchManager = RandomPlayersDataManager.instance;
        RefreshBestMatchList.onClick.RemoveAllListeners();
        RefreshBestMatchList.onClick.AddListener(OnRefreshBestMatchList);
        showRealPlayers.onClick.RemoveAllListeners();
        showRealPlayers.onClick.AddListener(onShowRealPlayers);
        showBots.onClick.RemoveAllListeners();
        showBots.onClick.AddListener(OnShowBots);
        showMOTD.onClick.RemoveAllListeners();
        showMOTD.onClick.AddListener(OnShowMotd);
        SetUpCustomData();
    }

    private void onShowRealPlayers()
    {
        // Hiding bots is what leaves only real players. The flag is set back at once, so the next
        // rebuild shows both kinds again.
        showBotsVal = false;
        SetUpCustomData();
        showBotsVal = true;
    }

    private void OnShowBots()
    {
        showRealPlayersVal = false;
        SetUpCustomData();
        showRealPlayersVal = true;
    }

    private void OnRefreshBestMatchList()
    {
        // Passed to GetLocalBestMatchList, so only this one rebuild asks for a forced list.
        forceCreateList = true;
        SetUpCustomData();
        forceCreateList = false;
    }

    private void OnShowMotd()
    {
        // Does nothing when no MOTD manager exists.
        if(MotdDataManager.instance != null)
        {
            var currentMotd = MotdDataManager.instance.GetMotd();
            SetupCurrentMotd(currentMotd);
        }
    }

    private void ClearList()
    {
        ContentPanelContainer.gameObject.SetActive(true);
        // Keeps the first two children (indices 0 and 1) and destroys the rest. Destroy is
        // deferred to the end of the frame, so childCount and the indexes don't shift during the
        // loop.
        for (int i = 2; i < ContentPanelContainer.childCount; i++)
        {
            Destroy(ContentPanelContainer.GetChild(i).gameObject);
        }
    }

    private void SetupCurrentMotd(Motd currentMotd)
    {
        ClearList();
        // Looks up the full profile by the message's SyncId so it can be shown in the same panel
        // type as a best match.
        var profile = ProfileManager.profileManager.GetProfile(currentMotd.SyncId, false);
        var go = GameObject.Instantiate(panelGameObject, ContentPanelContainer);
        go.SetActive(true);
        go.GetComponent<DebugBestMatchPanel>().Init(profile, bestMatchManager);
    }

    protected override void SetUpCustomData()
    {
        if (bestMatchManager != null)
        {
            ClearList();
            var _bestMatch = bestMatchManager.GetLocalBestMatchList(forceCreateList);
            foreach (var match in _bestMatch)
            {
                // Example: after the Show Bots button, showRealPlayersVal is false, so every entry
                // with IsBot false is skipped and only bots get panels.
                if (!showBotsVal && match.IsBot)
                {
                    continue;
                }
                if (!showRealPlayersVal && !match.IsBot)
                {
                    continue;
                }
                var go = GameObject.Instantiate(panelGameObject, ContentPanelContainer);
                go.SetActive(true);
                go.GetComponent<DebugBestMatchPanel>().Init(match, bestMatchManager);
            }
        }
    }
}
