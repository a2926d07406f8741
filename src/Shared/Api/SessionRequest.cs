using System;
using System.Threading.Tasks;
using Shared.Async;

namespace Shared.Api
{
	/// <summary>   Defines a class that supports cancelling a request. </summary>
	///
	/// <typeparam name="T">    The type of the result of the request. </typeparam>
	public class SessionRequest<T> : CancellableTask<SessionResponse<T>>
	{
		/// <summary>   Map the given task asynchronous. </summary>
		/// <typeparam name="V">    The target type. </typeparam>
		/// <param name="map">      The mapper converting values of type <typeparamref name="T"/>
		/// into values of type <typeparamref name="V"/> </param>
		/// <returns>   A Task&lt;T&gt; </returns>
		public SessionRequest<V> Map<V>(Func<T,V> map)
		{
			return new SessionRequest<V>(
				this.Task.ContinueWith(
					(task) =>
					{
						if (!task.RanToCompletion())
						{
							return default(SessionResponse<V>);
						}
						return task.Result.Map(map);
					}), this.Cancel);
		}

		/// <summary>   Map the given task asynchronous. </summary>
		/// <returns>   A Task&lt;T&gt; </returns>
		public SessionRequest Map()
		{
			return new SessionRequest(
				this.Task.ContinueWith(
					(task) =>
					{
						if (!task.RanToCompletion())
						{
							return default(SessionResponse);
						}
						return new SessionResponse(task.Result.Successful);
					}), Cancel);
		}

		/// <summary>   Initialises a new instance of the Shared.Api.SessionRequest`1 class. </summary>
		/// <param name="task">         The task for the result of the request. </param>
		/// <param name="cancellation"> The cancellation function to invoke when the request shall be cancelled. </param>
		public SessionRequest(Task<SessionResponse<T>> task, Action cancellation) : base(task, cancellation)
		{ }

		/// <summary>   Initialises a new instance of the Shared.Api.SessionRequest`1 class. </summary>
		/// <param name="provider"> The task provider function. </param>
		public SessionRequest(Func<System.Threading.CancellationToken, Task<SessionResponse<T>>> provider) : base(provider)
		{ }

		/// <summary>   Initialises a new instance of the Shared.Api.SessionRequest`1 class, which can't be cancelled. </summary>
		/// <param name="responseAsync">    The task for the result of the request. </param>
		public SessionRequest(Task<SessionResponse<T>> responseAsync) : base(responseAsync, null)
		{ }
	}

	/// <summary>   Defines a class that supports cancelling a request. </summary>
	public class SessionRequest : CancellableTask<SessionResponse>
	{
		/// <summary>   Map the given task asynchronous. </summary>
		/// <typeparam name="V">    The target type. </typeparam>
		/// <param name="provider">   The function providing the value of type <typeparamref name="V"/> </param>
		/// <returns>   A Task&lt;T&gt; </returns>
		public SessionRequest<V> Map<V>(Func<V> provider)
		{
			return new SessionRequest<V>(
				this.Task.ContinueWith(
					(task) =>
					{
						if (!task.RanToCompletion())
						{
							return default(SessionResponse<V>);
						}
						return new SessionResponse<V>(provider());
					}), this.Cancel);
		}

		/// <summary>   Initialises a new instance of the Shared.Api.SessionRequest class. </summary>
		/// <param name="task">         The task for the result of the request. </param>
		/// <param name="cancellation"> The cancellation function to invoke when the request shall be cancelled. </param>
		public SessionRequest(Task<SessionResponse> task, Action cancellation) : base(task, cancellation)
		{ }

		/// <summary>   Initialises a new instance of the Shared.Api.SessionRequest class. </summary>
		/// <param name="provider"> The task provider function. </param>
		public SessionRequest(Func<System.Threading.CancellationToken, Task<SessionResponse>> provider) : base(provider)
		{ }

		/// <summary>   Creates a SessionRequest&lt;T&gt; using the given task and cancellation function. </summary>
		/// <param name="task">         The task object that provides the result. </param>
		/// <param name="cancellation"> The cancellation function. </param>
		/// <returns>   The session request. </returns>
		public static SessionRequest Create(Task<SessionResponse> task, Action cancellation) => new SessionRequest(task, cancellation);

		/// <summary>   Creates a SessionRequest&lt;T&gt; using the given task provide function. </summary>
		/// <param name="provider"> The task provide function. </param>
		/// <returns>   The session request. </returns>
		public static SessionRequest Create(Func<System.Threading.CancellationToken, Task<SessionResponse>> provider) => new SessionRequest(provider);

		/// <summary>   Creates and runs a new request on the thread pool. </summary>
		/// <param name="function"> Th function to create the response with. </param>
		/// <returns>   The session request. </returns>
		public static SessionRequest Run(Func<System.Threading.CancellationToken, SessionResponse> function)
		{
			var task = Async.TaskUtils.Run(function, out var cancellation);
			return new SessionRequest(task, cancellation);
		}

		/// <summary>   Creates a new request. </summary>
		/// <typeparam name="T">    Generic type parameter. </typeparam>
		/// <param name="task">         The task. </param>
		/// <param name="cancellation"> The cancellation. </param>
		/// <returns>   The new request. </returns>
		public static SessionRequest<T> Create<T>(Task<SessionResponse<T>> task, Action cancellation) => new SessionRequest<T>(task, cancellation);

		/// <summary>   Creates a new request. </summary>
		/// <typeparam name="T">    Generic type parameter. </typeparam>
		/// <param name="provider"> The task provide function. </param>
		/// <returns>   The new request. </returns>
		public static SessionRequest<T> Create<T>(Func<System.Threading.CancellationToken, Task<SessionResponse<T>>> provider) => new SessionRequest<T>(provider);

		/// <summary>   Creates and runs a new request on the thread pool. </summary>
		/// <typeparam name="T">    Generic type parameter. </typeparam>
		/// <param name="function"> Th function to create the response with. </param>
		/// <returns>   The session request. </returns>
		public static SessionRequest<T> Run<T>(Func<System.Threading.CancellationToken, SessionResponse<T>> function)
		{
			var task = Async.TaskUtils.Run(function, out var cancellation);
			return new SessionRequest<T>(task, cancellation);
		}
	}
}
