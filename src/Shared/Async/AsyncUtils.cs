using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Shared.Utils;
using static Shared.Async.TaskUtils;

namespace Shared.Async
{
    static class AsyncUtils
    {
        #region converters

        /// <summary>
        /// Converts a <see cref="TaskAwaiter"/> to a <see cref="IAwaiter"/>.
        /// </summary>
        public static IAwaiter ToAwaiter(this TaskAwaiter taskAwaiter)
        {
            var awaiter = new Awaiter();
            taskAwaiter.OnCompleted(() => awaiter.Signal(() => taskAwaiter.GetResult()));
            return awaiter;
        }
        /// <summary>
        /// Converts a <see cref="TaskAwaiter{TResult}"/> to a <see cref="IAwaiter{T}"/>.
        /// </summary>
        public static IAwaiter<T> ToAwaiter<T>(this TaskAwaiter<T> taskAwaiter)
        {
            var awaiter = new Awaiter<T>();
            taskAwaiter.OnCompleted(() => awaiter.Signal(() => taskAwaiter.GetResult()));
            return awaiter;
        }
        /// <summary>
        /// Converts an <see cref="IAwaiter"/> to a <see cref="IAwaiter{T}"/> that may be cancelled.
        /// </summary>
        public static IAwaiter<bool> ToAwaiter(this IAwaiter awaiter, CancellationToken cancellationToken)
        {
            var cancellableAwaiter = new CancellableAwaiter(cancellationToken);
            awaiter.OnCompleted(() => cancellableAwaiter.Signal(() =>
            {
                awaiter.GetResult();
                return true;
            }));
            return cancellableAwaiter;
        }
        /// <summary>
        /// Converts an <see cref="IAwaiter{T}"/> to a <see cref="IAwaiter{T}"/> that may be cancelled.
        /// </summary>
        public static IAwaiter<Optional<T>> ToAwaiter<T>(this IAwaiter<T> awaiter, CancellationToken cancellationToken)
        {
            var cancellableAwaiter = new CancellableAwaiter<T>(cancellationToken);
            awaiter.OnCompleted(() => cancellableAwaiter.Signal(() => Optional.ToOptional(awaiter.GetResult())));
            return cancellableAwaiter;
        }
        /// <summary>
        /// Converts a <see cref="Task"/> to <see cref="IAwaitable"/>.
        /// </summary>
        public static IAwaitable ToAwaitable(this Task task)
        {
            return task.GetAwaiter().ToAwaiter().ToAwaitable();
        }
        /// <summary>
        /// Converts a <see cref="Task{TResult}"/> to <see cref="IAwaitable{T}"/>.
        /// </summary>
        public static IAwaitable<T> ToAwaitable<T>(this Task<T> task)
        {
            return task.GetAwaiter().ToAwaiter().ToAwaitable();
        }
        /// <summary>
        /// Converts a <see cref="IAwaiter"/> to <see cref="IAwaitable"/>.
        /// </summary>
        public static IAwaitable ToAwaitable(this IAwaiter awaiter)
        {
            return new Awaitable(awaiter);
        }
        /// <summary>
        /// Converts a <see cref="IAwaiter{T}"/> to <see cref="IAwaitable{T}"/>.
        /// </summary>
        public static IAwaitable<T> ToAwaitable<T>(this IAwaiter<T> awaiter)
        {
            return new Awaitable<T>(awaiter);
        }
        /// <summary>
        /// Converts a <see cref="IAwaiter"/> to <see cref="IAwaitable{T}"/> that may be cancelled.
        /// </summary>
        public static IAwaitable<bool> ToAwaitable(this IAwaiter awaiter, CancellationToken cancellationToken)
        {
            return awaiter.ToAwaiter(cancellationToken).ToAwaitable();
        }
        /// <summary>
        /// Converts a <see cref="IAwaiter{T}"/> to <see cref="IAwaitable{T}"/> that may be cancelled.
        /// </summary>
        public static IAwaitable<Optional<T>> ToAwaitable<T>(this IAwaiter<T> awaiter, CancellationToken cancellationToken)
        {
            return awaiter.ToAwaiter(cancellationToken).ToAwaitable();
        }
        /// <summary>
        /// Converts a <see cref="IAwaitable"/> to <see cref="IAwaitable{T}"/> that may be cancelled.
        /// </summary>
        public static IAwaitable<bool> ToAwaitable(this IAwaitable awaitable, CancellationToken cancellationToken)
        {
            return awaitable.GetAwaiter().ToAwaitable(cancellationToken);
        }
        /// <summary>
        /// Converts a <see cref="IAwaitable{T}"/> to <see cref="IAwaitable{T}"/> that may be cancelled.
        /// </summary>
        public static IAwaitable<Optional<T>> ToAwaitable<T>(this IAwaitable<T> awaitable, CancellationToken cancellationToken)
        {
            return awaitable.GetAwaiter().ToAwaitable(cancellationToken);
        }
        /// <summary>
        /// Converts a <see cref="Task"/> to <see cref="IAwaitable{T}"/> that may be cancelled.
        /// </summary>
        public static IAwaitable<bool> ToAwaitable(this Task task, CancellationToken cancellationToken)
        {
            return new CancellableTaskAwaiter(task, cancellationToken).ToAwaitable();
        }
        /// <summary>
        /// Converts a <see cref="Task{TResult}"/> to <see cref="IAwaitable{T}"/> that may be cancelled.
        /// </summary>
        public static IAwaitable<Optional<T>> ToAwaitable<T>(this Task<T> task, CancellationToken cancellationToken)
        {
            return new CancellableTaskAwaiter<T>(task, cancellationToken).ToAwaitable();
        }
        /// <summary>
        /// Converts a bunch of <see cref="Task"/> to <see cref="IAwaitable"/>.
        /// </summary>
        public static IAwaitable ToAwaitable(this IEnumerable<Task> tasks)
        {
            return new MultiAwaiter(tasks.Select(task => task.GetAwaiter().ToAwaiter())).ToAwaitable();
        }
        /// <summary>
        /// Converts a bunch of <see cref="Task{TResult}"/> to <see cref="IAwaitable{T}"/>.
        /// </summary>
        public static IAwaitable<T[]> ToAwaitable<T>(this IEnumerable<Task<T>> tasks)
        {
            return new MultiAwaiter<T>(tasks.Select(task => task.GetAwaiter().ToAwaiter())).ToAwaitable();
        }
        /// <summary>
        /// Converts a bunch of <see cref="Task"/> to <see cref="IAwaitable{T}"/> that may be cancelled.
        /// </summary>
        public static IAwaitable<bool> ToAwaitable(this IEnumerable<Task> tasks, CancellationToken cancellationToken)
        {
            return new MultiAwaiter(tasks.Select(task => task.GetAwaiter().ToAwaiter())).ToAwaiter(cancellationToken).ToAwaitable();
        }
        /// <summary>
        /// Converts a bunch of <see cref="Task{TResult}"/> to <see cref="IAwaitable{T}"/> that may be cancelled.
        /// </summary>
        public static IAwaitable<Optional<T[]>> ToAwaitable<T>(this IEnumerable<Task<T>> tasks, CancellationToken cancellationToken)
        {
            return new MultiAwaiter<T>(tasks.Select(task => task.GetAwaiter().ToAwaiter())).ToAwaiter(cancellationToken).ToAwaitable();
        }
        #endregion
    }
    
