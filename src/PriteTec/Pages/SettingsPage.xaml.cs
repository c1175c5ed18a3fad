/*
 * Settings screen that binds to a view model resolved through App.LocateInstance and keeps a
 * loading view showing from construction until OnAppearing swaps it for the loaded content.
 */
using PriteTec.Core;
using PriteTec.Core.ViewModels;
using Xamarin.Forms;

namespace PriteTec.Pages
{
    public partial class SettingsPage : ContentPage
    {
        private readonly SettingsViewModel _vm;

        public SettingsPage()
        {
            InitializeComponent();

            LoadedContentView.IsVisible = false;
            LoadingContentView.IsVisible = true;

            _vm = App.LocateInstance<SettingsViewModel>();

            BindingContext = _vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so the swap is repeated each time the page returns to
            // view.
            LoadedContentView.IsVisible = true;
            LoadingContentView.IsVisible = false;
        }
    }
}
