// Stand-in for Xamarin.Forms: bindable properties, bindable objects and the element base classes.
using System.ComponentModel;

namespace Xamarin.Forms
{
	/// <summary>How a binding moves values between its source and its target.</summary>
	public enum BindingMode
	{
		Default,
		TwoWay,
		OneWay
	}

	/// <summary>A property whose value a <see cref="BindableObject"/> keeps and that bindings can target.</summary>
	public class BindableProperty
	{
		BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode)
		{
			PropertyName = propertyName;
			ReturnType = returnType;
			DeclaringType = declaringType;
			DefaultValue = defaultValue ?? (returnType.IsValueType ? Activator.CreateInstance(returnType) : null);
			DefaultBindingMode = defaultBindingMode;
		}

		/// <summary>The name of the CLR property that wraps this property.</summary>
		public string PropertyName { get; }
		internal Type ReturnType { get; }
		internal Type DeclaringType { get; }
		internal object DefaultValue { get; }
		internal BindingMode DefaultBindingMode { get; }

		/// <summary>Declares a bindable property; unset, it reads as <paramref name="defaultValue"/>.</summary>
		public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay)
		{
			return new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode);
		}

		// Setter values and bindings hand over ints for doubles and strings for image sources.
		internal object Coerce(object value)
		{
			if (value == null || ReturnType.IsInstanceOfType(value))
				return value;
			if (value is string text && ReturnType == typeof(ImageSource))
				return (ImageSource)text;
			if (ReturnType.IsPrimitive && value is IConvertible)
				return Convert.ChangeType(value, ReturnType, System.Globalization.CultureInfo.InvariantCulture);
			return value;
		}
	}

	/// <summary>An object that keeps the values of bindable properties and reports their changes.</summary>
	public abstract class BindableObject : INotifyPropertyChanged
	{
		internal static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject));

		readonly Dictionary<BindableProperty, object> m_values = new Dictionary<BindableProperty, object>();
		readonly Dictionary<BindableProperty, BindingBase> m_bindings = new Dictionary<BindableProperty, BindingBase>();

		public event PropertyChangedEventHandler PropertyChanged;
		public event EventHandler BindingContextChanged;

		/// <summary>The object that the bindings of this object resolve their paths against.</summary>
		public object BindingContext
		{
			get => GetValue(BindingContextProperty);
			set => SetValue(BindingContextProperty, value);
		}

		public object GetValue(BindableProperty property)
		{
			return m_values.TryGetValue(property, out var value) ? value : property.DefaultValue;
		}

		/// <summary>Sets the value and raises <see cref="PropertyChanged"/> with the property's CLR name when it changed.</summary>
		public void SetValue(BindableProperty property, object value)
		{
			value = property.Coerce(value);
			if (Equals(GetValue(property), value))
				return;
			m_values[property] = value;
			OnPropertyChanged(property.PropertyName);
			if (property == BindingContextProperty)
				OnBindingContextChanged();
		}

		public void SetBinding(BindableProperty targetProperty, BindingBase binding)
		{
			m_bindings[targetProperty] = binding;
		}

		public void RemoveBinding(BindableProperty property)
		{
			m_bindings.Remove(property);
		}

		internal virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		internal virtual void OnBindingContextChanged()
		{
			BindingContextChanged?.Invoke(this, System.EventArgs.Empty);
		}
	}

	/// <summary>Extension methods for <see cref="BindableObject"/>.</summary>
	public static class BindableObjectExtensions
	{
		public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
		{
			self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
		}
	}

	/// <summary>A bindable object in the element tree.</summary>
	public abstract class Element : BindableObject
	{
		Element m_parent;

		/// <summary>The element that holds this one (a layout, a page, a templated view...).</summary>
		public Element Parent
		{
			get => m_parent;
			set
			{
				if (m_parent == value)
					return;
				m_parent = value;
				OnPropertyChanged(nameof(Parent));
			}
		}
	}

	/// <summary>An element that can navigate and be styled.</summary>
	public class NavigableElement : Element
	{
		internal static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(NavigableElement));

		INavigation m_navigation;

		public INavigation Navigation
		{
			get => m_navigation ??= new NavigationProxy(null);
			internal set => m_navigation = value;
		}

		public Style Style
		{
			get => (Style)GetValue(StyleProperty);
			set => SetValue(StyleProperty, value);
		}
	}
}
