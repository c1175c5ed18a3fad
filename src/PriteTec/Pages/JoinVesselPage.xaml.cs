/*
 * Shows a loading view while the view model resolved in the constructor runs Init on each
 * appearance, then swaps to the loaded content bound to that view model.
 */
using PriteTec.Core;
using PriteTec.Core.ViewModels;
using Xamarin.Forms;

namespace PriteTec.Pages
{
    public partial class JoinVesselPage : ContentPage
    {
        private readonly JoinVesselViewModel _vm;
        
        public JoinVesselPage()
        {
            InitializeComponent();
            LoadedContentView.IsVisible = false;
            LoadingContentView.IsVisible = true;
            
            _vm = App.LocateInstance<JoinVesselViewModel>();
            BindingContext = _vm;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _vm.Init();
            // These lines run only after Init completes, so the loaded content never appears
            // before the view model is ready.
            LoadedContentView.IsVisible = true;
            LoadingContentView.IsVisible = false;
        }
    }
}
