/*
 * Shows a loading view until the page appears, then initializes the view model with the main page
 * height and switches to the loaded view; when time entry is available, it scrolls the day and
 * hour pickers to their selections and repeats this whenever the selected month changes.
 */
using System;
using System.Threading.Tasks;
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeEntryPage : ContentPage
    {
        private readonly TimeEntryViewModel _vm;

        public TimeEntryPage()
        {
            InitializeComponent();
            BuildLayout();

            // The loading view stays visible until OnAppearing swaps the two views.
            LoadedContentView.IsVisible = false;
            LoadingContentView.IsVisible = true;

            if (BindingContext == null)
            {
                // Instance creation ViewModel from DI-container. With injected dependencies
                _vm = App.LocateInstance<TimeEntryViewModel>();

                // Page inicialize ViewModel by BindingContext
                BindingContext = _vm;
            }
        }

        protected override async void OnAppearing()
        {
            _vm.Init(Application.Current.MainPage.Height);

            LoadedContentView.IsVisible = true;
            LoadingContentView.IsVisible = false;

            if (_vm.IsTimeEntryAvailable)
            {
                await FocusSelectionScrollbars();

                // Removing before adding keeps a single subscription, since OnAppearing runs every
                // time the page is shown.
                _vm.SelectedMonthChanged -= FocusSelectionScrollbars;
                _vm.SelectedMonthChanged += FocusSelectionScrollbars;
            }
        }

        private async Task FocusSelectionScrollbars()
        {
            // The short delay yields before FocusSelection runs, rather than scrolling
            // synchronously.
            await Task.Delay(TimeSpan.FromMilliseconds(1));

            await DaysOfMonthView.FocusSelection();
            await HoursOfDayView.FocusSelection();
        }
    }
}
