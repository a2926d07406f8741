using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared.Async
{
	/// <summary>
	/// Implements an awaiter that completes with an result if all given awaiter complete without an exception.
	/// </summary>
	/// <typeparam name="T">The result type of the awaiter.</typeparam>
	internal class MultiAwaiter<T> : IAwaiter<T[]>
	{
		/// <summary>
		/// The awaiter signaling the result.
		/// </summary>
		private readonly Awaiter<T[]> m_awaiter = new Awaiter<T[]>();

		/// <summary>
		/// The counter used to determine if all awaiter completed.
		/// </summary>
		private int m_count;

		/// <summary>
		/// The awaiters to monitor.
		/// </summary>
		private readonly IAwaiter<T>[] m_awaiters;

		/// <summary>
		/// Creates an instance of <see cref="MultiAwaiter{T}"/>
		/// </summary>
		/// <param name="awaiters">The awaiters to wait for.</param>
		public MultiAwaiter(IEnumerable<IAwaiter<T>> awaiters)
		{
			m_awaiters = awaiters.ToArray();
			m_count = 1;
			lock (m_awaiter)
			{
				foreach (var awaiter in m_awaiters)
				{
					m_count++;
					awaiter.OnCompleted(
						() =>
						{
							var signal = false;
							lock (m_awaiter)
							{
								--m_count;
								signal = (m_count == 0);
							}
							if (signal)
							{
								Signal();
							}
						});
				}
				--m_count;
				if (m_count == 0)
				{
					Signal();
				}
			}
		}

		/// <summary>
		/// Returns true if the awaiter has been completed.
		/// </summary>
		public bool IsCompleted => m_awaiter.IsCompleted;

		/// <summary>
		/// Signals the completion.
		/// </summary>
		private void Signal() => m_awaiter.Signal(() => m_awaiters.Select((awaiter) => awaiter.GetResult()).ToArray());

		/// <summary>
		/// Gets the result of the async task.
		/// </summary>
		/// <returns>The requested result.</returns>
		public T[] GetResult() => m_awaiter.GetResult();

		/// <summary>
		/// Sets the continuation to execute after the task of the awaiteris completed.
		/// </summary>
		/// <param name="continuation">The continuation to execute.</param>
		public void OnCompleted(Action continuation) => m_awaiter.OnCompleted(continuation);
	}
}
