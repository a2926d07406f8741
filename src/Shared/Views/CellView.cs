/*
 * Extends the base cell view with a typed Content value and a ContentError string, each held in a
 * bindable property and set either directly or through an assigned binding.
 */
using Xamarin.Forms;

namespace Shared.Views
{
	public class CellView<V> : CellView
	{
		public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(V), typeof(CellView<V>), default(V), BindingMode.OneWay);
		public BindingBase ContentBinding
		{
			set
			{
				// A null binding removes any binding attached earlier to the property instead of
				// attaching a new one.
				if (value != null)
					SetBinding(ContentProperty, value);
				else
					RemoveBinding(ContentProperty);
			}
		}
		public V Content
		{
			get
			{
				return (V)GetValue(ContentProperty);
			}
			set
			{
				SetValue(ContentProperty, value);
			}
		}
		private static readonly BindableProperty ContentErrorProperty = BindableProperty.Create(nameof(ContentError), typeof(string), typeof(CellView<V>), null, BindingMode.OneWay);
		public BindingBase ContentErrorBinding
		{
			set
			{
				if (value != null)
					SetBinding(ContentErrorProperty, value);
				else
					RemoveBinding(ContentErrorProperty);
			}
		}
		public string ContentError
		{
			get
			{
				return (string)GetValue(ContentErrorProperty);
			}
			set
			{
				SetValue(ContentErrorProperty, value);
			}
		}
	}
}
