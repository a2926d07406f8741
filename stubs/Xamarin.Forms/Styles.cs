// Stand-in for Xamarin.Forms: styles, setters, resources and visual states.
using System.Collections.ObjectModel;

namespace Xamarin.Forms
{
	/// <summary>Sets a bindable property to a value.</summary>
	public class Setter
	{
		public BindableProperty Property { get; set; }
		public object Value { get; set; }
	}

	/// <summary>A set of setters for elements of one type.</summary>
	public sealed class Style
	{
		public Style(Type targetType)
		{
			TargetType = targetType;
		}

		internal Type TargetType { get; }
		public Style BasedOn { get; set; }
		public bool ApplyToDerivedTypes { get; set; }
		public IList<Setter> Setters { get; } = new List<Setter>();
	}

	/// <summary>The resources of an application; a style added without a key is the implicit style of its target type.</summary>
	public class ResourceDictionary
	{
		internal List<Style> ImplicitStyles { get; } = new List<Style>();

		public void Add(Style style)
		{
			ImplicitStyles.Add(style);
		}

		// The style of exactly this type, else of the nearest base type whose style applies to derived types.
		internal Style ImplicitStyle(Type type)
		{
			for (var target = type; target != null; target = target.BaseType)
			{
				var style = ImplicitStyles.LastOrDefault(s => s.TargetType == target && (target == type || s.ApplyToDerivedTypes));
				if (style != null)
					return style;
			}
			return null;
		}
	}

	/// <summary>The visual state groups of an element.</summary>
	public static class VisualStateManager
	{
		public static readonly BindableProperty VisualStateGroupsProperty = BindableProperty.Create("VisualStateGroups", typeof(VisualStateGroupList), typeof(VisualElement));
	}

	public class VisualStateGroupList : Collection<VisualStateGroup>
	{
	}

	/// <summary>A group of states of which an element is in one at a time.</summary>
	public sealed class VisualStateGroup
	{
		public string Name { get; set; }
		public IList<VisualState> States { get; } = new List<VisualState>();
	}

	/// <summary>A named state and the setters that apply in it.</summary>
	public sealed class VisualState
	{
		public string Name { get; set; }
		public IList<Setter> Setters { get; } = new List<Setter>();
	}
}
