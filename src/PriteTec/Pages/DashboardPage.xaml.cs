/*
 * Shows a loading view until the page appears, then calls the view model's Init and switches to
 * the loaded view; the view model from App.LocateInstance is also the binding context.
 */
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{

    public partial class DashboardPage : ContentPage
    {
        private readonly DashboardViewModel _vm;

        public DashboardPage()
        {
            InitializeComponent();
            BuildLayout();

            LoadedContentView.IsVisible = false;
            LoadingContentView.IsVisible = true;

            _vm = App.LocateInstance<DashboardViewModel>();

            BindingContext = _vm;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _vm.Init();
       
                // Runs after Init returns, so the loading view shows only until the first
                // OnAppearing.
                LoadedContentView.IsVisible = true;
                LoadingContentView.IsVisible = false;
        }
    }
}
