/*
 * Login screen bound to a view model from the app's locator; each time the page appears, base
 * OnAppearing runs and then authentication is awaited.
 */
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        private readonly LoginViewModel _vm;

        public LoginPage()
        {
            InitializeComponent();
            _vm = App.LocateInstance<LoginViewModel>();
            BindingContext = _vm;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _vm.Authenticate();
        }
    }
}
