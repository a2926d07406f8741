using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Shared.Async
{
	/// <summary>
	/// Provides some utility methods for tasks.
	/// </summary>
	public static class TaskUtils
	{
		/// <summary>
		/// Returns true if the given task is completed.
		/// </summary>
		/// <param name="task">The task of interest.</param>
		/// <returns>True returned if the task completed.</returns>
		public static bool Ended(this Task task)
		{
			switch (task.Status)
			{
				case TaskStatus.RanToCompletion:
				case TaskStatus.Faulted:
				case TaskStatus.Canceled:
					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Returns true if the tasks ran properly to completion.
		/// </summary>
		/// <param name="task">The task of interest.</param>
		/// <returns>True returnd if the task run properly to completion.</returns>
		public static bool RanToCompletion(this Task task) => task.Status == TaskStatus.RanToCompletion;

		/// <summary>
		/// Runs the given action on the UI thread.
		/// </summary>
		/// <param name="action">The action to run.</param>
		/// <returns>A task indicating when the action already ran.</returns>
		public static async Task RunOnUIThread(Action action)
		{
			var signal = new Awaiter();
			Device.BeginInvokeOnMainThread(() =>
			{
				try
				{
					action();
					signal.Signal();
				}
				catch (Exception exception)
				{
					signal.SignalException(new AggregateException("The action threw an exception.", exception));
				}
			});
			await signal.ToAwaitable();
		}

		/// <summary>
		/// Runs the given action on the UI thread.
		/// </summary>
		/// <param name="asyncAction">The action to run.</param>
		/// <returns>A task indicating when the action already ran.</returns>
		public static async Task RunOnUIThread(Func<Task> asyncAction)
		{
			var signal = new Awaiter();
			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					await asyncAction();
					signal.Signal();
				}
				catch (Exception exception)
				{
					signal.SignalException(new AggregateException("The action threw an exception.", exception));
				}
			});
			await signal.ToAwaitable();
		}

		/// <summary>
		/// Runs the given function on the UI thread and returns the result.
		/// </summary>
		/// <typeparam name="T">The result type of the function.</typeparam>
		/// <param name="function">The function to run on the UI thread.</param>
		/// <returns>The result of the function.</returns>
		public static async Task<T> RunOnUIThread<T>(Func<T> function)
		{
			var signal = new Awaiter<T>();
			Device.BeginInvokeOnMainThread(() =>
			{
				try
				{
					signal.Signal(function());
				}
				catch (Exception exception)
				{
					signal.SignalException(new AggregateException("The function threw an exception.", exception));
				}
			});
			return await signal.ToAwaitable();
		}

		/// <summary>
		/// Runs the given function on the UI thread and returns the result.
		/// </summary>
		/// <typeparam name="T">The result type of the function.</typeparam>
		/// <param name="asyncFunction">The function to run on the UI thread.</param>
		/// <returns>The result of the function.</returns>
		public static async Task<T> RunOnUIThread<T>(Func<Task<T>> asyncFunction)
		{
			var signal = new Awaiter<T>();
			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					signal.Signal(await asyncFunction());
				}
				catch (Exception exception)
				{
					signal.SignalException(new AggregateException("The function threw an exception.", exception));
				}
			});
			return await signal.ToAwaitable();
		}

		/// <summary>
		/// Runs the given action as task using a cancellation token.
		/// </summary>
		/// <param name="action">The action to run.</param>
		/// <param name="cancellation">The cancellation action.</param>
		/// <returns>The task that runs the action.</returns>
		/// <remarks>
		/// The returned cancellation handler needs to be called to ensure that the cancellation token is disposed.
		/// </remarks>
		public static Task Run(Action<CancellationToken> action, out Action cancellation)
			=> Run(action, out cancellation, out var cancellationToken);

		/// <summary>
		/// Runs the given action as task using a cancellation token.
		/// </summary>
		/// <param name="action">The action to run.</param>
		/// <param name="cancellation">The cancellation action.</param>
		/// <param name="cancellationToken">The cancellation token.</param>
		/// <returns>The task that runs the action.</returns>
		/// <remarks>
		/// The returned cancellation handler needs to be called to ensure that the cancellation token is disposed.
		/// </remarks>
		public static Task Run(Action<CancellationToken> action, out Action cancellation, out CancellationToken cancellationToken)
			=> Create((token) => Task.Run(() => action(token)), out cancellation, out cancellationToken);

		/// <summary>
		/// Runs the given function as task using a cancellation token.
		/// </summary>
		/// <typeparam name="R">The result type of the function.</typeparam>
		/// <param name="function">The function to run.</param>
		/// <param name="cancellation">The cancellation action.</param>
		/// <returns>The task that runs the function.</returns>
		/// <remarks>
		/// The returned cancellation handler needs to be called to ensure that the cancellation token is disposed.
		/// </remarks>
		public static Task<R> Run<R>(Func<CancellationToken, R> function, out Action cancellation)
			=> Run(function, out cancellation, out var cancellationToken);

		/// <summary>
		/// Runs the given function as task using a cancellation token.
		/// </summary>
		/// <typeparam name="R">The result type of the function.</typeparam>
		/// <param name="function">The function to run.</param>
		/// <param name="cancellation">The cancellation action.</param>
		/// <param name="cancellationToken">The cancellation token.</param>
		/// <returns>The task that runs the function.</returns>
		/// <remarks>
		/// The returned cancellation handler needs to be called to ensure that the cancellation token is disposed.
		/// </remarks>
		public static Task<R> Run<R>(Func<CancellationToken, R> function, out Action cancellation, out CancellationToken cancellationToken)
			=> Create((token) => Task.Run(() => function(token)), out cancellation, out cancellationToken);

		/// <summary>
		/// Creates a new task and associates some cancellation capabilities to the task.
		/// </summary>
		/// <typeparam name="T">The type of the task.</typeparam>
		/// <param name="provider">The function to run.</param>
		/// <param name="cancellation">The cancellation action.</param>
		/// <returns>The task that runs the function.</returns>
		/// <remarks>
		/// The returned cancellation handler needs to be called to ensure that the cancellation token is disposed.
		/// </remarks>
		public static T Create<T>(Func<CancellationToken, T> provider, out Action cancellation)
			where T : Task
			=> Create(provider, out cancellation, out var cancellationToken);

		/// <summary>
		/// Creates a new task and associates some cancellation capabilities to the task.
		/// </summary>
		/// <typeparam name="T">The type of the task.</typeparam>
		/// <param name="provider">The function to run.</param>
		/// <param name="cancellation">The cancellation action.</param>
		/// <param name="cancellationToken">The cancellation token.</param>
		/// <returns>The task that runs the function.</returns>
		/// <remarks>
		/// The returned cancellation handler needs to be called to ensure that the cancellation token is disposed.
		/// </remarks>
		public static T Create<T>(Func<CancellationToken, T> provider, out Action cancellation, out CancellationToken cancellationToken)
			where T : Task
		{
			var tokenSource = new CancellationTokenSource();
			var disposed = false;
			cancellationToken = tokenSource.Token;
			var task = provider(cancellationToken);
			task.ContinueWith(
				(t) =>
				{
					lock (tokenSource)
					{
						tokenSource.Dispose();
						disposed = true;
					}
				}, TaskContinuationOptions.ExecuteSynchronously);
			cancellation = () =>
			{
				lock (tokenSource)
				{
					if (!disposed)
					{
						tokenSource.Cancel();
					}
				}
			};
			return task;
		}
	}
}
