// Stand-in for Appccelerate.StateMachine (state machine library): Infrastructure - a value that may not be set yet.
using System;

namespace Appccelerate.StateMachine.Infrastructure
{
    public interface IInitializable<T>
    {
        bool IsInitialized { get; }

        T ExtractOrThrow();
    }

    public class Initializable<T> : IInitializable<T>
    {
        private readonly T value;

        private Initializable(T value, bool isInitialized)
        {
            this.value = value;
            this.IsInitialized = isInitialized;
        }

        public bool IsInitialized { get; }

        public static Initializable<T> Initialized(T value)
        {
            return new Initializable<T>(value, true);
        }

        public static Initializable<T> UnInitialized()
        {
            return new Initializable<T>(default(T), false);
        }

        public T ExtractOrThrow()
        {
            if (!this.IsInitialized)
            {
                throw new InvalidOperationException("Value is not initialized.");
            }

            return this.value;
        }

        public override string ToString()
        {
            return this.IsInitialized ? Convert.ToString(this.value) : "<uninitialized>";
        }
    }
}
