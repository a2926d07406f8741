using System;
using System.Collections.Generic;

namespace Shared.Utils
{
    /// <summary>
    /// Disposes the pushed items in reverse order, so that an item is disposed before the items it depends on.
    /// </summary>
    public class DependentDisposables : IDisposable
    {
        private readonly Stack<IDisposable> m_items = new Stack<IDisposable>();

        /// <summary>
        /// Adds <paramref name="item"/> to the items to dispose and returns it.
        /// </summary>
        public T Push<T>(T item) where T : IDisposable
        {
            m_items.Push(item);
            return item;
        }

        /// <summary>
        /// Disposes all pushed items, the last pushed first.
        /// </summary>
        public void Dispose()
        {
            while (m_items.Count > 0)
            {
                m_items.Pop()?.Dispose();
            }
        }
    }
}