    /// <inheritdoc cref="IAwaitable"/>
    struct Awaitable : IAwaitable
    {
        public IAwaiter Awaiter { get; }
        public Awaitable(IAwaiter awaiter)
        {
            Awaiter = awaiter;
        }
        public IAwaiter GetAwaiter()
        {
            return Awaiter;
        }
    }

    /// <inheritdoc cref="IAwaitable{T}"/>
    struct Awaitable<T> : IAwaitable<T>
    {
        public IAwaiter<T> Awaiter { get; }
        public Awaitable(IAwaiter<T> awaiter)
        {
            Awaiter = awaiter;
        }
        public IAwaiter<T> GetAwaiter()
        {
            return Awaiter;
        }
    }

    /// <inheritdoc cref="IAwaiter"/>
    class Awaiter : IAwaiter
    {
        object m_instanceLock = new object();
        List<Action> m_continuations;
        Action m_resultProvider;
        public bool IsCompleted { get; private set; }
        /// <summary>
        /// Completes the awaitable without a result.
        /// </summary>
        public void Signal()
        {
            Signal(null);
        }
        /// <summary>
        /// Completes the awaitable with an exception.
        /// </summary>
        public void SignalException(Exception exception)
        {
            Signal(() => { throw exception; });
        }
        /// <summary>
        /// Completes the awaitable using the given result provider.
        /// </summary>
        public void Signal(Action resultProvider)
        {
            bool signaled = false;
            lock (m_instanceLock)
            {
                if (!IsCompleted)
                {
                    m_resultProvider = resultProvider;
                    IsCompleted = true;
                    signaled = true;
                }
            }
            if (signaled)
            {
                foreach (var continuation in m_continuations ?? Enumerable.Empty<Action>())
                {
                    continuation();
                }
            }
        }
        public void GetResult()
        {
            if (!IsCompleted)
            {
                throw new InvalidOperationException("The awaitable is not completed yet.");
            }
            if (m_resultProvider != null)
            {
                m_resultProvider();
            }
        }
        public void OnCompleted(Action continuation)
        {
            bool completed;
            lock (m_instanceLock)
            {
                completed = IsCompleted;
                if (!completed)
                {
                    if (m_continuations == null)
                    {
                        m_continuations = new List<Action>(1);
                    }
                    m_continuations.Add(continuation);
                }
            }
            if (completed)
            {
                continuation();
            }
        }
    }

