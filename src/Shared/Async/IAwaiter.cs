using System.Runtime.CompilerServices;

namespace Shared.Async
{
    /// <summary>
    /// An awaiter for an awaitable.
    /// </summary>
    internal interface IAwaiter : INotifyCompletion
    {
        /// <summary>
        /// Gets a value indicating whether it is completed.
        /// </summary>
        /// <value>
        /// <c>true</c> for completed operations; <c>false</c> otherwise.
        /// </value>
        bool IsCompleted { get; }

        /// <summary>
        /// Gets the result of an awaitable.
        /// </summary>
        void GetResult();
    }

    /// <summary>
    /// An awaiter for an awaitable with a result.
    /// </summary>
    /// <typeparam name="T">The type of the result.</typeparam>
    public interface IAwaiter<T> : INotifyCompletion
    {
        /// <summary>
        /// Gets a value indicating whether it is completed.
        /// </summary>
        /// <value>
        /// <c>true</c> for completed operations; <c>false</c> otherwise.
        /// </value>
        bool IsCompleted { get; }

        /// <summary>
        /// Gets the result of an awaitable.
        /// </summary>
        /// <returns>The result.</returns>
        T GetResult();
    }
}
