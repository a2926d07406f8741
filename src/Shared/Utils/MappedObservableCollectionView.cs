using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Shared.Utils
{
    /// <summary>
    /// Mapped view of an observable collection.
    /// This class serves as a view over a given collection whose items are passed through a mapping function when read;
    /// it follows the changes of the collection and reports them with mapped items.
    /// This class is similar to the mapping operator of reactive extensions.
    /// </summary>
    /// <typeparam name="S">Element type of the source collection</typeparam>
    /// <typeparam name="T">Element type of the mapped collection</typeparam>
    public class MappedObservableCollection<S, T> : IReadOnlyList<T>, INotifyCollectionChanged
    {
        private readonly ObservableCollection<S> m_source;
        private readonly Func<S, T> m_mapping;

        /// <summary>
        /// Raised after the source collection has changed.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public T this[int index] => m_mapping(m_source[index]);

        public int Count => m_source.Count;

        public MappedObservableCollection(ObservableCollection<S> source, Func<S, T> mapping)
        {
            m_source = source;
            m_mapping = mapping;
            m_source.CollectionChanged += OnSourceChanged;
        }

        public IEnumerator<T> GetEnumerator() => m_source.Select(m_mapping).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private IList Map(IList items) => items.Cast<S>().Select(m_mapping).ToList();

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventArgs args;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    args = new NotifyCollectionChangedEventArgs(e.Action, Map(e.NewItems), e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    args = new NotifyCollectionChangedEventArgs(e.Action, Map(e.OldItems), e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    args = new NotifyCollectionChangedEventArgs(e.Action, Map(e.NewItems), Map(e.OldItems), e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Move:
                    args = new NotifyCollectionChangedEventArgs(e.Action, Map(e.NewItems), e.NewStartingIndex, e.OldStartingIndex);
                    break;
                default:
                    args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                    break;
            }
            CollectionChanged?.Invoke(this, args);
        }
    }
}
