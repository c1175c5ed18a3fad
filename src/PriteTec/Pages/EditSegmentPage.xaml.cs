/*
 * Gets a new EditSegmentViewModel from App, initialises it with the parent view model, then binds
 * it, so bindings see the initialised state.
 */
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditSegmentPage : ContentPage
    {
        public EditSegmentPage(ISegmentDetailsViewModel parentViewModel)
        {
            InitializeComponent();

            var viewModel = App.LocateInstance<EditSegmentViewModel>();
            viewModel.Init(parentViewModel);

            BindingContext = viewModel;
        }
    }
}
