// Stand-in for Google Play Common (Google Play Unity plugins, com.google.play.common): asynchronous operations.
using System;
using UnityEngine;

namespace Google.Play.Common
{
    /// <summary>The result of an operation that has no value.</summary>
    public struct VoidResult
    {
    }

    /// <summary>An operation that finishes later with a result or an error; yield it in a coroutine to wait for it.</summary>
    public abstract class PlayAsyncOperation<TResult, TError> : CustomYieldInstruction
    {
        public abstract bool IsDone { get; }

        public abstract bool IsSuccessful { get; }

        public TError Error { get; protected set; }

        public override bool keepWaiting
        {
            get { return !IsDone; }
        }

        /// <summary>The result; throws when the operation is not (yet) successful.</summary>
        public TResult GetResult()
        {
            if (!IsSuccessful)
            {
                throw new InvalidOperationException("GetResult called on an operation that is not successful (error: " + Error + ").");
            }

            return GetResultImpl();
        }

        protected abstract TResult GetResultImpl();
    }
}

namespace Google.Play.Common.Internal
{
    using Google.Play.Common;

    /// <summary>An operation that is finished by calling SetResult or SetError.</summary>
    public abstract class PlayAsyncOperationImpl<TResult, TError> : PlayAsyncOperation<TResult, TError>
    {
        private TResult result;
        private bool isDone;

        public override bool IsDone
        {
            get { return isDone; }
        }

        public void SetResult(TResult value)
        {
            result = value;
            isDone = true;
        }

        public void SetError(TError errorCode)
        {
            Error = errorCode;
            isDone = true;
        }

        protected override TResult GetResultImpl()
        {
            return result;
        }
    }
}
