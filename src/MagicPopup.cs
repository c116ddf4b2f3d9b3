/*
 * A multiplayer screen that switches between a main menu and a multiplayer menu and fills a panel
 * container with one cloned game panel per listed game. It also has a current-game view, where
 * buttons simulate a player or opponent move and refresh that game's panel. The currentgame flag
 * decides what OnBack restores. The currentGamePanel created by CurrentGame is the one the
 * simulate methods refresh, so CurrentGame must run first. Every clear of the container keeps its
 * first two children.
 */
using System.Collections.Generic;
using Core;
using WellaLor;
using StateMachine;
using TMPro;
using UsefulNugetFunctions;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;

public class MagicPopup: TweenedScreen
{
    [SerializeField] private GameObject multiplayerMenu;
    [SerializeField] private GameObject mainMenu;
    [SerializeField] private GameObject gameMenu;

    [SerializeField] private GameObject mpgamePanel;
    [SerializeField] private RectTransform panelContainer;
    private GameObject currentGamePanel;

    [SerializeField] private GameObject simulatePlayerMove;
    [SerializeField] private GameObject simulateOpponentMove;
    [SerializeField] private GameObject back;
    [SerializeField] private GameObject createNewGame;
    [SerializeField] private GameObject gameList;
    [SerializeField] private GameObject currentGame;
    [SerializeField] private WELRERENText label;
    [SerializeField] private TMP_InputField opponentName;
    [SerializeField] private WELRERENInputField userName;


    [SerializeField] private Button setNameButton;
    public static bool userNameSet = false;
    /// <summary>
    /// True from CurrentGame until OnBack; it picks which branch OnBack takes.
    /// </summary>
    private bool currentgame = false;
    
    public override BaseScreen Initialize(params object[] parameters)
    {
        // Expects the first parameter to be a boolean; when it is true the multiplayer menu opens
        // at once, before base initialization runs.
        if ((bool) parameters[0])
        { 
            ShowMultiplayerMenu();
        }
        return base.Initialize(parameters);
    }

    public void ShowMultiplayerMenu()
    {
        multiplayerMenu.SetActive(true);
        mainMenu.SetActive(false);
        SetupGames();
    }

    public void ShowBestMatchMenu()
    {
        
    }

    public void ShowLoginMenu()
    {
        
    }

    public void ShowGameMenu()
    {
        
    }

    public void OnBack()
    {
        if (!currentgame)
        {
            // Starts at index 2 so the first two children survive. Unity's Destroy is deferred to
            // the end of the frame, so childCount does not shrink during the loop and every later
            // child is reached.
            for (var i = 2; i < panelContainer.childCount; i++)
            {
                Destroy(panelContainer.GetChild(i).gameObject);
            }
            multiplayerMenu.SetActive(false);
            mainMenu.SetActive(true);
        }
        else
        {
            // Leaving the current-game view restores the list view and its buttons and clears any
            // message CurrentGame put in the label.
            multiplayerMenu.SetActive(true);
            label.text = "";
            gameList.SetActive(true);
            currentGame.SetActive(true);
            simulateOpponentMove.SetActive(false);
            simulatePlayerMove.SetActive(false);
            createNewGame.SetActive(true);
            back.SetActive(true);
            currentgame = false;
        }
    }

    public void SetupGames()
    {
        panelContainer.gameObject.SetActive(true);
        for (var i = 2; i < panelContainer.childCount; i++)
        {
            Destroy(panelContainer.GetChild(i).gameObject);
        }
        
        // If the manager or its dictionary is missing, the container is left with only its kept
        // children.
        if (MultiplayerGameDataManager.instance != null && MultiplayerGameDataManager.instance.MpGameDictionary != null)
        {
            foreach (KeyValuePair<MultiplayerGameDataManager.MpListType, List<MultiPlayerGame>> k in MultiplayerGameDataManager.instance.MpGameDictionary)
            {
                List<MultiPlayerGame> values = k.Value;

                // Open games are never listed. Games of every other list type get a panel tagged
                // with that type's name.
                if (k.Key == MultiplayerGameDataManager.MpListType.OPEN_GAMES)
                {
                    continue;
                }

                foreach (var v in values)
                {
                    var panel = Instantiate(mpgamePanel, panelContainer);
                    panel.SetActive(true);
                    panel.GetComponent<DebugMpGamePanel>().Init(v, k.Key.ToString());
                }
            }
        }
    }

