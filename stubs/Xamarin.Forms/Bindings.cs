// Stand-in for Xamarin.Forms: bindings, value converters, commands and templates.
using System.Globalization;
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
	}

	/// <summary>Binds a target property to a path on the binding context or on <see cref="Source"/>.</summary>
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
			ConverterParameter = converterParameter;
			StringFormat = stringFormat;
			Source = source;
		}

		public string Path { get; set; }
		public object Source { get; set; }
		public IValueConverter Converter { get; set; }
		internal object ConverterParameter { get; set; }
	}

	/// <summary>Binds a property of a template's view to a path on the templated parent.</summary>
	public class TemplateBinding : BindingBase
	{
		public TemplateBinding()
		{
		}

		public TemplateBinding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null)
		{
			Path = path;
			Mode = mode;
			Converter = converter;
			ConverterParameter = converterParameter;
			StringFormat = stringFormat;
		}

		public string Path { get; set; }
		public IValueConverter Converter { get; set; }
		internal object ConverterParameter { get; set; }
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
