/*
 * Page that binds its XAML to a view model from App.LocateInstance, then shows the loaded content
 * instead of the loading view each time it appears.
 */
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    public partial class AccountSettingsPage : ContentPage
    {
        private readonly AccountSettingsViewModel _vm;

        public AccountSettingsPage()
        {
            InitializeComponent();
            _vm = App.LocateInstance<AccountSettingsViewModel>();
            BindingContext = _vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The swap runs on every appearance and waits on nothing from the view model.
            LoadedContentView.IsVisible = true;
            LoadingContentView.IsVisible = false;
        }
    }
}
