using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Shared.ViewModels
{
	/// <summary>
	/// Base class of the page models: raises <see cref="PropertyChanged"/> when a property changes its value.
	/// </summary>
	public abstract class ViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Raised after a property has changed its value.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Stores <paramref name="value"/> into <paramref name="field"/> and raises <see cref="PropertyChanged"/> if it differs from the old value.
		/// </summary>
		/// <returns>True if the value has changed.</returns>
		protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
			{
				return false;
			}

			field = value;
			OnPropertyChanged(propertyName);
			return true;
		}

		/// <summary>
		/// Raises <see cref="PropertyChanged"/> for the given property.
		/// </summary>
		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Calls <paramref name="handler"/> whenever the property named <paramref name="propertyName"/> has changed.
		/// </summary>
		public void AddPropertyChangedHandler(string propertyName, Action handler)
		{
			PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == propertyName)
				{
					handler();
				}
			};
		}
	}
}
