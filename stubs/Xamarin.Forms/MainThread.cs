// Stand-in for Xamarin.Forms: the main (UI) thread that the platform runs; host side, not part of Xamarin.Forms.
using System.Collections.Concurrent;

namespace Xamarin.Forms.StandIn
{
	/// <summary>The app's main thread: a dedicated thread running posted actions, with a synchronization context so that awaits come back to it.</summary>
	public static class MainThread
	{
		static readonly BlockingCollection<Action> s_queue = new BlockingCollection<Action>();
		static Thread s_thread;

		public static bool IsRunning => s_thread != null;

		/// <summary>True on the main thread.</summary>
		public static bool IsCurrent => Thread.CurrentThread == s_thread;

		/// <summary>Starts the main thread (once).</summary>
		public static void Start()
		{
			lock (s_queue)
			{
				if (s_thread != null)
					return;
				s_thread = new Thread(Loop) { IsBackground = true, Name = "main" };
				s_thread.Start();
			}
		}

		/// <summary>Queues <paramref name="action"/> on the main thread; without a main thread it runs at once.</summary>
		public static void Post(Action action)
		{
			if (IsRunning)
				s_queue.Add(action);
			else
				action();
		}

		/// <summary>Runs <paramref name="function"/> on the main thread and waits for its result (its exception is thrown here).</summary>
		public static T Invoke<T>(Func<T> function)
		{
			if (!IsRunning || IsCurrent)
				return function();
			var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
			s_queue.Add(() =>
			{
				try
				{
					result.SetResult(function());
				}
				catch (Exception e)
				{
					result.SetException(e);
				}
			});
			return result.Task.GetAwaiter().GetResult();
		}

		public static void Invoke(Action action)
		{
			Invoke<object>(() =>
			{
				action();
				return null;
			});
		}

		static void Loop()
		{
			SynchronizationContext.SetSynchronizationContext(new Context());
			foreach (var action in s_queue.GetConsumingEnumerable())
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
				}
			}
		}

		sealed class Context : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state)
			{
				s_queue.Add(() => d(state));
			}

			public override void Send(SendOrPostCallback d, object state)
			{
				Invoke(() => d(state));
			}

			public override SynchronizationContext CreateCopy()
			{
				return this;
			}
		}
	}
}
