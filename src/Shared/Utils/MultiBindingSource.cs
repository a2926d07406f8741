using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace Shared.Utils
{
    /// <summary>
    /// Evaluates several bindings against the binding context of a target and exposes their values
    /// as the array <see cref="Values"/>, to be used as the source of one binding.
    /// </summary>
    public class MultiBindingSource<T> : INotifyPropertyChanged
    {
        private readonly Bindable[] m_bindables;
        private bool m_switching;
        private T[] m_values;

        public MultiBindingSource(BindableObject target, params BindingBase[] bindings)
        {
            m_bindables = bindings.Select(binding => new Bindable(binding, (instance, oldValue, newValue) => Update())).ToArray();
            target.BindingContextChanged += (sender, e) => SetBindingContext(target.BindingContext);
            SetBindingContext(target.BindingContext);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The current values of the bindings, in their order; a new array on each change.
        /// </summary>
        public T[] Values => m_values;

        private void SetBindingContext(object context)
        {
            m_switching = true;
            foreach (var bindable in m_bindables)
                bindable.BindingContext = context;
            m_switching = false;
            Update();
        }

        private void Update()
        {
            if (m_switching || m_bindables == null)
                return;
            m_values = m_bindables.Select(bindable => bindable.Value is T value ? value : default(T)).ToArray();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Values)));
        }
    }

    /// <summary>
    /// A <see cref="MultiBindingSource{T}"/> of untyped values.
    /// </summary>
    public class MultiBindingSource : MultiBindingSource<object>
    {
        public MultiBindingSource(BindableObject target, params BindingBase[] bindings) : base(target, bindings)
        {
        }
    }
}
