using System;

namespace Shared.Api
{
	/// <summary>
	/// Class used to encapsulate the response from an <see cref="ISession.RequestAsync(string)"/> method without any result.
	/// </summary>
	public struct SessionResponse
	{
		/// <summary>
		/// The result indicating if the request was successfully performed.
		/// </summary>
		public bool Successful { get; }

		/// <summary>
		/// Initialises an instance of <see cref="SessionResponse"/>.
		/// </summary>
		/// <param name="successful">Indicates if the request was successfully performed.</param>
		public SessionResponse(bool successful)
		{
			Successful = successful;
		}
	}

	/// <summary>
	/// Class used to encapsulate the response from an <see cref="ISession.RequestAsync(string)"/> method.
	/// </summary>
	/// <typeparam name="T">The result type of the response.</typeparam>
	public struct SessionResponse<T>
	{
		/// <summary>
		/// The result indicating if the request was successfully performed.
		/// </summary>
		public bool Successful { get; }

		/// <summary>
		/// The result of the response.
		/// </summary>
		public T Result { get; }

		/// <summary>
		/// Maps the current response to another response.
		/// </summary>
		/// <typeparam name="V">The result type of the response.</typeparam>
		/// <param name="mapper">The function to map the current response to the other.</param>
		/// <returns>The mapped response.</returns>
		public SessionResponse<V> Map<V>(Func<T,V> mapper)
		{
			if (!Successful)
			{
				return default(SessionResponse<V>);
			}
			return new SessionResponse<V>(mapper(Result));
		}

		/// <summary>
		/// Initialises an instance of <see cref="SessionResponse{T}"/>.
		/// </summary>
		/// <param name="content">The result content of the response.</param>
		public SessionResponse(T content)
		{
			Successful = true;
			Result = content;
		}

		/// <summary>
		/// Converts an instance of <see cref="SessionResponse{T}"/> into an instance of <see cref="SessionResponse"/>.
		/// </summary>
		/// <param name="value">The instance of <see cref="SessionResponse{T}"/> to convert.</param>
		public static implicit operator SessionResponse(SessionResponse<T> value)
		{
			return new SessionResponse(value.Successful);
		}
	}
}