    public void CreateNewGame()
    {
        // Only the opponent name comes from input, lowercased so that "Bob" and "bob" are sent the
        // same. The other two arguments are fixed literals.
        MultiplayerGameDataManager.instance.CreateDebugGame(opponentName.text.ToLower(), "121212", "DebugName");
    }

    public void CreateBotGame()
    {
        var botStats = WordOnAssetLoader.instance.BotStatsScriptableObject;
        // The integer overload excludes its maximum, so with five stats the index is 0 to 4.
        var index = Random.Range(0, botStats.stats.Count);
        var stat = botStats.stats[index];

        var profileData = ProfileManager.profileManager.GetProfile(stat.refId, false);
        
        MultiplayerGameDataManager.instance.CreateBotGame(profileData);
    }

    public void CurrentGame()
    {
        currentgame = true;
        simulateOpponentMove.SetActive(true);
        simulatePlayerMove.SetActive(true);
        back.SetActive(true);
        createNewGame.SetActive(false);
        currentGame.SetActive(false);
        gameList.SetActive(false);
        panelContainer.gameObject.SetActive(true);
        for (var i = 2; i < panelContainer.childCount; i++)
        {
            Destroy(panelContainer.GetChild(i).gameObject);
        }
        
        // Both the manager and its played game must exist; otherwise no panel is built and the
        // label shows a message instead.
        if (StateMachineManager.Instance != null && StateMachineManager.Instance.CurrentlyPlayedGame != null)
        {
            currentGamePanel = Instantiate(mpgamePanel, panelContainer);
            currentGamePanel.SetActive(true);
            currentGamePanel.GetComponent<DebugMpGamePanel>().Init(StateMachineManager.Instance.CurrentlyPlayedGame, "");
        }
        else
        {
            label.text = "NO CURRENTLY PLAYED GAMES!!";
        }
    }

    public void SimulatePlayerMove()
    {
        // After the move, the same panel is re-initialized with the current game so that it shows
        // the new state.
        MultiplayerGameDataManager.instance.SimulateMove(MultiPlayerGame.PlayerType.PLAYER, "PLAY", 1, 1);
        if (StateMachineManager.Instance.CurrentlyPlayedGame != null)
        {
            currentGamePanel.GetComponent<DebugMpGamePanel>().Init(StateMachineManager.Instance.CurrentlyPlayedGame, "");
        }
    }
    
    public void SimulateOpponentMove()
    {
        MultiplayerGameDataManager.instance.SimulateMove(MultiPlayerGame.PlayerType.OPPONENT, "PLAY", 1, 1);
        if (StateMachineManager.Instance.CurrentlyPlayedGame != null)
        {
            currentGamePanel.GetComponent<DebugMpGamePanel>().Init(StateMachineManager.Instance.CurrentlyPlayedGame, "");
        }   
    }

    public void CloseButton()
    {
        // Closing is left to the screen manager's back action.
        PSScreenManager.BackActionOnFocus();
    }

    public void SetNameClicked()
    {
        // The stored key is what Start looks for, so the name prompt is skipped on later launches.
        PlayerPrefs.SetString("nm", User.UserInstance.SyncId);
        PlayerPrefs.Save();
        userNameSet = true;
        ShowMultiplayerMenu();
    }

    private void Start()
    {
        userName.text = User.UserInstance.SyncId;
        // With the key present, the name field and button are hidden and the multiplayer menu
        // opens directly.
        if (PlayerPrefs.HasKey("nm"))
        {
            userName.gameObject.SetActive(false);
            setNameButton.gameObject.SetActive(false);
            ShowMultiplayerMenu();
        }
    }
    
    public void StoreButtonClicked()
    {
        PSScreenManager.ShowScreen<StoreScreen>();
    }

    
    
}
