/*
 * Page for switching the open segment: a located view model is initialised with the caller's today
 * view model, then set as the binding context.
 */
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwitchOpenSegmentPage : ContentPage
    {
        public SwitchOpenSegmentPage(TodayViewModel todayViewModel)
        {
            InitializeComponent();

            var viewModel = App.LocateInstance<SwitchOpenSegmentViewModel>();
            viewModel.Init(todayViewModel);

            BindingContext = viewModel;
        }
    }
}