    /// <inheritdoc cref="IAwaiter{T}"/>
    class Awaiter<T> : IAwaiter<T>
    {
        object m_instanceLock = new object();
        List<Action> m_continuations;
        Func<T> m_resultProvider;
        public bool IsCompleted { get; private set; }
        /// <summary>
        /// Completes the awaitable with the given result.
        /// </summary>
        public void Signal(T result)
        {
            Signal(() => result);
        }
        /// <summary>
        /// Completes the awaitable throwing the given exception.
        /// </summary>
        public void SignalException(Exception exception)
        {
            Signal(() => { throw exception; });
        }
        /// <summary>
        /// Completes the awaitable using the given result provider.
        /// </summary>
        public void Signal(Func<T> resultProvider)
        {
            bool signaled = false;
            lock (m_instanceLock)
            {
                if (!IsCompleted)
                {
                    m_resultProvider = resultProvider;
                    IsCompleted = true;
                    signaled = true;
                }
            }
            if (signaled)
            {
                foreach (var continuation in m_continuations ?? Enumerable.Empty<Action>())
                {
                    continuation();
                }
            }
        }
        public T GetResult()
        {
            if (!IsCompleted)
            {
                throw new InvalidOperationException("The awaitable is not completed yet.");
            }
            return m_resultProvider();
        }
        public void OnCompleted(Action continuation)
        {
            bool completed;
            lock (m_instanceLock)
            {
                completed = IsCompleted;
                if (!completed)
                {
                    if (m_continuations == null)
                    {
                        m_continuations = new List<Action>(1);
                    }
                    m_continuations.Add(continuation);
                }
            }
            if (completed)
            {
                continuation();
            }
        }
    }
    
    /// <summary>
    /// A <see cref="Awaiter{T}"/> that can be cancelled.
    /// </summary>
    class CancellableAwaiter : Awaiter<bool>
    {
        readonly CancellationTokenRegistration m_cancellationRegistration;
        public CancellableAwaiter(CancellationToken cancellationToken)
        {
            m_cancellationRegistration = cancellationToken.Register(cancel);
            OnCompleted(clear);
        }
        void cancel()
        {
            Signal(false);
        }
        void clear()
        {
            m_cancellationRegistration.Dispose();
        }
    }

