/*
 * Fills a seven-column calendar grid with day cells and binds detail sections, then uses a located
 * view model as binding context. Each time the page appears, that view model gets a color map from
 * resources and the main page's height through Init.
 */
using PriteTec.Core.ViewModels;
using PriteTec.Resources;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    public partial class NCDaysDetailPage : ContentPage
    {
        private readonly NCDaysDetailViewModel _vm;

        public NCDaysDetailPage()
        {
            InitializeComponent();
            BindDays09To17();
            BindDays24To32();
            AddCalendarDays();
            BindDetailsHeight(NCDetails);
            // OnAppearing relies on this field being set here.
            _vm = App.LocateInstance<NCDaysDetailViewModel>();
            BindingContext = _vm;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Keys are the names the view model receives; "Blue" and "LightGray" read the
            // resources "DarkBlue" and "Gray200".
            var colors = new Dictionary<string, System.Drawing.Color>
            {
                { "Red", ResourcesManager.GetColorValue("Red") },
                { "White", ResourcesManager.GetColorValue("White") },
                { "Blue", ResourcesManager.GetColorValue("DarkBlue") },
                { "LightGray", ResourcesManager.GetColorValue("Gray200") }
            };

            var height = Application.Current.MainPage.Height;
            _vm.Init(colors, height);
        }

        private void AddCalendarDays()
        {
            // Index maps row by row onto seven columns: index 33 gives column 5, row 4.
            void Place(View day, int index) => CalendarGrid.Children.Add(day, index % 7, index / 7);

            for (var index = 0; index < 8; index++)
                Place(CreateCalendarDayCell(index), index);
            // These cells take consecutive indices upward from 16; this method leaves indices 8 to
            // 15 empty.
            var dayIndex = 16;
            foreach (var day in CreateCalendarDays16To24())
                Place(day, dayIndex++);
            var lastDays = CreateLastCalendarDayCells();
            Place(lastDays[0], 33);
            Place(lastDays[1], 34);
            for (var index = 35; index < 42; index++)
                Place(CreateCalendarDayCell(index), index);
        }
    }
}
