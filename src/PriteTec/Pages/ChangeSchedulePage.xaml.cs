/*
 * Binds the page to a located schedule view model and scrolls the hours-of-day selection into view
 * when the page appears and whenever the view model raises its selected-day event.
 */
using System;
using System.Threading.Tasks;
using PriteTec.Core.ViewModels;
using Xamarin.Forms;

namespace PriteTec.Pages
{
    public partial class ChangeSchedulePage : ContentPage
    {
        private readonly ChangeScheduleViewModel _vm;

        public ChangeSchedulePage()
        {
            InitializeComponent();
            _vm = App.LocateInstance<ChangeScheduleViewModel>();
            _vm.Init(Application.Current.MainPage.Width);
            BindingContext = _vm;
        }

        protected override async void OnAppearing()
        {
            await FocusSelectionScrollbars();
            // Removing before adding keeps the handler attached once, however often the page
            // reappears.
            _vm.SelectedDayChanged -= FocusSelectionScrollbars;
            _vm.SelectedDayChanged += FocusSelectionScrollbars;
        }

        protected override void OnDisappearing()
        {
            // Detaching here stops the view model calling into the page while it is hidden.
            _vm.SelectedDayChanged -= FocusSelectionScrollbars;
            base.OnDisappearing();
        }

        private async Task FocusSelectionScrollbars()
        {
            await Task.Delay(TimeSpan.FromMilliseconds(1));
            await HoursOfDay.FocusSelection();
        }
    }
}
