// Stand-in for Xamarin.Forms: bindable properties, bindable objects and the element base classes.
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;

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

		// The value is a child element (content, master, detail...): it gets this object as its parent.
		internal bool IsChild { get; private set; }

		/// <summary>Declares a bindable property; unset, it reads as <paramref name="defaultValue"/>.</summary>
		public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay)
		{
			return new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode);
		}

		internal static BindableProperty CreateChild(string propertyName, Type returnType, Type declaringType)
		{
			return new BindableProperty(propertyName, returnType, declaringType, null, BindingMode.OneWay) { IsChild = true };
		}

		// Setter values and bindings hand over ints for doubles, strings for image sources, nulls for value types.
		internal object Coerce(object value)
		{
			if (value == null)
				return ReturnType.IsValueType ? DefaultValue : null;
			if (ReturnType.IsInstanceOfType(value))
				return value;
			if (value is string text && ReturnType == typeof(ImageSource))
				return (ImageSource)text;
			if (ReturnType == typeof(string))
				return value.ToString();
			if (ReturnType.IsPrimitive && value is IConvertible)
				return Convert.ChangeType(value, ReturnType, System.Globalization.CultureInfo.InvariantCulture);
			return value;
		}
	}

	/// <summary>An object that keeps the values of bindable properties and reports their changes.</summary>
	public abstract class BindableObject : INotifyPropertyChanged
	{
		internal static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject));

		// Precedence: local value (set or bound), then style value, then default.
		readonly Dictionary<BindableProperty, object> m_values = new Dictionary<BindableProperty, object>();
		readonly Dictionary<BindableProperty, BindingExpression> m_bindings = new Dictionary<BindableProperty, BindingExpression>();
		Dictionary<BindableProperty, object> m_styleValues = new Dictionary<BindableProperty, object>();
		object m_inheritedContext;

		public event PropertyChangedEventHandler PropertyChanged;
		public event EventHandler BindingContextChanged;

		/// <summary>The object that the bindings of this object resolve their paths against; inherited from the parent unless set.</summary>
		public object BindingContext
		{
			get => GetValue(BindingContextProperty);
			set => SetValue(BindingContextProperty, value);
		}

		public object GetValue(BindableProperty property)
		{
			if (m_values.TryGetValue(property, out var value))
				return value;
			if (property == BindingContextProperty)
				return m_inheritedContext;
			return m_styleValues.TryGetValue(property, out value) ? value : property.DefaultValue;
		}

		/// <summary>Sets the value, raises <see cref="PropertyChanged"/> with the property's CLR name and updates the source of a two-way binding.</summary>
		public void SetValue(BindableProperty property, object value)
		{
			if (SetLocal(property, value) && m_bindings.TryGetValue(property, out var binding))
				binding.PushBack();
		}

		/// <summary>Binds the property; the binding sets it now and whenever its source changes.</summary>
		public void SetBinding(BindableProperty targetProperty, BindingBase binding)
		{
			RemoveBinding(targetProperty);
			var expression = new BindingExpression(this, targetProperty, binding);
			m_bindings[targetProperty] = expression;
			expression.Apply();
		}

		public void RemoveBinding(BindableProperty property)
		{
			if (m_bindings.Remove(property, out var expression))
				expression.Detach();
		}

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		// Sets the value without writing back to a binding's source; true when the value changed.
		internal bool SetLocal(BindableProperty property, object value)
		{
			value = property.Coerce(value);
			var old = GetValue(property);
			m_values[property] = value;
			if (Equals(old, value))
				return false;
			Changed(property, old, value);
			return true;
		}

		internal void SetInheritedContext(object context)
		{
			var old = BindingContext;
			m_inheritedContext = context;
			if (!m_values.ContainsKey(BindingContextProperty) && !Equals(old, context))
				Changed(BindingContextProperty, old, context);
		}

		internal void SetStyleValues(Dictionary<BindableProperty, object> values)
		{
			var old = m_styleValues;
			m_styleValues = values;
			foreach (var property in old.Keys.Union(values.Keys).ToList())
			{
				if (m_values.ContainsKey(property))
					continue;
				var before = old.TryGetValue(property, out var value) ? value : property.DefaultValue;
				var after = GetValue(property);
				if (!Equals(before, after))
					Changed(property, before, after);
			}
		}

		internal void ReapplyTemplateBindings()
		{
			foreach (var binding in m_bindings.Values.Where(b => b.IsTemplate).ToList())
				binding.Apply();
		}

		void Changed(BindableProperty property, object old, object value)
		{
			OnValueChanged(property, old, value);
			OnPropertyChanged(property.PropertyName);
			if (property != BindingContextProperty)
				return;
			foreach (var binding in m_bindings.Values.ToList())
				binding.OnContextChanged();
			BindingContextChanged?.Invoke(this, System.EventArgs.Empty);
			PropagateContext();
		}

		// Hooks for the stand-in's own classes.
		internal virtual void OnValueChanged(BindableProperty property, object old, object value)
		{
		}

		internal virtual void PropagateContext()
		{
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

	/// <summary>A bindable object in the element tree; it inherits its parent's binding context.</summary>
	public abstract class Element : BindableObject
	{
		readonly List<Element> m_children = new List<Element>();
		Element m_parent;
		bool m_styled;

		/// <summary>The element that holds this one (a layout, a page, a templated view...).</summary>
		public Element Parent
		{
			get => m_parent;
			set
			{
				if (m_parent == value)
					return;
				m_parent?.m_children.Remove(this);
				m_parent = value;
				value?.m_children.Add(this);
				SetInheritedContext(value?.BindingContext);
				if (value != null && !m_styled)
				{
					m_styled = true;
					(this as NavigableElement)?.ApplyStyle();
				}
				AncestorChanged();
				OnPropertyChanged(nameof(Parent));
			}
		}

		// The elements this one holds (content, children, cells, template root, pages of a navigation page...), in no particular order.
		internal IReadOnlyList<Element> LogicalChildren => m_children;

		// Template bindings look for the templated parent up the tree, so they resolve again when an ancestor changes.
		void AncestorChanged()
		{
			ReapplyTemplateBindings();
			foreach (var child in m_children.ToList())
				child.AncestorChanged();
		}

		internal override void PropagateContext()
		{
			foreach (var child in m_children.ToList())
				child.SetInheritedContext(BindingContext);
		}

		internal override void OnValueChanged(BindableProperty property, object old, object value)
		{
			if (!property.IsChild)
				return;
			if (old is Element oldChild && oldChild.Parent == this)
				oldChild.Parent = null;
			if (value is Element child)
				child.Parent = this;
		}

		// Items added to the collection become children of this element.
		internal void Adopt(IEnumerable items)
		{
			((INotifyCollectionChanged)items).CollectionChanged += (sender, e) =>
			{
				if (e.Action == NotifyCollectionChangedAction.Move)
					return;
				foreach (var item in e.OldItems?.OfType<Element>() ?? Enumerable.Empty<Element>())
					if (item.Parent == this)
						item.Parent = null;
				foreach (var item in e.NewItems?.OfType<Element>() ?? Enumerable.Empty<Element>())
					item.Parent = this;
			};
		}
	}

	/// <summary>An element that can navigate and be styled.</summary>
	public class NavigableElement : Element
	{
		internal static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(NavigableElement));

		INavigation m_navigation;

		/// <summary>The navigation of the page's navigation page (or an app-wide one for the modal stack).</summary>
		public INavigation Navigation => (this as NavigationPage ?? Parent as NavigationPage)?.Proxy ?? (m_navigation ??= new NavigationProxy(null));

		public Style Style
		{
			get => (Style)GetValue(StyleProperty);
			set => SetValue(StyleProperty, value);
		}

		internal override void OnValueChanged(BindableProperty property, object old, object value)
		{
			base.OnValueChanged(property, old, value);
			if (property == StyleProperty)
				ApplyStyle();
		}

		// The explicit style, else the implicit one of the application's resources.
		internal void ApplyStyle()
		{
			var values = new Dictionary<BindableProperty, object>();
			var chain = new List<Style>();
			for (var style = Style ?? Application.Current?.Resources?.ImplicitStyle(GetType()); style != null; style = style.BasedOn)
				chain.Insert(0, style);
			foreach (var setter in chain.SelectMany(s => s.Setters).Where(s => s.Property != null))
				values[setter.Property] = setter.Property.Coerce(setter.Value);
			SetStyleValues(values);
		}
	}
}
