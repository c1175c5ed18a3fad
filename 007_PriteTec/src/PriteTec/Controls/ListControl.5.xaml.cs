using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListControl : ContentView
    {
        
    }
}
