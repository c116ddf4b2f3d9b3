// Stand-in for MonsterLove StateMachine (Made With Monster Love, Unity asset): an enum-driven state machine on a
// MonoBehaviour that calls the component's methods named <State>_Enter, <State>_Exit, <State>_Update,
// <State>_LateUpdate and <State>_Finally. Enter/Exit may be coroutines (IEnumerator): the exit routine runs to its
// end, then the enter routine starts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace MonsterLove.StateMachine
{
    public class StateMachine<T> : IStateMachine where T : struct, IConvertible
    {
        private readonly MonoBehaviour component;
        private readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private bool hasState;
        private T state;
        private Coroutine transition;

        /// <summary>When set, changing to the current state runs its exit and enter methods again.</summary>
        public bool reenter;

        public StateMachine(MonoBehaviour component)
        {
            this.component = component;
            foreach (MethodInfo method in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (method.GetParameters().Length == 0 && method.Name.Contains("_"))
                {
                    methods[method.Name] = method;
                }
            }

            var runner = component.GetComponent<StateMachineRunner>() ?? component.gameObject.AddComponent<StateMachineRunner>();
            runner.Add(this);
        }

        public event Action<T> Changed;

        /// <summary>The current state (the enum's default before the first change).</summary>
        public T State
        {
            get { return state; }
        }

        public T LastState { get; private set; }

        public bool IsInTransition
        {
            get { return transition != null; }
        }

        MonoBehaviour IStateMachine.Component
        {
            get { return component; }
        }

        public void ChangeState(T newState)
        {
            if (hasState && !reenter && EqualityComparer<T>.Default.Equals(state, newState))
            {
                return;
            }

            if (transition != null)
            {
                component.StopCoroutine(transition);
                transition = null;
            }

            object exitResult = hasState ? Call(state, "Exit") : null;
            if (hasState)
            {
                Call(state, "Finally");
            }

            if (exitResult is IEnumerator exitRoutine)
            {
                transition = component.StartCoroutine(ExitThenEnter(exitRoutine, newState));
                return;
            }

            Enter(newState);
        }

        void IStateMachine.Update()
        {
            if (hasState && transition == null)
            {
                Call(state, "Update");
            }
        }

        void IStateMachine.LateUpdate()
        {
            if (hasState && transition == null)
            {
                Call(state, "LateUpdate");
            }
        }

        private IEnumerator ExitThenEnter(IEnumerator exitRoutine, T newState)
        {
            yield return component.StartCoroutine(exitRoutine);
            transition = null;
            Enter(newState);
        }

        private void Enter(T newState)
        {
            LastState = state;
            state = newState;
            hasState = true;
            if (Call(newState, "Enter") is IEnumerator enterRoutine)
            {
                component.StartCoroutine(enterRoutine);
            }

            Changed?.Invoke(newState);
        }

        private object Call(T target, string suffix)
        {
            return methods.TryGetValue(target + "_" + suffix, out MethodInfo method) ? method.Invoke(component, null) : null;
        }
    }

    public interface IStateMachine
    {
        MonoBehaviour Component { get; }

        void Update();

        void LateUpdate();
    }

    /// <summary>Added to the component's GameObject: drives the Update and LateUpdate methods of its machines.</summary>
    public class StateMachineRunner : MonoBehaviour
    {
        private readonly List<IStateMachine> machines = new List<IStateMachine>();

        public void Add(IStateMachine machine)
        {
            machines.Add(machine);
        }

        private void Update()
        {
            foreach (IStateMachine machine in machines.ToArray())
            {
                if (machine.Component != null && machine.Component.isActiveAndEnabled)
                {
                    machine.Update();
                }
            }
        }

        private void LateUpdate()
        {
            foreach (IStateMachine machine in machines.ToArray())
            {
                if (machine.Component != null && machine.Component.isActiveAndEnabled)
                {
                    machine.LateUpdate();
                }
            }
        }
    }
}
