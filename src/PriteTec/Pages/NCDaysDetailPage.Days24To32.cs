/*
 * Wires part of a calendar grid to the page's binding context by index. Labels show the Text and
 * background Color of entries 25–32 of a Days collection, and a tap on any of nine day views
 * (indices 24–32) runs TapCalendarDayCommand with that view's index. Each tap recognizer comes
 * from CreateDayTapGesture.
 */
using PriteTec.Core;
using Xamarin.Forms;

namespace PriteTec.Pages
{
    public partial class NCDaysDetailPage : ContentPage
    {
        /// <summary>
        /// View names are offset from their Days index by 24, so DayThree maps to Days[27] and
        /// DayEight to Days[32]; keep both the binding paths and the tap indices in step when
        /// editing.
        /// </summary>
        private void BindDays24To32()
        {
            DayZero.GestureRecognizers.Add(CreateDayTapGesture(24));
            DayOneLabel.SetBinding(Label.TextProperty, "Days[25].Text");
            DayOneLabel.SetBinding(Label.BackgroundColorProperty, "Days[25].Color");
            DayOne.GestureRecognizers.Add(CreateDayTapGesture(25));
            DayTwoLabel.SetBinding(Label.TextProperty, "Days[26].Text");
            DayTwoLabel.SetBinding(Label.BackgroundColorProperty, "Days[26].Color");
            DayTwo.GestureRecognizers.Add(CreateDayTapGesture(26));
            DayThreeLabel.SetBinding(Label.TextProperty, "Days[27].Text");
            DayThreeLabel.SetBinding(Label.BackgroundColorProperty, "Days[27].Color");
            DayThree.GestureRecognizers.Add(CreateDayTapGesture(27));
            DayFourLabel.SetBinding(Label.TextProperty, "Days[28].Text");
            DayFourLabel.SetBinding(Label.BackgroundColorProperty, "Days[28].Color");
            DayFour.GestureRecognizers.Add(CreateDayTapGesture(28));
            DayFiveLabel.SetBinding(Label.TextProperty, "Days[29].Text");
            DayFiveLabel.SetBinding(Label.BackgroundColorProperty, "Days[29].Color");
            DayFive.GestureRecognizers.Add(CreateDayTapGesture(29));
            DaySixLabel.SetBinding(Label.TextProperty, "Days[30].Text");
            DaySixLabel.SetBinding(Label.BackgroundColorProperty, "Days[30].Color");
            DaySix.GestureRecognizers.Add(CreateDayTapGesture(30));
            DaySevenLabel.SetBinding(Label.TextProperty, "Days[31].Text");
            DaySevenLabel.SetBinding(Label.BackgroundColorProperty, "Days[31].Color");
            DaySeven.GestureRecognizers.Add(CreateDayTapGesture(31));
            DayEightLabel.SetBinding(Label.TextProperty, "Days[32].Text");
            DayEightLabel.SetBinding(Label.BackgroundColorProperty, "Days[32].Color");
            DayEight.GestureRecognizers.Add(CreateDayTapGesture(32));
        }

        /// <summary>
        /// Builds a recognizer that passes dayIndex to TapCalendarDayCommand, so a tap on DayThree
        /// sends the int 27.
        /// </summary>
        private static TapGestureRecognizer CreateDayTapGesture(int dayIndex)
        {
            var tapGesture = new TapGestureRecognizer();
            // A path binding, unlike a direct assignment, resolves against the binding context the
            // recognizer receives from the view it is added to.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "TapCalendarDayCommand");
            tapGesture.CommandParameter = dayIndex;
            return tapGesture;
        }
    }
}
