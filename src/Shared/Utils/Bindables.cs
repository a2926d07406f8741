using Xamarin.Forms;

namespace Shared.Utils
{
    /// <summary>
    /// Observes the value of a binding and reports its changes through <see cref="ValueChanged"/>.
    /// </summary>
    public class Bindable
    {
        private readonly Observer m_observer;

        protected Bindable()
        {
            m_observer = new Observer(this);
        }

        public Bindable(BindingBase binding, BindableChangedHandler valueChanged = null) : this()
        {
            if (valueChanged != null)
                ValueChanged += valueChanged;
            Bind(binding);
        }

        /// <summary>
        /// Raised with the old and the new value whenever the bound value changes.
        /// </summary>
        public event BindableChangedHandler ValueChanged;

        /// <summary>
        /// The current value of the binding.
        /// </summary>
        public object Value => m_observer.GetValue(Observer.ValueProperty);

        /// <summary>
        /// The object that a binding without source resolves its path against.
        /// </summary>
        internal object BindingContext
        {
            get => m_observer.BindingContext;
            set => m_observer.BindingContext = value;
        }

        protected void Bind(BindingBase binding)
        {
            m_observer.SetBinding(Observer.ValueProperty, binding);
        }

        protected virtual void OnValueChanged(object oldValue, object newValue)
        {
            ValueChanged?.Invoke(this, oldValue, newValue);
        }

        private sealed class Observer : BindableObject
        {
            public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(object), typeof(Observer));

            private object m_value;

            public Observer(Bindable owner)
            {
                PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName != ValueProperty.PropertyName)
                        return;
                    var oldValue = m_value;
                    m_value = GetValue(ValueProperty);
                    owner.OnValueChanged(oldValue, m_value);
                };
            }
        }
    }

    /// <summary>
    /// Observes the value of a binding as a <typeparamref name="V"/> and reports its changes.
    /// </summary>
    public class Bindable<V> : Bindable
    {
        public Bindable(BindingBase binding, BindableChangedHandler<V> valueChanged = null)
        {
            if (valueChanged != null)
                ValueChanged += valueChanged;
            Bind(binding);
        }

        /// <summary>
        /// Raised with the old and the new value whenever the bound value changes.
        /// </summary>
        public new event BindableChangedHandler<V> ValueChanged;

        /// <summary>
        /// The current value of the binding.
        /// </summary>
        public new V Value => Cast(base.Value);

        protected override void OnValueChanged(object oldValue, object newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            ValueChanged?.Invoke(this, Cast(oldValue), Cast(newValue));
        }

        private static V Cast(object value)
        {
            return value is V v ? v : default(V);
        }
    }
}
