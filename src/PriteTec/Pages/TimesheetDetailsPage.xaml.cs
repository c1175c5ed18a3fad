/*
 * Timesheet detail page: a located view model is initialised with the parent timesheets view model
 * before it becomes the binding context.
 */
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimesheetDetailsPage : ContentPage
    {
        public TimesheetDetailsPage(TimesheetsViewModel parentViewModel)
        {
            InitializeComponent();

            var viewModel = App.LocateInstance<TimesheetDetailsViewModel>();
            viewModel.Init(parentViewModel);

            BindingContext = viewModel;
        }
    }
}
