/*
 * Timesheets list bound to a located view model. The loading view shows from construction until
 * the page appears; then Init is called, not awaited, and the loaded content is shown as soon as
 * it returns.
 */
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimesheetsPage : ContentPage
    {
        private readonly TimesheetsViewModel _vm;

        public TimesheetsPage()
        {
            InitializeComponent();

            LoadedContentView.IsVisible = false;
            LoadingContentView.IsVisible = true;

            _vm = App.LocateInstance<TimesheetsViewModel>();

            BindingContext = _vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _vm.Init();

            LoadedContentView.IsVisible = true;
            LoadingContentView.IsVisible = false;
        }
    }
}
