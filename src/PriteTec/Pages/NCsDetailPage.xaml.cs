/*
 * Detail page whose view model, taken from the app's locator, is given the parent view model
 * through Init before it becomes the binding context.
 */
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NCsDetailPage : ContentPage
    {
        public NCsDetailPage(INCsDetail parentViewModel)
        {
            InitializeComponent();

            var viewModel = App.LocateInstance<NCsDetailViewModel>();
            viewModel.Init(parentViewModel);

            BindingContext = viewModel;
        }
    }
}
