/*
 * Gets a new CreateSegmentViewModel from App, initialises it with the parent view model, and only
 * then binds it, so bindings first read the initialised state.
 */
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateSegmentPage : ContentPage
    {
        public CreateSegmentPage(ISegmentDetailsViewModel parentViewModel)
        {
            InitializeComponent();

            var viewModel = App.LocateInstance<CreateSegmentViewModel>();
            viewModel.Init(parentViewModel);

            BindingContext = viewModel;
        }
    }
}
