// Stand-in for Xamarin.Forms: bindings, value converters, commands and templates.
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;

namespace Xamarin.Forms
{
	/// <summary>Converts values on their way from a binding's source to its target and back.</summary>
	public interface IValueConverter
	{
		object Convert(object value, Type targetType, object parameter, CultureInfo culture);
		object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
	}

	/// <summary>Base of <see cref="Binding"/> and <see cref="TemplateBinding"/>.</summary>
	public abstract class BindingBase
	{
		internal BindingBase()
		{
		}

		public BindingMode Mode { get; set; }
		public string StringFormat { get; set; }
		internal abstract string PathText { get; }
		internal abstract IValueConverter ValueConverter { get; }
	}

	/// <summary>Binds a target property to a path on the binding context or on <see cref="Source"/>; no caller gives its converter a parameter.</summary>
	public sealed class Binding : BindingBase
	{
		public Binding()
		{
		}

		public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
		{
			Path = path;
			Mode = mode;
			Converter = converter;
			StringFormat = stringFormat;
			Source = source;
		}

		public string Path { get; set; }
		public object Source { get; set; }
		public IValueConverter Converter { get; set; }
		internal override string PathText => Path;
		internal override IValueConverter ValueConverter => Converter;
	}

	/// <summary>Binds a property of a template's view to a path on the templated parent.</summary>
	public class TemplateBinding : BindingBase
	{
		public TemplateBinding()
		{
		}

		public TemplateBinding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null)
		{
			Path = path;
			Mode = mode;
			Converter = converter;
		}

		public string Path { get; set; }
		public IValueConverter Converter { get; set; }
		internal override string PathText => Path;
		internal override IValueConverter ValueConverter => Converter;
	}

	// A binding at work on one target property: follows its source along the path and writes back when two-way.
	sealed class BindingExpression
	{
		readonly BindableObject m_target;
		readonly BindableProperty m_property;
		readonly BindingBase m_binding;
		readonly string[] m_path;
		readonly List<INotifyPropertyChanged> m_observed = new List<INotifyPropertyChanged>();
		object m_owner;
		PropertyInfo m_last;
		bool m_pushing;

		internal BindingExpression(BindableObject target, BindableProperty property, BindingBase binding)
		{
			m_target = target;
			m_property = property;
			m_binding = binding;
			m_path = string.IsNullOrEmpty(binding.PathText) ? new string[0] : binding.PathText.Split('.');
		}

		internal bool IsTemplate => m_binding is TemplateBinding;

		BindingMode Mode => m_binding.Mode == BindingMode.Default ? m_property.DefaultBindingMode : m_binding.Mode;

		object Source
		{
			get
			{
				if (m_binding is Binding binding)
					return binding.Source ?? m_target.BindingContext;
				// The templated parent: the templated view whose template root holds the target.
				for (Element child = m_target as Element, parent = child?.Parent; parent != null; child = parent, parent = parent.Parent)
					if (parent is TemplatedView view && view.TemplateRoot == child)
						return view;
				return null;
			}
		}

		internal void OnContextChanged()
		{
			if (m_binding is Binding binding && binding.Source == null)
				Apply();
		}

		// Reads the path (subscribing along it) and sets the target; an unresolved path gives the property's default.
		internal void Apply()
		{
			Detach();
			var value = Source;
			var resolved = value != null;
			foreach (var name in m_path)
			{
				if (value == null)
				{
					resolved = false;
					break;
				}
				if (value is INotifyPropertyChanged notifying)
				{
					notifying.PropertyChanged += OnSourceChanged;
					m_observed.Add(notifying);
				}
				m_owner = value;
				m_last = FindProperty(value.GetType(), name);
				if (m_last == null)
				{
					resolved = false;
					break;
				}
				value = m_last.GetValue(value);
			}
			if (!resolved)
				value = m_property.DefaultValue;
			else
			{
				if (m_binding.ValueConverter != null)
					value = m_binding.ValueConverter.Convert(value, m_property.ReturnType, null, CultureInfo.CurrentCulture);
				if (m_binding.StringFormat != null)
					value = string.Format(m_binding.StringFormat, value);
			}
			m_target.SetLocal(m_property, value);
		}

		internal void PushBack()
		{
			if (m_pushing || Mode != BindingMode.TwoWay || m_last == null || !m_last.CanWrite)
				return;
			var value = m_target.GetValue(m_property);
			if (m_binding.ValueConverter != null)
				value = m_binding.ValueConverter.ConvertBack(value, m_last.PropertyType, null, CultureInfo.CurrentCulture);
			var type = Nullable.GetUnderlyingType(m_last.PropertyType) ?? m_last.PropertyType;
			try
			{
				if (value != null && !type.IsInstanceOfType(value))
					value = Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
			{
				return;
			}
			m_pushing = true;
			try
			{
				m_last.SetValue(m_owner, value);
			}
			finally
			{
				m_pushing = false;
			}
		}

		internal void Detach()
		{
			foreach (var notifying in m_observed)
				notifying.PropertyChanged -= OnSourceChanged;
			m_observed.Clear();
			m_owner = null;
			m_last = null;
		}

		void OnSourceChanged(object sender, PropertyChangedEventArgs e)
		{
			if (string.IsNullOrEmpty(e.PropertyName) || m_path.Contains(e.PropertyName))
				Apply();
		}

		// The most derived public property of that name (derived classes hide some with `new`).
		static PropertyInfo FindProperty(Type type, string name)
		{
			for (; type != null; type = type.BaseType)
			{
				var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (property != null && property.GetIndexParameters().Length == 0)
					return property;
			}
			return null;
		}
	}

	/// <summary>A command that runs a delegate.</summary>
	public class Command : ICommand
	{
		readonly Action<object> m_execute;
		readonly Func<object, bool> m_canExecute;

		// The optional canExecute makes `new Command(delegate { ... })` pick Command(Action<object>) instead of being ambiguous.
		public Command(Action execute, Func<bool> canExecute = null)
		{
			m_execute = parameter => execute();
			if (canExecute != null)
				m_canExecute = parameter => canExecute();
		}

		public Command(Action<object> execute)
		{
			m_execute = execute;
		}

		public event EventHandler CanExecuteChanged
		{
			add { }
			remove { }
		}

		public bool CanExecute(object parameter)
		{
			return m_canExecute == null || m_canExecute(parameter);
		}

		public void Execute(object parameter)
		{
			m_execute(parameter);
		}
	}

	/// <summary>Makes the view or cell for one item (list rows, headers, setter values).</summary>
	public class DataTemplate
	{
		readonly Func<object> m_loadTemplate;

		public DataTemplate(Func<object> loadTemplate)
		{
			m_loadTemplate = loadTemplate;
		}

		internal object CreateContent()
		{
			return m_loadTemplate();
		}
	}

	/// <summary>Makes the root view of a templated view from a type with a parameterless constructor.</summary>
	public class ControlTemplate
	{
		readonly Type m_type;

		public ControlTemplate(Type type)
		{
			m_type = type;
		}

		internal object CreateContent()
		{
			return Activator.CreateInstance(m_type);
		}
	}
}
