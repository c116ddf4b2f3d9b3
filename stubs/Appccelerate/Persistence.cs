// Stand-in for Appccelerate.StateMachine (state machine library): saving and loading a machine's state.
using System.Collections.Generic;
using Appccelerate.StateMachine.Infrastructure;

namespace Appccelerate.StateMachine
{
    /// <summary>An event waiting in a machine's queue.</summary>
    public class EventInformation<TEvent>
    {
        /// <summary>
        /// Holds only the event id; Appccelerate's EventInformation also carries the event
        /// argument.
        /// </summary>
        public EventInformation(TEvent eventId)
        {
            this.EventId = eventId;
        }

        public TEvent EventId { get; }
    }
}

namespace Appccelerate.StateMachine.Persistence
{
    public interface IStateMachineSaver<TState, TEvent>
    {
        void SaveCurrentState(IInitializable<TState> currentStateId);

        void SaveHistoryStates(IReadOnlyDictionary<TState, TState> historyStates);

        void SaveEvents(IReadOnlyCollection<EventInformation<TEvent>> events);
    }

    public interface IStateMachineLoader<TState, TEvent>
    {
        IInitializable<TState> LoadCurrentState();

        IReadOnlyDictionary<TState, TState> LoadHistoryStates();

        IReadOnlyCollection<EventInformation<TEvent>> LoadEvents();
    }
}
