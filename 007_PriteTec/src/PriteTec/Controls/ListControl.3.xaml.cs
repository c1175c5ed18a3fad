using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Controls
{
    public partial class ListControl : ContentView
    {
    }
}
