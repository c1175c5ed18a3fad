/*
 * Binds the page to a DepartVesselViewModel from App.LocateInstance and shows the loading view
 * until the model's Init call returns when the page appears.
 */
using PriteTec.Core.ViewModels;
using Xamarin.Forms;

namespace PriteTec.Pages
{
    public partial class DepartVesselPage : ContentPage
    {
        private readonly DepartVesselViewModel _vm;

        public DepartVesselPage()
        {
            InitializeComponent();

            LoadedContentView.IsVisible = false;
            LoadingContentView.IsVisible = true;

            _vm = App.LocateInstance<DepartVesselViewModel>();

            BindingContext = _vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so the loaded view is shown only once this call returns.
            _vm.Init();

            LoadedContentView.IsVisible = true;
            LoadingContentView.IsVisible = false;
        }
    }
}
