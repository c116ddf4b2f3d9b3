// Stand-in for MonsterLove StateMachine (Made With Monster Love, Unity asset): an enum-driven state machine on a
// MonoBehaviour that calls the component's methods named <State>_Exit and <State>_Enter on a change of state.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace MonsterLove.StateMachine
{
    public class StateMachine<T> where T : struct, IConvertible
    {
        private readonly MonoBehaviour component;
        private readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private bool hasState;
        private T state;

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
        }

        public void ChangeState(T newState)
        {
            if (hasState && !reenter && EqualityComparer<T>.Default.Equals(state, newState))
            {
                return;
            }

            if (hasState)
            {
                Call(state, "Exit");
            }

            state = newState;
            hasState = true;
            Call(newState, "Enter");
        }

        private void Call(T target, string suffix)
        {
            if (methods.TryGetValue(target + "_" + suffix, out MethodInfo method)) method.Invoke(component, null);
        }
    }
}
