/*
 * Builds calendar day cells in code: each is a centered label bound by index to one entry of the
 * view model's Days, and tapping it passes that index to the view model's tap command.
 */
namespace PriteTec.Pages
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using PriteTec.Core.ViewModels;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NCDaysDetailPage : ContentPage
    {
        private View CreateCalendarDayCell(int dayIndex)
        {
            // For dayIndex 33 this yields "Days[33]", so text and color resolve only when Days has
            // an entry at that index.
            var dayPath = $"{nameof(NCDaysDetailViewModel.Days)}[{dayIndex}]";

            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            label.SetBinding(Label.TextProperty, $"{dayPath}.{nameof(DisplayDay.Text)}");
            label.SetBinding(VisualElement.BackgroundColorProperty, $"{dayPath}.{nameof(DisplayDay.Color)}");

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(NCDaysDetailViewModel.TapCalendarDayCommand));
            // The index is set as a fixed int rather than bound, so the command receives the
            // cell's position, not the day object.
            tap.CommandParameter = dayIndex;
            label.GestureRecognizers.Add(tap);

            return label;
        }

        private View[] CreateLastCalendarDayCells()
        {
            return new[]
            {
                CreateCalendarDayCell(33),
                CreateCalendarDayCell(34)
            };
        }

        private void BindDetailsHeight(VisualElement details)
        {
            details.SetBinding(VisualElement.HeightRequestProperty, nameof(NCDaysDetailViewModel.NCDetailsHeightRequest));
        }
    }
}
