/*
 * Drives a leaderboard's lifecycle through an Appccelerate passive state machine whose states are
 * backed by components added to this same GameObject. Awake publishes the static Instance, creates
 * the state components and then declares the transition graph. The graph reads those components'
 * OnEntry and OnExit, so the components must exist first. Callers route events through
 * FireLeaderBoardEvent, which either starts the machine out of NotSet or hands the event to the
 * component for the leaderboard's stored status. The nested extension tracks the current state and
 * saves it into the current and next leaderboards of LeaderBoardDataManager after each switch and
 * after a load.
 */
using Appccelerate.StateMachine;
using Appccelerate.StateMachine.Extensions;
using Appccelerate.StateMachine.Infrastructure;
using Appccelerate.StateMachine.Machine;
using StateMachine.GameStates;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StateMachine
{
    public class LeaderBoardStateMachineManager : MonoBehaviour
    {

        #region Enum

        /// <summary>
        /// NotSet is the declared initial state and, unlike the other four, has no component in
        /// AllStates, so AllStates must never be indexed with it.
        /// </summary>
        public enum LeaderBoardStates
        {
            NotSet,
            LeaderBoardNotActiveState,
            LeaderBoardActiveState,
            LeaderBoardFTUEState,
            LeaderBoardRewardState,
        }

        /// <summary>
        /// Each event is accepted only in the states that CreateLeaderBoardConfig lists for it; for
        /// example, Activate is accepted only in LeaderBoardFTUEState.
        /// </summary>
        public enum Events
        {
            Begin,
            PlayFTUE,
            Activate,
            End,
            ClaimReward,
            InActivate,
        }


        #endregion

        /* Instance Variables */
        private PassiveStateMachine<LeaderBoardStates, Events> machine;

        /// <summary>
        /// Assigned in Awake with no check for an existing value, so the most recently awakened
        /// manager wins; the nested extension reaches the manager through this field.
        /// </summary>
        public static LeaderBoardStateMachineManager Instance;
    
        /* States Instances */
        private Dictionary<LeaderBoardStates, LeaderBoardGenericState> allStates;

        /// <summary>
        /// Read both when the graph is declared and when events are routed, so replacing the
        /// dictionary after Awake leaves the machine's entry and exit actions bound to the old
        /// components.
        /// </summary>
        public Dictionary<LeaderBoardStates, LeaderBoardGenericState> AllStates { get => allStates; set => allStates = value; }

        /*End Of Instance Variables*/

        #region State Instances

        private void CreateStateInstances()
        {
            // Every AddComponent attaches a new component to this GameObject, so running this
            // twice adds duplicates; NotSet deliberately gets no entry.
            AllStates = new Dictionary<LeaderBoardStates, LeaderBoardGenericState>();
            AllStates[LeaderBoardStates.LeaderBoardNotActiveState] = gameObject.AddComponent<LeaderBoardNotActiveState>();
            AllStates[LeaderBoardStates.LeaderBoardActiveState] = gameObject.AddComponent<LeaderBoardActiveState>();
            AllStates[LeaderBoardStates.LeaderBoardRewardState] = gameObject.AddComponent<LeaderBoardRewardState>();
            AllStates[LeaderBoardStates.LeaderBoardFTUEState] = gameObject.AddComponent<LeaderBoardFTUEState>();
        }

        #endregion

        #region MonoBehaviour
        /* MonoBehavior Functions */
        public void Awake()
        {
            // CreateLeaderBoardConfig dereferences AllStates entries for the entry and exit
            // actions, so the state instances must be created before the config.
            Instance = this;
            CreateStateInstances();
            CreateLeaderBoardConfig();
        }

        /// <summary>
        /// Restores the machine from a saved leaderboard through machine.Load, with the leaderboard
        /// acting as the loader; the extension's Loaded callback then replays OnEntry for the
        /// restored state and resaves.
        /// </summary>
        public void LoadExistingLeaderBoardContent(LeaderBoard leaderboard)
        {
            // This check only logs; execution continues either way.
            if (machine == null || leaderboard == null || leaderboard.LeaderBoardStatus == LeaderBoardStates.NotSet)
            {
                PSGameUtil.LoggerError("LeaderboardStateMachineManager", "LoadExistingLeaderBoardContent", "machine not started/passing empty game/game status not yet set");
            }

            // Only a null leaderboard skips the load; a NotSet status is logged above but is still
            // loaded.
            if (leaderboard != null)
            {
                machine.Load(leaderboard);
            }
        }

        /// <summary>
        /// Writes the machine's current state into the leaderboard through machine.Save; the
        /// extension calls this after every switch and load, and the check only logs before the
        /// save.
        /// </summary>
        public void SaveStateContent(LeaderBoard leaderboard)
        {
            if (machine == null || leaderboard == null || leaderboard.LeaderBoardStatus == LeaderBoardStates.NotSet)
            {
                PSGameUtil.LoggerError("LeaderboardStateMachineManager", "SaveStateContent", "machine not started/passing empty game/game status not yet set");
            }
            machine.Save(leaderboard);
        }

        /// <summary>
        /// When the stored status is NotSet, the passed event is ignored and Begin is fired, moving
        /// NotSet to LeaderBoardNotActiveState. Otherwise the event goes to TriggerState on the
        /// component for that status. Example: status LeaderBoardActiveState with End hands End to
        /// the active-state component.
        /// </summary>
        public void FireLeaderBoardEvent(LeaderBoard leaderBoard, Events events)
        {
            if (machine == null || leaderBoard == null)
            {
                PSGameUtil.LoggerError("LeaderboardStateMachineManager", "FireLeaderBoardEvent", "machine not started/passing empty game/game status not yet set");
            }
            if (leaderBoard.LeaderBoardStatus == LeaderBoardStates.NotSet)
            {
                machine.Fire(Events.Begin);
            }
            else
            {
                AllStates[leaderBoard.LeaderBoardStatus].TriggerState(events);
            }
        }


        #endregion

        #region Config Creation

        /// <summary>
        /// Declares the cycle NotSet to NotActive on Begin, to FTUE on PlayFTUE, to Active on
        /// Activate, to Reward on End, and back to NotActive on ClaimReward. InActivate returns
        /// FTUE, Active or Reward to NotActive, so NotActive reaches Active only by way of FTUE.
        /// </summary>
        private void CreateLeaderBoardConfig()
        {
            var builder = new StateMachineDefinitionBuilder<LeaderBoardStates, Events>();
            try
            {
                builder.WithInitialState(LeaderBoardStates.NotSet);

                builder
                    .In(LeaderBoardStates.NotSet)
                    .On(Events.Begin)
                    .Goto(LeaderBoardStates.LeaderBoardNotActiveState);

                builder.In(LeaderBoardStates.LeaderBoardNotActiveState)
                        .ExecuteOnEntry(AllStates[LeaderBoardStates.LeaderBoardNotActiveState].OnEntry)
                        .ExecuteOnExit(AllStates[LeaderBoardStates.LeaderBoardNotActiveState].OnExit)
                        .On(Events.PlayFTUE).Goto(LeaderBoardStates.LeaderBoardFTUEState);

                builder.In(LeaderBoardStates.LeaderBoardFTUEState)
                        .ExecuteOnEntry(AllStates[LeaderBoardStates.LeaderBoardFTUEState].OnEntry)
                        .ExecuteOnExit(AllStates[LeaderBoardStates.LeaderBoardFTUEState].OnExit)
                        .On(Events.Activate).Goto(LeaderBoardStates.LeaderBoardActiveState);

                builder.In(LeaderBoardStates.LeaderBoardActiveState)
                        .ExecuteOnEntry(AllStates[LeaderBoardStates.LeaderBoardActiveState].OnEntry)
                       .ExecuteOnExit(AllStates[LeaderBoardStates.LeaderBoardActiveState].OnExit)
                       .On(Events.End).Goto(LeaderBoardStates.LeaderBoardRewardState);

                builder.In(LeaderBoardStates.LeaderBoardRewardState)
                        .ExecuteOnEntry(AllStates[LeaderBoardStates.LeaderBoardRewardState].OnEntry)
                        .ExecuteOnExit(AllStates[LeaderBoardStates.LeaderBoardRewardState].OnExit)
                        .On(Events.ClaimReward).Goto(LeaderBoardStates.LeaderBoardNotActiveState);

                // Another In on an already declared state adds transitions to it; the entry and
                // exit actions declared earlier still apply.
                builder.In(LeaderBoardStates.LeaderBoardActiveState)
                        .On(Events.InActivate).Goto(LeaderBoardStates.LeaderBoardNotActiveState);

                builder.In(LeaderBoardStates.LeaderBoardRewardState)
                        .On(Events.InActivate).Goto(LeaderBoardStates.LeaderBoardNotActiveState);

                builder.In(LeaderBoardStates.LeaderBoardFTUEState)
                        .On(Events.InActivate).Goto(LeaderBoardStates.LeaderBoardNotActiveState);

            }
            catch (Exception e)
            {
                // A failure while declaring is logged, and the build below still runs with
                // whatever was declared before the failure.
                PSGameUtil.LogException("LeaderboardStateMachineManager", "CreateLeaderBoardConfig", "Exception while creating game config", e);
            }


            // The passive machine runs each fired event on the caller's thread and queues events
            // fired during an ongoing transition.
            machine = builder.Build().CreatePassiveStateMachine();
            // The extension is added before Start so that its EnteredInitialState records the
            // initial NotSet entry.
            currentStateExtension = new CurrentStateExtension();

            //Add any extensions, if needed
            machine.AddExtension(currentStateExtension);

            //starts the state machine, and executed the defined Entry Actions if any for the initial state
            machine.Start();
        }


        /// <summary>
        /// Public so other code can read CurrentLeaderBoardState; it is assigned only in
        /// CreateLeaderBoardConfig.
        /// </summary>
        public CurrentStateExtension currentStateExtension;

        //defining the extensions for checking the current state
        public class CurrentStateExtension : ExtensionBase<LeaderBoardStates, Events>
        {
            /*Local Instance Variables*/
            private LeaderBoardStateMachineManager _LeaderBoardStateMachineManager;
            /// <summary>
            /// Both references are refreshed from the static Instance fields in every callback
            /// rather than cached once.
            /// </summary>
            private LeaderBoardDataManager _dataManager;
            public LeaderBoardStates CurrentLeaderBoardState { get; private set; }

            /// <summary>
            /// On each state switch, records the new state id and saves it into the current and
            /// next leaderboards, skipping any that is null. Example: End fired in
            /// LeaderBoardActiveState sets LeaderBoardRewardState and saves whichever boards exist.
            /// </summary>
            public override void SwitchedState(IStateMachineInformation<LeaderBoardStates, Events> stateMachine, Appccelerate.StateMachine.Machine.States.IStateDefinition<LeaderBoardStates, Events> oldState, Appccelerate.StateMachine.Machine.States.IStateDefinition<LeaderBoardStates, Events> newState)
            {
                CurrentLeaderBoardState = newState.Id;

                _LeaderBoardStateMachineManager = LeaderBoardStateMachineManager.Instance;
                _dataManager = LeaderBoardDataManager.Instance;

                if (_dataManager != null)
                {
                    if (_dataManager.CurrentLeaderBoard != null)
                    {
                        _LeaderBoardStateMachineManager.SaveStateContent(_dataManager.CurrentLeaderBoard);
                    }

                    if (_dataManager.NextLeaderBoard != null)
                    {
                        _LeaderBoardStateMachineManager.SaveStateContent(_dataManager.NextLeaderBoard);
                    }
                }
            }

            //this is necessary such that the Loaded methods gets called, too
            public override void Loaded(IStateMachineInformation<LeaderBoardStates, Events> stateMachineInformation, IInitializable<LeaderBoardStates> loadedCurrentState, IReadOnlyDictionary<LeaderBoardStates, LeaderBoardStates> loadedHistoryStates, IReadOnlyCollection<EventInformation<Events>> events)
            {
                // Without a data manager or a current leaderboard the load is ignored:
                // CurrentLeaderBoardState keeps its old value and no OnEntry runs.
                _LeaderBoardStateMachineManager = LeaderBoardStateMachineManager.Instance;
                _dataManager = LeaderBoardDataManager.Instance;

                if (_dataManager == null || _dataManager.CurrentLeaderBoard == null)
                {
                    return;
                }

                base.Loaded(stateMachineInformation, loadedCurrentState, loadedHistoryStates, events);
                // ExtractOrThrow throws if the loader supplied no current state.
                CurrentLeaderBoardState = loadedCurrentState.ExtractOrThrow();
                // NotSet has no component in AllStates, so OnEntry is replayed only for the other
                // four states.
                if (CurrentLeaderBoardState != LeaderBoardStates.NotSet)
                {
                    _LeaderBoardStateMachineManager.AllStates[CurrentLeaderBoardState].OnEntry();
                }

                // Resaves after the load so both boards hold the restored state; the next board is
                // optional.
                _LeaderBoardStateMachineManager.SaveStateContent(_dataManager.CurrentLeaderBoard);
                if (_dataManager.NextLeaderBoard != null)
                {
                    _LeaderBoardStateMachineManager.SaveStateContent(_dataManager.NextLeaderBoard);
                }
            }

            /// <summary>
            /// Called when Start enters NotSet, so CurrentLeaderBoardState stays NotSet until the
            /// first switch or load.
            /// </summary>
            public override void EnteredInitialState(IStateMachineInformation<LeaderBoardStates, Events> stateMachine, LeaderBoardStates state, Appccelerate.StateMachine.Machine.ITransitionContext<LeaderBoardStates, Events> context)
            {
                base.EnteredInitialState(stateMachine, state, context);
                this.CurrentLeaderBoardState = state;
            }
        }

        /// <summary>
        /// Returns the underlying machine, which lets callers fire events without the routing in
        /// FireLeaderBoardEvent.
        /// </summary>
        public PassiveStateMachine<LeaderBoardStates, Events> GetStateMachine()
        {
            return machine;
        }

        #endregion
    }
}