    /// <summary>
    /// A <see cref="Awaiter{T}"/> that can be cancelled.
    /// </summary>
    class CancellableAwaiter<T> : Awaiter<Optional<T>>
    {
        readonly CancellationTokenRegistration m_cancellationRegistration;
        public CancellableAwaiter(CancellationToken cancellationToken)
        {
            m_cancellationRegistration = cancellationToken.Register(() => Signal(default(Optional<T>)));
            OnCompleted(() => m_cancellationRegistration.Dispose());
        }
    }

    /// <summary>
    /// Represents a <see cref="Task{T}"/> that can be cancelled.
    /// </summary>
    public class CancellableTask<T> : IAwaitable<T>
    {
        readonly Action m_cancellation;
        IAwaiter<T> m_awaiter;
        /// <summary>
        /// Gets the task.
        /// </summary>
        public Task<T> Task { get; }
        /// <summary>
        /// Cancels the task.
        /// </summary>
        public void Cancel()
        {
            if (m_cancellation != null)
            {
                m_cancellation();
            }
        }
        /// <summary>
        /// Provides the awaiter to await this object directly.
        /// </summary>
        public IAwaiter<T> GetAwaiter()
        {
            return m_awaiter;
        }
        /// <summary>
        /// Convert this task to an awaitable that can be cancelled externally.
        /// </summary>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to be used to cancel.</param>
        public IAwaitable<Optional<T>> ToAwaitable(CancellationToken cancellationToken)
        {
            var registration = cancellationToken.Register(Cancel);
            m_awaiter.OnCompleted(registration.Dispose);
            return m_awaiter.ToAwaitable(cancellationToken);
        }
        public CancellableTask(Task<T> task, Action cancellation)
        {
            Task = task;
            m_cancellation = cancellation;
            m_awaiter = Task.GetAwaiter().ToAwaiter();
        }
        public CancellableTask(Func<CancellationToken, Task<T>> provider)
        {
            Task = Create(provider, out m_cancellation);
            m_awaiter = Task.GetAwaiter().ToAwaiter();
        }
    }

    /// <summary>
    /// Represents a <see cref="Task"/> that can be cancelled.
    /// </summary>
    class CancellableTask : IAwaitable
    {
        readonly Action m_cancellation;
        IAwaiter m_awaiter;
        /// <summary>
        /// Gets the task.
        /// </summary>
        public Task Task { get; }
        /// <summary>
        /// Cancels the task.
        /// </summary>
        public void Cancel()
        {
            if (m_cancellation != null)
            {
                m_cancellation();
            }
        }
        /// <summary>
        /// Provides the awaiter to await this object directly.
        /// </summary>
        public IAwaiter GetAwaiter()
        {
            return m_awaiter;
        }
        /// <summary>
        /// Convert this task to an awaitable that can be cancelled externally.
        /// </summary>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to be used to cancel.</param>
        public IAwaitable<bool> ToAwaitable(CancellationToken cancellationToken)
        {
            var registration = cancellationToken.Register(Cancel);
            m_awaiter.OnCompleted(registration.Dispose);
            return m_awaiter.ToAwaitable(cancellationToken);
        }
        public CancellableTask(Task task, Action cancellation)
        {
            Task = task;
            m_cancellation = cancellation;
            m_awaiter = Task.GetAwaiter().ToAwaiter();
        }
        public CancellableTask(Func<CancellationToken, Task> provider)
        {
            Task = Create(provider, out m_cancellation);
            m_awaiter = Task.GetAwaiter().ToAwaiter();
        }
    }

