// Stand-in for Appccelerate.StateMachine (state machine library): the passive machine, its extensions and information.
using System.Collections.Generic;
using System.Linq;
using Appccelerate.StateMachine.Extensions;
using Appccelerate.StateMachine.Infrastructure;
using Appccelerate.StateMachine.Machine;
using Appccelerate.StateMachine.Machine.States;
using Appccelerate.StateMachine.Persistence;

namespace Appccelerate.StateMachine.Machine
{
    public interface IStateMachineInformation<TState, TEvent>
    {
    }

    /// <summary>What a transition (or the entry into the initial state) was caused by.</summary>
    public interface ITransitionContext<TState, TEvent>
    {
    }
}

namespace Appccelerate.StateMachine.Extensions
{
    /// <summary>Base for extensions: every notification does nothing unless overridden.</summary>
    public class ExtensionBase<TState, TEvent>
    {
        public virtual void EnteredInitialState(IStateMachineInformation<TState, TEvent> stateMachine, TState state, ITransitionContext<TState, TEvent> context)
        {
        }

        public virtual void SwitchedState(IStateMachineInformation<TState, TEvent> stateMachine, IStateDefinition<TState, TEvent> oldState, IStateDefinition<TState, TEvent> newState)
        {
        }

        public virtual void Loaded(IStateMachineInformation<TState, TEvent> stateMachineInformation, IInitializable<TState> loadedCurrentState, IReadOnlyDictionary<TState, TState> loadedHistoryStates, IReadOnlyCollection<EventInformation<TEvent>> events)
        {
        }
    }
}

namespace Appccelerate.StateMachine
{
    /// <summary>
    /// A state machine that runs events on the caller's thread. Events fired while an event is being
    /// handled (from an entry or exit action, or an extension) are queued and handled after it. The
    /// initial state is entered by Start (with its entry actions) unless a state was loaded before.
    /// Events are only handled once the machine is started; an event with no transition from the
    /// current state is dropped.
    /// </summary>
    public class PassiveStateMachine<TState, TEvent> : IStateMachineInformation<TState, TEvent>
    {
        private readonly StateMachineDefinition<TState, TEvent> definition;
        private readonly LinkedList<EventInformation<TEvent>> queue = new LinkedList<EventInformation<TEvent>>();
        private readonly List<ExtensionBase<TState, TEvent>> extensions = new List<ExtensionBase<TState, TEvent>>();
        private IInitializable<TState> currentStateId = Initializable<TState>.UnInitialized();
        private bool executing;

        public PassiveStateMachine(StateMachineDefinition<TState, TEvent> definition)
        {
            this.definition = definition;
        }

        public bool IsRunning { get; private set; }

        public void AddExtension(ExtensionBase<TState, TEvent> extension)
        {
            this.extensions.Add(extension);
        }

        public void Fire(TEvent eventId)
        {
            this.queue.AddLast(new EventInformation<TEvent>(eventId));
            this.Execute();
        }

        public void Start()
        {
            this.IsRunning = true;
            this.Execute();
        }

        /// <summary>
        /// Hands the saver, in this order, the current state, the history states (none: the machine
        /// has no hierarchical states) and the events still queued.
        /// </summary>
        public void Save(IStateMachineSaver<TState, TEvent> stateMachineSaver)
        {
            stateMachineSaver.SaveCurrentState(this.currentStateId);
            stateMachineSaver.SaveHistoryStates(new Dictionary<TState, TState>());
            stateMachineSaver.SaveEvents(this.queue.ToList());
        }

        /// <summary>
        /// Takes the current state from the loader, without running entry or exit actions, and
        /// queues the loaded events. A machine can be loaded again to switch to another stored
        /// state (e.g. another game).
        /// </summary>
        public void Load(IStateMachineLoader<TState, TEvent> stateMachineLoader)
        {
            var loadedCurrentState = stateMachineLoader.LoadCurrentState();
            var loadedHistoryStates = stateMachineLoader.LoadHistoryStates();
            var loadedEvents = stateMachineLoader.LoadEvents();

            this.currentStateId = loadedCurrentState ?? Initializable<TState>.UnInitialized();
            if (loadedEvents != null)
            {
                foreach (var eventInformation in loadedEvents)
                {
                    this.queue.AddLast(eventInformation);
                }
            }

            foreach (var extension in this.extensions.ToList())
            {
                extension.Loaded(this, loadedCurrentState, loadedHistoryStates, loadedEvents);
            }
        }

        private void Execute()
        {
            if (this.executing || !this.IsRunning)
            {
                return;
            }

            this.executing = true;
            try
            {
                if (!this.currentStateId.IsInitialized)
                {
                    this.EnterInitialState();
                }

                while (this.queue.Count > 0 && this.IsRunning)
                {
                    var eventInformation = this.queue.First.Value;
                    this.queue.RemoveFirst();
                    this.Handle(eventInformation);
                }
            }
            finally
            {
                this.executing = false;
            }
        }

        private void EnterInitialState()
        {
            var initial = this.definition.States[this.definition.InitialState];
            var context = new TransitionContext();
            foreach (var action in initial.EntryActions)
            {
                action();
            }

            this.SwitchTo(null, initial);
            foreach (var extension in this.extensions.ToList())
            {
                extension.EnteredInitialState(this, initial.Id, context);
            }
        }

        private void Handle(EventInformation<TEvent> eventInformation)
        {
            var source = this.definition.States[this.currentStateId.ExtractOrThrow()];
            if (!source.Transitions.TryGetValue(eventInformation.EventId, out var targetId))
            {
                return;
            }

            var target = this.definition.States[targetId];
            foreach (var action in source.ExitActions)
            {
                action();
            }

            foreach (var action in target.EntryActions)
            {
                action();
            }

            this.SwitchTo(source, target);
        }

        private void SwitchTo(StateDefinition<TState, TEvent> oldState, StateDefinition<TState, TEvent> newState)
        {
            this.currentStateId = Initializable<TState>.Initialized(newState.Id);
            foreach (var extension in this.extensions.ToList())
            {
                extension.SwitchedState(this, oldState, newState);
            }
        }

        private class TransitionContext : ITransitionContext<TState, TEvent>
        {
        }
    }
}
