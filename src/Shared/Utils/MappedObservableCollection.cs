using System.Collections.ObjectModel;

namespace Shared.Utils
{
    /// <summary>
    /// Static helper functions for the <see cref="MappedObservableCollection{S,T}"/>.
    /// </summary>
    public static class MappedObservableCollection
    {
        /// <summary>
        /// Creates a <see cref="MappedObservableCollection{S,T}"/> as a view over the given instance.
        /// </summary>
        /// <typeparam name="S">Element type of the source collection</typeparam>
        /// <typeparam name="T">Element type of the mapped collection</typeparam>
        /// <param name="collection">Source collection</param>
        /// <param name="mapping">Mapping function</param>
        public static MappedObservableCollection<S, T> Map<S, T>(
            this ObservableCollection<S> collection,
            System.Func<S, T> mapping) => new MappedObservableCollection<S, T>(collection, mapping);
    }
}
