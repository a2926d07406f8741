using System;

namespace Shared.Utils
{
    /// <summary>
    /// Static helper functions for the <see cref="Deferred{T}"/>.
    /// </summary>
    public static class Deferred
    {
        /// <summary>
        /// Creates a value which is made by <paramref name="make"/> when it is first read.
        /// </summary>
        public static Deferred<T> Create<T>(Func<T> make) => new Deferred<T>(make);
    }

    /// <summary>
    /// A value which is made when it is first read.
    /// </summary>
    /// <typeparam name="T">Value type</typeparam>
    public class Deferred<T>
    {
        private readonly Func<T> m_make;
        private readonly object m_lock = new object();
        private T m_value;
        private bool m_initialized;

        /// <summary>
        /// Creates a value which is made by <paramref name="make"/> when it is first read.
        /// </summary>
        public Deferred(Func<T> make)
        {
            m_make = make;
        }

        /// <summary>
        /// Gets the value, making it on the first read, or overrides it.
        /// </summary>
        public T Value
        {
            get
            {
                lock (m_lock)
                {
                    if (!m_initialized)
                    {
                        m_value = m_make();
                        m_initialized = true;
                    }
                    return m_value;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_value = value;
                    m_initialized = true;
                }
            }
        }

        /// <summary>
        /// Gets whether the value has been made or set.
        /// </summary>
        public bool Initialized
        {
            get
            {
                lock (m_lock)
                {
                    return m_initialized;
                }
            }
        }

        /// <summary>
        /// Forgets the value, so that the next read makes it again.
        /// </summary>
        public void Reset()
        {
            lock (m_lock)
            {
                m_value = default(T);
                m_initialized = false;
            }
        }
    }
}
