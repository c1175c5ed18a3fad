/*
 * Builds the cell templates for ListControl in code and picks a template for each list item. The
 * section header stacks a separator line, an optional subtitle and a coloured label, all bound to
 * properties of the item. Styles and the converter come from FindStaticResourceOrDefault, which
 * checks the control's resources before the application's. The selector maps each item's Type to
 * one of its assignable template properties.
 */
namespace PriteTec.Controls
{
	using System;
	using PriteTec.Core.Models.DisplayModels;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	public partial class ListControl : ContentView
	{
		private DataTemplate CreateSectionHeaderTemplate ()
		{
			// The factory runs each time the template is instantiated, so every cell gets its own
			// new StackLayout and child views.
			return new DataTemplate (() => {
				var layout = new StackLayout ();

				var line = new BoxView {
					Style = (Style)FindStaticResourceOrDefault ("PseudoTableSectionLineStyle")
				};
				layout.Children.Add (line);

				var subtitle = new Label ();
				// Subtitle is bound twice: once through the NullConverter resource to drive
				// visibility, and once for the text itself.
				subtitle.SetBinding (VisualElement.IsVisibleProperty, new Binding ("Subtitle", converter: (IValueConverter)FindStaticResourceOrDefault ("NullConverter"), converterParameter: "checkifnotnull"));
				subtitle.SetBinding (Label.TextProperty, new Binding ("Subtitle"));
				// If the key is absent from both dictionaries, the cast yields a null Style and no
				// style is applied.
				subtitle.Style = (Style)FindStaticResourceOrDefault ("SectionSubtitleStyle");
				layout.Children.Add (subtitle);

				var label = new Label ();
				label.SetBinding (Label.TextProperty, new Binding ("Label"));
				label.SetBinding (Label.TextColorProperty, new Binding ("TextColor"));
				label.Margin = new Thickness (10d, 5d);
				layout.Children.Add (label);

				return new ViewCell { View = layout };
			});
		}

		private DataTemplate CreateNoTemplateTemplate ()
		{
			return new DataTemplate (() => {
				var layout = new StackLayout {
					VerticalOptions = LayoutOptions.Center
				};
				layout.Children.Add (new Label { Text = "NO TEMPLATE" });

				return new ViewCell { View = layout };
			});
		}

		private object FindStaticResourceOrDefault (string key)
		{
			// The control's own resources are checked first, so a key defined in both places
			// resolves to the local value.
			if (Resources != null && Resources.TryGetValue (key, out var value)) {
				return value;
			}

			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue (key, out value)) {
				return value;
			}

			// A missing key gives null rather than an exception.
			return null;
		}
	}

	public class ListControlDataTemplateSelector : DataTemplateSelector
	{
		public DataTemplate ActionTemplate { get; set; }

		public DataTemplate SubtitledActionTemplate { get; set; }

		public DataTemplate ToggleTemplate { get; set; }

		public DataTemplate PickerTemplate { get; set; }

		public DataTemplate DefaultTemplate { get; set; }

		public DataTemplate LabelTemplate { get; set; }

		public DataTemplate SubtitledLabelTemplate { get; set; }

		protected override DataTemplate OnSelectTemplate (object item, BindableObject container)
		{
			var control = item as ListControlItem;

			// Each type returns its matching property, which is null if never assigned. Any type
			// without a branch here falls through to DefaultTemplate.
			if (control.Type == ListControlItemType.Action) {
				return ActionTemplate;
			} else if (control.Type == ListControlItemType.SubtitledAction) {
				return SubtitledActionTemplate;
			} else if (control.Type == ListControlItemType.Toggle) {
				return ToggleTemplate;
			} else if (control.Type == ListControlItemType.Picker) {
				return PickerTemplate;
			} else if (control.Type == ListControlItemType.Label) {
				return LabelTemplate;
			} else if (control.Type == ListControlItemType.SubtitledLabel) {
				return SubtitledLabelTemplate;
			} else {
				return DefaultTemplate;
			}
		}
	}
}
