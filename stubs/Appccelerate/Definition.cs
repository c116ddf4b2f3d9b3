// Stand-in for Appccelerate.StateMachine (state machine library): state definitions and the fluent definition builder.
using System;
using System.Collections.Generic;
using Appccelerate.StateMachine.Machine.States;
using Appccelerate.StateMachine.Syntax;
using Appccelerate.StateMachine.Syntax.On;

namespace Appccelerate.StateMachine.Machine.States
{
    public interface IStateDefinition<TState, TEvent>
    {
        TState Id { get; }
    }

    /// <summary>One state: its entry and exit actions and its transitions by event.</summary>
    public class StateDefinition<TState, TEvent> : IStateDefinition<TState, TEvent>
    {
        public StateDefinition(TState id)
        {
            this.Id = id;
        }

        public TState Id { get; }

        public List<Action> EntryActions { get; } = new List<Action>();

        public List<Action> ExitActions { get; } = new List<Action>();

        /// <summary>Target state of each event handled in this state.</summary>
        public Dictionary<TEvent, TState> Transitions { get; } = new Dictionary<TEvent, TState>();

        public override string ToString()
        {
            return Convert.ToString(this.Id);
        }
    }
}

namespace Appccelerate.StateMachine.Syntax
{
    public interface IEventSyntax<TState, TEvent>
    {
        IOnSyntax<TState, TEvent> On(TEvent eventId);
    }

    public interface IExitActionSyntax<TState, TEvent> : IEventSyntax<TState, TEvent>
    {
    }

    public interface IEntryActionSyntax<TState, TEvent> : IExitActionSyntax<TState, TEvent>
    {
        IEntryActionSyntax<TState, TEvent> ExecuteOnEntry(Action action);

        IExitActionSyntax<TState, TEvent> ExecuteOnExit(Action action);
    }
}

namespace Appccelerate.StateMachine.Syntax.On
{
    /// <summary>
    /// Only Goto is offered here. Appccelerate's on-syntax also accepts guards (If/Otherwise) and
    /// transition actions (Execute).
    /// </summary>
    public interface IOnSyntax<TState, TEvent>
    {
        IEventSyntax<TState, TEvent> Goto(TState target);
    }
}

namespace Appccelerate.StateMachine.Machine
{
    public class StateMachineDefinitionBuilder<TState, TEvent>
    {
        private readonly Dictionary<TState, StateDefinition<TState, TEvent>> states = new Dictionary<TState, StateDefinition<TState, TEvent>>();
        private bool hasInitialState;
        private TState initialState;

        public StateMachineDefinitionBuilder<TState, TEvent> WithInitialState(TState state)
        {
            this.initialState = state;
            this.hasInitialState = true;
            this.GetOrAdd(state);
            return this;
        }

        /// <summary>Starts (or continues) the definition of a state; repeated calls add to it.</summary>
        public IEntryActionSyntax<TState, TEvent> In(TState state)
        {
            return new StateSyntax(this.GetOrAdd(state), this);
        }

        public StateMachineDefinition<TState, TEvent> Build()
        {
            if (!this.hasInitialState)
            {
                throw new InvalidOperationException("No initial state is set; call WithInitialState before Build.");
            }

            return new StateMachineDefinition<TState, TEvent>(new Dictionary<TState, StateDefinition<TState, TEvent>>(this.states), this.initialState);
        }

        private StateDefinition<TState, TEvent> GetOrAdd(TState state)
        {
            if (!this.states.TryGetValue(state, out var definition))
            {
                definition = new StateDefinition<TState, TEvent>(state);
                this.states.Add(state, definition);
            }

            return definition;
        }

        private class StateSyntax : IEntryActionSyntax<TState, TEvent>, IOnSyntax<TState, TEvent>
        {
            private readonly StateDefinition<TState, TEvent> state;
            private readonly StateMachineDefinitionBuilder<TState, TEvent> builder;
            private TEvent currentEvent;

            public StateSyntax(StateDefinition<TState, TEvent> state, StateMachineDefinitionBuilder<TState, TEvent> builder)
            {
                this.state = state;
                this.builder = builder;
            }

            public IEntryActionSyntax<TState, TEvent> ExecuteOnEntry(Action action)
            {
                this.state.EntryActions.Add(action);
                return this;
            }

            public IExitActionSyntax<TState, TEvent> ExecuteOnExit(Action action)
            {
                this.state.ExitActions.Add(action);
                return this;
            }

            public IOnSyntax<TState, TEvent> On(TEvent eventId)
            {
                this.currentEvent = eventId;
                return this;
            }

            public IEventSyntax<TState, TEvent> Goto(TState target)
            {
                this.builder.GetOrAdd(target);
                // A second Goto for the same event in this state overwrites the first target, so
                // each event has exactly one target with no guard. Appccelerate keeps a list of
                // guarded transitions per event and picks the first whose guard passes.
                this.state.Transitions[this.currentEvent] = target;
                return this;
            }
        }
    }

    public class StateMachineDefinition<TState, TEvent>
    {
        internal StateMachineDefinition(Dictionary<TState, StateDefinition<TState, TEvent>> states, TState initialState)
        {
            this.States = states;
            this.InitialState = initialState;
        }

        internal Dictionary<TState, StateDefinition<TState, TEvent>> States { get; }

        internal TState InitialState { get; }

        public PassiveStateMachine<TState, TEvent> CreatePassiveStateMachine()
        {
            return new PassiveStateMachine<TState, TEvent>(this);
        }
    }
}
