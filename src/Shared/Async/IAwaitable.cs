using System.Runtime.CompilerServices;

namespace Shared.Async
{
    /// <summary>
    /// An awaitable class.
    /// </summary>
    internal interface IAwaitable
    {
        /// <summary>
        /// Gets an awaiter instance.
        /// </summary>
        /// <returns>The awaiter instance.</returns>
        IAwaiter GetAwaiter();
    }

    /// <summary>
    /// An awaitable class with a result.
    /// </summary>
    /// <typeparam name="T">The type of the result.</typeparam>
    public interface IAwaitable<T>
    {
        /// <summary>
        /// Gets an awaiter instance.
        /// </summary>
        /// <returns>The awaiter instance.</returns>
        IAwaiter<T> GetAwaiter();
    }
}
