/*
 * Logout screen bound to a view model from the app's locator; each time it appears, base
 * OnAppearing runs and then the view model's Logout is awaited.
 */
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogoutPage : ContentPage
    {
        private readonly LogoutViewModel _vm;

        public LogoutPage()
        {
            InitializeComponent();
            _vm = App.LocateInstance<LogoutViewModel>();
            BindingContext = _vm;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _vm.Logout();
        }
    }
}
