/*
 * Xamarin.Forms page that gets a MenuViewModel from App.LocateInstance, binds its view to it, and
 * calls Init whenever the page appears.
 */
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        private readonly MenuViewModel _vm;

        public MenuPage()
        {
            InitializeComponent();
            _vm = App.LocateInstance<MenuViewModel>();
            BindingContext = _vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, not only the first, so Init repeats each time the
            // page is shown again.
            _vm.Init();
        }
    }
}
