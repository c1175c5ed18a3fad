using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PriteTec.Converters;

namespace PriteTec.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListControl : ContentView
	{
	}
}
