/*
 * Builds labels for calendar days 16 through 24, each bound by path to an entry of the view
 * model's Days list and tapped through one shared command.
 */
using System.Collections.Generic;
using PriteTec.Core.ViewModels;
using Xamarin.Forms;

namespace PriteTec.Pages
{
    public partial class NCDaysDetailPage
    {
        private IEnumerable<View> CreateCalendarDays16To24()
        {
            // Inclusive bounds yield nine views, built only when enumerated.
            for (int index = 16; index <= 24; index++)
            {
                yield return CreateCalendarDay(index);
            }
        }

        private static View CreateCalendarDay(int index)
        {
            // For index 16 the path is "Days[16]".
            string dayPath = $"{nameof(NCDaysDetailViewModel.Days)}[{index}]";

            var day = new Label();
            day.SetBinding(Label.TextProperty, $"{dayPath}.{nameof(DisplayDay.Text)}");
            day.SetBinding(VisualElement.BackgroundColorProperty, $"{dayPath}.{nameof(DisplayDay.Color)}");

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(NCDaysDetailViewModel.TapCalendarDayCommand));
            // A fixed int tells the command which day was tapped.
            tap.CommandParameter = index;
            day.GestureRecognizers.Add(tap);

            return day;
        }
    }
}
