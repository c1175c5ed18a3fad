/*
 * Upcoming events page bound to a located view model, which is initialised again each time the
 * page appears, after base OnAppearing; Init is called without being awaited.
 */
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpcomingEventsPage : ContentPage
    {
        private readonly UpcomingEventsViewModel _vm;

        public UpcomingEventsPage()
        {
            InitializeComponent();
            _vm = App.LocateInstance<UpcomingEventsViewModel>();
            BindingContext = _vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _vm.Init();
        }
    }
}
