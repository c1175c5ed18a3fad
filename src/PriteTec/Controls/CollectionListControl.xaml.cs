/*
 * Content view whose layout comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CollectionListControl : ContentView
	{
		public CollectionListControl()
		{
			// Builds the XAML-defined children before anything uses them.
			InitializeComponent();
		}
	}
}
