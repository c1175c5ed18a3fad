/*
 * Binds the calendar cells for days 9 to 17 on this page to the view model's Days list, so each
 * label shows the text of its entry. A handler on BindingContextChanged does the work, so it only
 * applies to binding contexts assigned after BindDays09To17 has run. Days 9 through 16 bind Text,
 * BackgroundColor and a tap command with a fixed index parameter. Day 17 binds only Text.
 */
using System.Drawing;
using PriteTec.Core;
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    public partial class NCDaysDetailPage : ContentPage
    {
        /// <summary>
        /// Calling this more than once adds another handler, and each handler re-applies the same
        /// bindings, which SetBinding replaces rather than stacks.
        /// </summary>
        private void BindDays09To17()
        {
            this.BindingContextChanged += (s, e) =>
            {
                // If the new context is null or not an NCDaysDetailViewModel, nothing is rebound,
                // and bindings set earlier stay in place and resolve against the new context.
                if (BindingContext is NCDaysDetailViewModel vm)
                {
                    // Paths are relative to the BindingContext and use the day number minus one as
                    // the index. For day 9 the path becomes "Days[8].Text", so the list needs at
                    // least nine entries for this label to resolve.
                    day09Label.SetBinding(Label.TextProperty, nameof(vm.Days) + "[8]." + nameof(DisplayDay.Text));
                    day09Label.SetBinding(Label.BackgroundColorProperty, nameof(vm.Days) + "[8]." + nameof(DisplayDay.Color));
                    // The command is bound by property name, so the cell picks up a command that
                    // the view model replaces. Only the parameter is fixed.
                    day09TapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(vm.TapCalendarDayCommand));
                    // The command receives the zero-based index 8, which matches the Days slot
                    // this cell shows, not the day number 9.
                    day09TapGestureRecognizer.CommandParameter = 8;
                    day10Label.SetBinding(Label.TextProperty, nameof(vm.Days) + "[9]." + nameof(DisplayDay.Text));
                    day10Label.SetBinding(Label.BackgroundColorProperty, nameof(vm.Days) + "[9]." + nameof(DisplayDay.Color));
                    day10TapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(vm.TapCalendarDayCommand));
                    day10TapGestureRecognizer.CommandParameter = 9;
                    day11Label.SetBinding(Label.TextProperty, nameof(vm.Days) + "[10]." + nameof(DisplayDay.Text));
                    day11Label.SetBinding(Label.BackgroundColorProperty, nameof(vm.Days) + "[10]." + nameof(DisplayDay.Color));
                    day11TapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(vm.TapCalendarDayCommand));
                    day11TapGestureRecognizer.CommandParameter = 10;
                    day12Label.SetBinding(Label.TextProperty, nameof(vm.Days) + "[11]." + nameof(DisplayDay.Text));
                    day12Label.SetBinding(Label.BackgroundColorProperty, nameof(vm.Days) + "[11]." + nameof(DisplayDay.Color));
                    day12TapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(vm.TapCalendarDayCommand));
                    day12TapGestureRecognizer.CommandParameter = 11;
                    day13Label.SetBinding(Label.TextProperty, nameof(vm.Days) + "[12]." + nameof(DisplayDay.Text));
                    day13Label.SetBinding(Label.BackgroundColorProperty, nameof(vm.Days) + "[12]." + nameof(DisplayDay.Color));
                    day13TapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(vm.TapCalendarDayCommand));
                    day13TapGestureRecognizer.CommandParameter = 12;
                    day14Label.SetBinding(Label.TextProperty, nameof(vm.Days) + "[13]." + nameof(DisplayDay.Text));
                    day14Label.SetBinding(Label.BackgroundColorProperty, nameof(vm.Days) + "[13]." + nameof(DisplayDay.Color));
                    day14TapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(vm.TapCalendarDayCommand));
                    day14TapGestureRecognizer.CommandParameter = 13;
                    day15Label.SetBinding(Label.TextProperty, nameof(vm.Days) + "[14]." + nameof(DisplayDay.Text));
                    day15Label.SetBinding(Label.BackgroundColorProperty, nameof(vm.Days) + "[14]." + nameof(DisplayDay.Color));
                    day15TapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(vm.TapCalendarDayCommand));
                    day15TapGestureRecognizer.CommandParameter = 14;
                    day16Label.SetBinding(Label.TextProperty, nameof(vm.Days) + "[15]." + nameof(DisplayDay.Text));
                    day16Label.SetBinding(Label.BackgroundColorProperty, nameof(vm.Days) + "[15]." + nameof(DisplayDay.Color));
                    day16TapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(vm.TapCalendarDayCommand));
                    day16TapGestureRecognizer.CommandParameter = 15;
                    // Day 17 reads Days[16], so the list needs seventeen entries for every label
                    // in this range to show text.
                    day17Label.SetBinding(Label.TextProperty, nameof(vm.Days) + "[16]." + nameof(DisplayDay.Text));
                }
            };
        }
    }
}
