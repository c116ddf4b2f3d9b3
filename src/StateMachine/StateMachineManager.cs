/*
 * Runs a multiplayer game's turn flow on an Appccelerate passive state machine whose states are
 * backed by components added to this GameObject. Awake stores the instance, creates the state
 * components and then declares the transitions using their OnEntry and OnExit, so that order is
 * required. Setting CurrentlyPlayedGame either starts a local game with StartGame or restores a
 * saved game's state through machine.Load. ApplyTurn then hands turn events to the component for
 * the game's stored status. The nested extension tracks the current state and saves it into the
 * played game after every switch and after a load.
 */
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.Extensions;
using Appccelerate.StateMachine.Infrastructure;
using Appccelerate.StateMachine.Machine;
using Newtonsoft.Json.Linq;
using StateMachine.GameStates;
using StateMachine.GameStates.CommonEngine.GameStates;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StateMachine 
{
    public class StateMachineManager : MonoBehaviour
    {

        #region Enum

        /* Our events, enum labels */
        public enum Events
        {
            /// <summary>
            /// PassToBot is accepted only in PlayerTurnState. Won and Loss are accepted in
            /// PlayerTurnState, WaitForTurnState and BotTurnState. Complete is accepted only in
            /// GameWonState and GameLostState.
            /// </summary>
            StartGame,
            PassToBot,
            PassToOpponent,
            PassToPlayer,
            Loss,
            Won,
            Complete
        }

        public enum GameConfigType
        {
            FirstTurn, 
            BotFirstTurn
        }

        /// <summary>
        /// NotSet is the initial state and has no component in AllStates; CompletedState declares
        /// no outgoing transitions, so a game that reaches it stays there.
        /// </summary>
        public enum GameStates
        {
            NotSet,
            PlayerTurnState,
            WaitForTurnState,
            BotTurnState,
            GameWonState,
            GameLostState,
            CompletedState
        }

        #endregion

        /* Instance Variables */

        /* This is our passive state machine */
        private PassiveStateMachine<GameStates, Events> machine;

        /// <summary>
        /// Assigned only in Awake and read through the Instance property.
        /// </summary>
        private static StateMachineManager instance;
    
        /* States Instances */
        private Dictionary<GameStates, GenericGameState> allStates;

        public BaseGameboardScreen MainGameBoard;

        /// <summary>
        /// The selected game is overwritten with the played game whenever a non-null played game is
        /// set.
        /// </summary>
        MultiPlayerGame _currentlySelectedGame = null;
        MultiPlayerGame _currentlyPlayedGame = null;



        /*End Of Instance Variables*/

        public static StateMachineManager Instance
        {
            get
            {
                // instance is assigned only in Awake, so this returns non-null only once the added
                // component's Awake has run; after that, it returns that manager until another
                // manager's Awake replaces it.
                if (instance == null)
                    GameManager.Instance.AddMonoBehaviour<StateMachineManager>();
                return instance;
            }
        }

        /// <summary>
        /// Read when the graph is declared and again when turns and loads are routed.
        /// </summary>
        public Dictionary<GameStates, GenericGameState> AllStates { get => allStates; set => allStates = value; }

        #region State Instances

        private void CreateStateInstances()
        {
            // Each call adds six new components to this GameObject; NotSet gets none, so lookups
            // with NotSet miss.
            AllStates = new Dictionary<GameStates, GenericGameState>();
            AllStates[GameStates.PlayerTurnState] = gameObject.AddComponent<PlayerTurnState>();
            AllStates[GameStates.BotTurnState] = gameObject.AddComponent<BotTurnState>();
            AllStates[GameStates.WaitForTurnState] = gameObject.AddComponent<WaitForTurnState>();
            AllStates[GameStates.GameLostState] = gameObject.AddComponent<GameLostState>();
            AllStates[GameStates.GameWonState] = gameObject.AddComponent<GameWonState>();
            AllStates[GameStates.CompletedState] = gameObject.AddComponent<CompletedState>();
        }

        #endregion

        #region MonoBehaviour
        /* MonoBehavior Functions */
        public void Awake()
        {
            // CreateGameConfig dereferences AllStates entries, so the state instances must exist
            // first.
            instance = this;
            CreateStateInstances();
            CreateGameConfig();
        }

        public MultiPlayerGame CurrentlySelectedGame { get => _currentlySelectedGame; set => _currentlySelectedGame = value; }
        public MultiPlayerGame CurrentlyPlayedGame
        {
            get => _currentlyPlayedGame;

            set
            {
                // Setting null only clears the played game; the machine and the selected game are
                // left unchanged.
                if (value == null)
                {
                    _currentlyPlayedGame = null;
                }
                else
                {
                    if (_currentlyPlayedGame == null)
                    {
                        _currentlyPlayedGame = value;
                        // Only the first game set while none is played can take this path. Its
                        // status is not loaded, and StartGame moves the machine from NotSet to
                        // PlayerTurnState. Example: a GameId containing nogid with no prior game
                        // fires StartGame.
                        if (_currentlyPlayedGame.GameId.Contains("nogid"))
                        {
                            //its a local test game
                            machine.Fire(Events.StartGame);
                        }
                        else
                        {
                            LoadExistingGameContent(_currentlyPlayedGame);
                        }
                    }
                    else
                    {
                        // Replacing an already played game always loads, even when the new id
                        // contains nogid.
                        _currentlyPlayedGame = value;
                        LoadExistingGameContent(_currentlyPlayedGame);
                    }
                    _currentlySelectedGame = _currentlyPlayedGame;
                }
                
            }
        }

        /// <summary>
        /// Restores the machine from the game through machine.Load, with the game acting as the
        /// loader; the check only logs, and the extension's Loaded callback then runs
        /// OnEntryFromStorage and resaves.
        /// </summary>
        public void LoadExistingGameContent(MultiPlayerGame game)
        {
            if (machine == null || game == null || game.CurrentPlayer == null || game.CurrentPlayer.GameStatus == GameStates.NotSet)
            {
                PSGameUtil.LoggerError("StateMachineManager", "LoadExistingGameContent", "machine not started/passing empty game/game status not yet set");
            }

            machine.Load(game);
        }

        /// <summary>
        /// Writes the machine's current state into the game through machine.Save; the extension
        /// calls this after every switch and load.
        /// </summary>
        public void SaveStateContent(MultiPlayerGame game)
        {
            if (machine == null || game == null || game.CurrentPlayer.GameStatus == GameStates.NotSet)
            {
                PSGameUtil.LoggerError("StateMachineManager", "SaveStateContent", "machine not started/passing empty game/game status not yet set");
            }
            machine.Save(game);
        }

        /// <summary>
        /// Routes the event to TriggerState on the component for the game's stored status, which
        /// must be a key of AllStates and so never NotSet. Example: status WaitForTurnState with
        /// PassToPlayer goes to the WaitForTurnState component.
        /// </summary>
        public void ApplyTurn(MultiPlayerGame game, Events events)
        {
            if (machine == null || game == null || game.CurrentPlayer.GameStatus == GameStates.NotSet)
            {
                PSGameUtil.LoggerError("StateMachineManager", "ApplyTurn", "machine not started/passing empty game/game status not yet set");
            }
            
            AllStates[game.CurrentPlayer.GameStatus].TriggerState(events);
        }

        #endregion

        #region Config Creation

        /// <summary>
        /// PlayerTurnState passes to WaitForTurnState on PassToOpponent or to BotTurnState on
        /// PassToBot, and both of those return on PassToPlayer. Any turn state goes to GameWonState
        /// on Won or to GameLostState on Loss, and both of those end in CompletedState on Complete.
        /// </summary>
        private void CreateGameConfig(GameConfigType type = GameConfigType.FirstTurn)
        {
            var builder = new StateMachineDefinitionBuilder<GameStates, Events>();
            try
            {
                /*Default Initial State*/
                builder.WithInitialState(GameStates.NotSet);

                // NotSet declares no entry or exit actions, so Start runs no component code.
                builder
                    .In(GameStates.NotSet)
                    .On(Events.StartGame)
                    .Goto(GameStates.PlayerTurnState);

                builder.In(GameStates.PlayerTurnState)
                    .ExecuteOnEntry(AllStates[GameStates.PlayerTurnState].OnEntry)
                    .ExecuteOnExit(AllStates[GameStates.PlayerTurnState].OnExit)
                    .On(Events.PassToOpponent).Goto(GameStates.WaitForTurnState);

                // Another In on the same state appends a transition; the entry and exit actions
                // declared once still apply.
                builder.In(GameStates.PlayerTurnState)
                    .On(Events.Won).Goto(GameStates.GameWonState);

                builder.In(GameStates.PlayerTurnState)
                    .On(Events.Loss).Goto(GameStates.GameLostState);

                builder.In(GameStates.WaitForTurnState)
                    .ExecuteOnEntry(AllStates[GameStates.WaitForTurnState].OnEntry)
                    .ExecuteOnExit(AllStates[GameStates.WaitForTurnState].OnExit)
                    .On(Events.PassToPlayer).Goto(GameStates.PlayerTurnState);

                builder.In(GameStates.WaitForTurnState)
                    .On(Events.Won).Goto(GameStates.GameWonState);

                builder.In(GameStates.WaitForTurnState)
                    .On(Events.Loss).Goto(GameStates.GameLostState);

                builder.In(GameStates.GameWonState)
                    .ExecuteOnEntry(AllStates[GameStates.GameWonState].OnEntry)
                    .ExecuteOnExit(AllStates[GameStates.GameWonState].OnExit)
                    .On(Events.Complete).Goto(GameStates.CompletedState);

                builder.In(GameStates.GameLostState)
                    .ExecuteOnEntry(AllStates[GameStates.GameLostState].OnEntry)
                    .ExecuteOnExit(AllStates[GameStates.GameLostState].OnExit)
                    .On(Events.Complete).Goto(GameStates.CompletedState);

                // CompletedState declares no exit action and no transitions, so no event leaves
                // it.
                builder.In(GameStates.CompletedState)
                        .ExecuteOnEntry(AllStates[GameStates.CompletedState].OnEntry);

                builder.In(GameStates.PlayerTurnState)
                    .On(Events.PassToBot)
                    .Goto(GameStates.BotTurnState);

                builder.In(GameStates.BotTurnState)
                    .ExecuteOnEntry(AllStates[GameStates.BotTurnState].OnEntry)
                    .ExecuteOnExit(AllStates[GameStates.BotTurnState].OnExit)
                    .On(Events.PassToPlayer).Goto(GameStates.PlayerTurnState);

                builder.In(GameStates.BotTurnState)
                    .On(Events.Won).Goto(GameStates.GameWonState);

                builder.In(GameStates.BotTurnState)
                    .On(Events.Loss).Goto(GameStates.GameLostState);

            }
            catch (Exception e)
            {
                // A failure while declaring is logged, and the machine is still built from
                // whatever was declared before the failure.
                PSGameUtil.LogException("StateMachineManager", "CreateGameConfig", "Exception while creating game config ", e);
            }


            machine = builder.Build().CreatePassiveStateMachine();
            // Added before Start so that EnteredInitialState records NotSet.
            currentStateExtension = new CurrentStateExtension();

            //Add any extensions, if needed
            machine.AddExtension(currentStateExtension);

            //starts the state machine, and executed the defined Entry Actions if any for the initial state
            machine.Start();
        }


        /// <summary>
        /// Public so other code can read CurrentGameState.
        /// </summary>
        public CurrentStateExtension currentStateExtension;

        //defining the extensions for checking the current state
        public class CurrentStateExtension : ExtensionBase<GameStates, Events>
        {
            /*Local Instance Variables*/
            private StateMachineManager _stateMachineManager;

            public GameStates CurrentGameState { get; private set; }

            /// <summary>
            /// After each switch, records the new state and saves it into the played game, if there
            /// is one; a null played game leaves storage untouched.
            /// </summary>
            public override void SwitchedState(IStateMachineInformation<GameStates, Events> stateMachine, Appccelerate.StateMachine.Machine.States.IStateDefinition<GameStates, Events> oldState, Appccelerate.StateMachine.Machine.States.IStateDefinition<GameStates, Events> newState)
            {
                CurrentGameState = newState.Id;

                _stateMachineManager = StateMachineManager.Instance;

                if (_stateMachineManager.CurrentlyPlayedGame != null)
                {
                    _stateMachineManager.SaveStateContent(_stateMachineManager.CurrentlyPlayedGame);
                }
            }

            //this is necessary such that the Loaded methods gets called, too
            public override void Loaded(IStateMachineInformation<GameStates, Events> stateMachineInformation, IInitializable<GameStates> loadedCurrentState, IReadOnlyDictionary<GameStates, GameStates> loadedHistoryStates, IReadOnlyCollection<EventInformation<Events>> events)
            {
                // With no played game the load is ignored, and CurrentGameState keeps its previous
                // value.
                _stateMachineManager = StateMachineManager.Instance;

                if (_stateMachineManager.CurrentlyPlayedGame == null)
                {
                    return;
                }

                base.Loaded(stateMachineInformation, loadedCurrentState, loadedHistoryStates, events);
                // ExtractOrThrow throws if the loader supplied no current state.
                CurrentGameState = loadedCurrentState.ExtractOrThrow();
                GenericGameState loadedState;
                // TryGetValue skips NotSet, which has no component; every other state gets
                // OnEntryFromStorage rather than the OnEntry used on live transitions.
                if (_stateMachineManager.AllStates.TryGetValue(CurrentGameState, out loadedState))
                {
                    loadedState.OnEntryFromStorage();
                }

                // Resaves so the game holds the state just restored.
                _stateMachineManager.SaveStateContent(_stateMachineManager.CurrentlyPlayedGame);

            }


            /// <summary>
            /// Runs when Start enters NotSet, so CurrentGameState is NotSet until the first switch
            /// or load.
            /// </summary>
            public override void EnteredInitialState(IStateMachineInformation<GameStates, Events> stateMachine, GameStates state, Appccelerate.StateMachine.Machine.ITransitionContext<GameStates, Events> context)
            {
                base.EnteredInitialState(stateMachine, state, context);
                this.CurrentGameState = state;
            }
        }

        /// <summary>
        /// Returns the underlying machine for callers that need it directly.
        /// </summary>
        public PassiveStateMachine<GameStates, Events> GetStateMachine()
        {
            return machine;
        }

        #endregion
    }
}