    /// <summary>
    /// A <see cref="IAwaiter{T}"/> that represents a <see cref="Task"/> that may be cancelled via a <see cref="CancellationToken"/>.
    /// </summary>
    class CancellableTaskAwaiter : IAwaiter<bool>
    {
        readonly CancellableAwaiter m_awaiter;
        /// <inheritdoc cref="IAwaiter{T}.IsCompleted"/>
        public bool IsCompleted => m_awaiter.IsCompleted;
        /// <param name="task">The <see cref="Task"/> to await.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> that may cancel the underlying <see cref="Task"/>.</param>
        public CancellableTaskAwaiter(Task task, CancellationToken cancellationToken)
        {
            m_awaiter = new CancellableAwaiter(cancellationToken);
            var taskAwaiter = task.GetAwaiter();
            taskAwaiter.OnCompleted(() => m_awaiter.Signal(() =>
            {
                taskAwaiter.GetResult();
                return true;
            }));
        }
        /// <inheritdoc cref="IAwaiter{T}.GetResult"/>
        public bool GetResult()
        {
            return m_awaiter.GetResult();
        }
        /// <inheritdoc cref="IAwaiter{T}.OnCompleted(Action)"/>
        public void OnCompleted(Action continuation)
        {
            m_awaiter.OnCompleted(continuation);
        }
    }

    /// <summary>
    /// A <see cref="IAwaiter{T}"/> that represents a <see cref="Task{T}"/> that may be cancelled via a <see cref="CancellationToken"/>.
    /// </summary>
    class CancellableTaskAwaiter<T> : IAwaiter<Optional<T>>
    {
        readonly CancellableAwaiter<T> m_awaiter;
        /// <inheritdoc cref="IAwaiter{T}.IsCompleted"/>
        public bool IsCompleted => m_awaiter.IsCompleted;
        /// <param name="task">The <see cref="Task{T}"/> to await.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> that may cancel the underlying <see cref="Task{T}"/>.</param>
        public CancellableTaskAwaiter(Task<T> task, CancellationToken cancellationToken)
        {
            m_awaiter = new CancellableAwaiter<T>(cancellationToken);
            var taskAwaiter = task.GetAwaiter();
            taskAwaiter.OnCompleted(() => m_awaiter.Signal(() => (Optional<T>)taskAwaiter.GetResult()));
        }
        /// <inheritdoc cref="IAwaiter{T}.GetResult"/>
        public Optional<T> GetResult()
        {
            return m_awaiter.GetResult();
        }
        /// <inheritdoc cref="IAwaiter{T}.OnCompleted(Action)"/>
        public void OnCompleted(Action continuation)
        {
            m_awaiter.OnCompleted(continuation);
        }
    }

    /// <summary>
    /// A <see cref="IAwaiter"/> that awaits a given number of other <see cref="IAwaiter"/>.
    /// </summary>
    class MultiAwaiter : IAwaiter
    {
        readonly IAwaiter[] m_awaiters;
        int m_count;
        readonly Awaiter m_awaiter = new Awaiter();
        /// <inheritdoc cref="IAwaiter.IsCompleted"/>
        public bool IsCompleted => m_awaiter.IsCompleted;
        /// <param name="awaiters">The <see cref="IAwaiter"/>s to await.</param>
        public MultiAwaiter(System.Collections.Generic.IEnumerable<IAwaiter> awaiters)
        {
            m_awaiters = awaiters.ToArray();
            m_count = 1;
            lock (m_awaiter)
            {
                foreach (var awaiter in m_awaiters)
                {
                    m_count++;
                    awaiter.OnCompleted(() =>
                    {
                        bool isCompleted;
                        lock (m_awaiter)
                        {
                            m_count--;
                            isCompleted = m_count == 0;
                        }
                        if (isCompleted)
                        {
                            Signal();
                        }
                    });
                }
                m_count--;
                if (m_count == 0)
                {
                    Signal();
                }
            }
        }
        void Signal()
        {
            m_awaiter.Signal(() =>
            {
                foreach (var awaiter in m_awaiters)
                {
                    awaiter.GetResult();
                }
            });
        }
        /// <inheritdoc cref="IAwaiter.GetResult"/>
        public void GetResult()
        {
            m_awaiter.GetResult();
        }
        /// <inheritdoc cref="IAwaiter.OnCompleted(Action)"/>
        public void OnCompleted(Action continuation)
        {
            m_awaiter.OnCompleted(continuation);
        }
    }
}
