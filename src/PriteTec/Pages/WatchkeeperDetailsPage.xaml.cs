/*
 * Watchkeeper detail page: a located view model gets the parent view model through Init, and only
 * then becomes the binding context.
 */
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WatchkeeperDetailsPage : ContentPage
    {
        public WatchkeeperDetailsPage(IWatchkeeperDetails parentViewModel)
        {
            InitializeComponent();

            var viewModel = App.LocateInstance<WatchkeeperDetailsViewModel>();
            viewModel.Init(parentViewModel);

            BindingContext = viewModel;
        }
    }
}
