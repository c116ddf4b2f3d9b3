/*
 * Draws a multiplayer debug screen with Unity's immediate-mode GUI, rebuilt on every OnGUI call.
 * OnGUI refetches the MultiplayerGameDataManager and StateMachineManager singletons each call,
 * then CreateLayout adds the base back button and two tab buttons. One tab lists all stored games
 * except open ones, with per-row action buttons; the other shows the game now being played, with
 * buttons that simulate a move. DrawRow is shared by both tabs and turns action-named columns into
 * buttons when it has a game to act on.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DebugMultiPlayerGame : PSGenericItem
{
    private MultiplayerGameDataManager _gameDataManager;
    private StateMachine.StateMachineManager _multiPlayerGameStateManager;
    public void OnGUI()
    {
        // Fetched on every GUI pass, so a manager created after this component is picked up on the
        // next pass.
        _gameDataManager = MultiplayerGameDataManager.instance;
        _multiPlayerGameStateManager = StateMachine.StateMachineManager.Instance;
        CreateLayout();
    }
    private List<string> tabs = new List<string> { "Games", "CurrentGame" };
    /// <summary>
    /// -1 matches no case, so nothing below the tabs draws until a tab is pressed. The choice then
    /// persists across frames.
    /// </summary>
    private int tabSelected = -1;
    public override void CreateLayout()
    {
        base.CreateLayout();
        if (_gameDataManager != null && RenderItem)
        {
            GUILayout.BeginHorizontal();
            // Counter that matches each button to its index in tabs. For example, pressing
            // "CurrentGame" sets tabSelected to 1.
            int _tabSelected = 0;
            foreach (var tab in tabs)
            {
                if (GUILayout.Button(tab, new GUILayoutOption[]
                 {
                    GUILayout.Width(300),
                    GUILayout.Height(100)
                 }))
                {
                    tabSelected = _tabSelected;
                }
                _tabSelected++;
            }
            GUILayout.EndHorizontal();
            GUILayout.Space(10);
            GUILayout.BeginScrollView(new Vector2(0, Screen.height - 350), GUILayout.Width(Screen.width), GUILayout.Height(Screen.height - 350));
            switch (tabSelected)
            {
                case 0:
                    RenderGames();
                    break;
                case 1:
                    RenderCurrentGame();
                    break;
            }
            GUILayout.EndScrollView();
        }
    }
    private void RenderCurrentGame()
    {
        GUILayout.BeginVertical();
        // Also needs a game in progress; without one only the message below shows.
        if (_gameDataManager != null && _multiPlayerGameStateManager != null && _multiPlayerGameStateManager.CurrentlyPlayedGame != null)
        {
            var game = _multiPlayerGameStateManager.CurrentlyPlayedGame;
            GUILayout.BeginVertical();
            var currentGame = new List<string>();
            currentGame.Add(game.GameId);
            currentGame.Add(game.CurrentPlayer.GameStatus.ToString());
            currentGame.Add(game.CurrentPlayer.PlayerId);
            currentGame.Add(game.OpponentPlayer.PlayerId);
            // No game is passed, so this row shows labels only and no action buttons.
            DrawRow(currentGame, null);
            GUILayout.Space(5);
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Simulate Opponent Move", new GUILayoutOption[]
                {
                        GUILayout.Width(300),
                        GUILayout.Height(100)
                }))
            {
                // Both buttons forward the same fixed arguments to SimulateMove and differ only in
                // which player type moves.
                _gameDataManager.SimulateMove(MultiPlayerGame.PlayerType.OPPONENT, "PLAY", 1, 1);
            }
            if (GUILayout.Button("Simulate Player Move", new GUILayoutOption[]
            {
                        GUILayout.Width(300),
                        GUILayout.Height(100)
            }))
            {
                _gameDataManager.SimulateMove(MultiPlayerGame.PlayerType.PLAYER, "PLAY", 1, 1);
            }
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
        }
        else
        {
            GUILayout.Label("No Game currently being played");
        }
        GUILayout.EndVertical();
    }
    private Vector2 _scrollPosition = new Vector2(0, 400);
    private List<string> GameActions = new List<string> { "Start", "Resign", "PassTurn", "PlayMove" };
    private void RenderGames()
    {
        // Storing the returned position keeps the scroll offset between frames; it starts at (0,
        // 400).
        _scrollPosition = GUILayout.BeginScrollView(_scrollPosition, GUILayout.Width(Screen.width), GUILayout.Height(Screen.height - 400));
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Create New Game", new GUILayoutOption[]
            {
                GUILayout.Width(300),
                GUILayout.Height(100)
            }))
        {
            // Uses fixed literal arguments, so each press requests a game with the same values.
            _gameDataManager.CreateDebugGame("gy9c71h", "121212", "DebugName");
        }
        GUILayout.EndHorizontal();
        var header = new List<string>();
        header.Add("GameId");
        header.Add("GameType");
        header.Add("GameStatus");
        header.Add("PlayerId");
        header.Add("OpponentId");
        header.Add("Action");
        // Drawn with no game, so the header is plain labels. "Action" is not in GameActions and
        // shows as text.
        DrawRow(header);
        if (_gameDataManager != null && _gameDataManager.MpGameDictionary != null)
        {
            foreach (var listToList in _gameDataManager.MpGameDictionary)
            {
                var list = listToList.Value;

                // Open games are left out of this table.
                if (listToList.Key == MultiplayerGameDataManager.MpListType.OPEN_GAMES)
                    continue;

                // ToList iterates a copy, so a row action that changes the stored list doesn't
                // break this loop.
                foreach (var game in list.ToList())
                {
                    var rowData = new List<string>();
                    rowData.Add(game.GameId);
                    rowData.Add(listToList.Key.ToString());
                    rowData.Add(game.CurrentPlayer.GameStatus.ToString());
                    rowData.Add(game.CurrentPlayer.PlayerId);
                    rowData.Add(game.OpponentPlayer.PlayerId);
                    // "Start" is in GameActions, so DrawRow turns this column into a button
                    // instead of a label.
                    rowData.Add("Start");
                    DrawRow(rowData, game);
                }
            }
        }
        GUILayout.EndScrollView();
    }
    private void DrawRow(List<string> rowData, MultiPlayerGame game = null)
    {
        var actions = new List<string>();
        GUILayout.BeginHorizontal();
        foreach (var column in rowData)
        {
            // Any column whose text exactly equals an entry of GameActions is collected as an
            // action and not shown as a label. Example: a game row ending in "Start" gives five
            // labels, then one Start button that calls ApplyDebugAction("Start", game).
            if (GameActions.Contains(column))
            {
                actions.Add(column);
                continue;
            }
            GUILayout.Label(column, new GUILayoutOption[]
            {
                GUILayout.Width(200),
                GUILayout.Height(200)
            });
            GUILayout.Space(2);
        }
        // Action buttons appear only when a game is given; otherwise the collected actions are
        // dropped.
        if (game != null)
        {
            foreach (var action in actions)
            {
                if (GUILayout.Button(action, new GUILayoutOption[]
                {
                    GUILayout.Width(200),
                    GUILayout.Height(100)
                }))
                {
                    _gameDataManager.ApplyDebugAction(action, game);
                }
                GUILayout.Space(2);
            }
        }

        GUILayout.EndHorizontal();
    }
}
