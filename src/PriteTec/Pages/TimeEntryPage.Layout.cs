/*
 * Builds the time entry page's whole view tree in code: a toolbar item, a month header, day and
 * hour strips, totals, a work segment list, an add-segment row, a non-conformities badge, a daily
 * comment and the regime name. Each control gets its text, visibility and commands by binding to
 * TimeEntryViewModel members, so they fill in once the page's BindingContext is set. BuildLayout
 * reads the DayOfMonthTemplate and HourOfDayTemplate entries from the page Resources, so those
 * entries must exist before it runs. The result is two content views placed in one grid cell as
 * the page content.
 */
using System.Linq.Expressions;
using Microsoft.AppCenter.Analytics;
using PriteTec.Controls;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MenuItem = Xamarin.Forms.MenuItem;

namespace PriteTec.Pages
{
    public partial class TimeEntryPage : ContentPage
    {
        /// <summary>
        /// Shares one grid cell with LoadedContentView and is left empty here.
        /// </summary>
        private ContentView LoadingContentView;
        private ContentView LoadedContentView;
        /// <summary>
        /// The two scroll strips are held in fields rather than locals, so they can still be
        /// reached after BuildLayout returns.
        /// </summary>
        private BindableScrollView DaysOfMonthView;
        private BindableScrollView HoursOfDayView;

        private void BuildLayout()
        {
            TimeEntry = this;

            // Only the text is bound, to OnlineToolbarItemText, and no command is set, so tapping
            // this item runs nothing from this code.
            var onlineToolbarItem = new ToolbarItem();
            onlineToolbarItem.SetBinding(MenuItem.TextProperty, nameof(TimeEntryViewModel.OnlineToolbarItemText));
            ToolbarItems.Add(onlineToolbarItem);

            LoadingContentView = new ContentView();

            var timeEntryLayout = new StackLayout();
            // The entry area shows only while IsTimeEntryAvailable is true, and notAvailableLabel
            // reacts to the opposite value, so the two swap when the flag changes.
            timeEntryLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(TimeEntryViewModel.IsTimeEntryAvailable));

            var prevMonthLabel = new Label { HorizontalTextAlignment = TextAlignment.Start };
            prevMonthLabel.SetBinding(Label.TextProperty, nameof(TimeEntryViewModel.PrevMonth));
            var prevMonthTap = new TapGestureRecognizer();
            prevMonthTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(TimeEntryViewModel.TapPrevMonthCommand));
            // The path "." binds the parameter to the BindingContext itself, so
            // TapPrevMonthCommand receives the view model object and not the label text.
            prevMonthTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            prevMonthLabel.GestureRecognizers.Add(prevMonthTap);

            var selectedMonthLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            selectedMonthLabel.SetBinding(Label.TextProperty, nameof(TimeEntryViewModel.SelectedMonth));

            var nextMonthLabel = new Label { HorizontalTextAlignment = TextAlignment.End };
            nextMonthLabel.SetBinding(Label.TextProperty, nameof(TimeEntryViewModel.NextMonth));
            var nextMonthTap = new TapGestureRecognizer();
            nextMonthTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(TimeEntryViewModel.TapNextMonthCommand));
            nextMonthTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            nextMonthLabel.GestureRecognizers.Add(nextMonthTap);

            // Three equal star columns split the width into thirds. Previous, selected and next
            // month go in columns 0, 1 and 2, with their text aligned to start, center and end.
            var monthHeader = new Grid();
            monthHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            monthHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            monthHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            monthHeader.Children.Add(prevMonthLabel, 0, 0);
            monthHeader.Children.Add(selectedMonthLabel, 1, 0);
            monthHeader.Children.Add(nextMonthLabel, 2, 0);
            timeEntryLayout.Children.Add(monthHeader);

            DaysOfMonthView = new BindableScrollView();
            // The Resources indexer throws if the key is missing, and the cast fails if the entry
            // is not a DataTemplate.
            DaysOfMonthView.ItemTemplate = (DataTemplate)Resources["DayOfMonthTemplate"];
            DaysOfMonthView.SetBinding(BindableScrollView.ItemsSourceProperty, nameof(TimeEntryViewModel.DaysOfMonth));
            // Only the day strip passes selection to a command; the hour strip below binds no
            // SelectedCommand.
            DaysOfMonthView.SetBinding(BindableScrollView.SelectedCommandProperty, nameof(TimeEntryViewModel.SelectedDayOfMonthCommand));
            timeEntryLayout.Children.Add(DaysOfMonthView);

            HoursOfDayView = new BindableScrollView();
            HoursOfDayView.ItemTemplate = (DataTemplate)Resources["HourOfDayTemplate"];
            HoursOfDayView.SetBinding(BindableScrollView.ItemsSourceProperty, nameof(TimeEntryViewModel.HoursOfDay));
            // The hour strip's height comes from HoursHeightRequest rather than from its content,
            // so the view model decides how much vertical space it takes.
            HoursOfDayView.SetBinding(VisualElement.HeightRequestProperty, nameof(TimeEntryViewModel.HoursHeightRequest));
            timeEntryLayout.Children.Add(HoursOfDayView);

            var totalWorkTitleLabel = new Label();
            totalWorkTitleLabel.SetBinding(Label.TextProperty, nameof(TimeEntryViewModel.TotalWorkTitle));
            var totalRestTitleLabel = new Label();
            totalRestTitleLabel.SetBinding(Label.TextProperty, nameof(TimeEntryViewModel.TotalRestTitle));
            var totalWorkLabel = new Label();
            totalWorkLabel.SetBinding(Label.TextProperty, nameof(TimeEntryViewModel.TotalWork));
            var totalRestLabel = new Label();
            totalRestLabel.SetBinding(Label.TextProperty, nameof(TimeEntryViewModel.TotalRest));

            var totalsGrid = new Grid();
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            totalsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Grid.Children.Add takes the column first, then the row. Titles sit in row 0 and
            // values in row 1, so totalWorkLabel at column 0, row 1 lands directly under
            // totalWorkTitleLabel. The second row is created implicitly because no RowDefinitions
            // are added.
            totalsGrid.Children.Add(totalWorkTitleLabel, 0, 0);
            totalsGrid.Children.Add(totalRestTitleLabel, 1, 0);
            totalsGrid.Children.Add(totalWorkLabel, 0, 1);
            totalsGrid.Children.Add(totalRestLabel, 1, 1);
            timeEntryLayout.Children.Add(totalsGrid);

            var workSegmentsList = new ListControl();
            // With source this and path BindingContext.WorkSegmentsList, the list is read from the
            // page's own BindingContext, so the binding still resolves even if ListControl's
            // BindingContext differs from the page's.
            workSegmentsList.SetBinding(ListControl.ItemsProperty, new Binding($"BindingContext.{nameof(TimeEntryViewModel.WorkSegmentsList)}", source: this));
            timeEntryLayout.Children.Add(workSegmentsList);

            var addWorkSegmentLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            // This string path is not checked the way nameof is, so renaming SelectedDayOfMonth or
            // IsEditable breaks it without a compile error. The row is visible only while the
            // selected day is editable.
            addWorkSegmentLayout.SetBinding(VisualElement.IsVisibleProperty, "SelectedDayOfMonth.IsEditable");
            var addWorkSegmentTap = new TapGestureRecognizer();
            addWorkSegmentTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(TimeEntryViewModel.AddWorkSegmentCommand));
            addWorkSegmentLayout.GestureRecognizers.Add(addWorkSegmentTap);
            var addWorkSegmentImage = new Image();
            addWorkSegmentImage.SetBinding(Image.SourceProperty, nameof(TimeEntryViewModel.AddWorkSegmentIcon));
            var addWorkSegmentLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
            addWorkSegmentLabel.SetBinding(Label.TextProperty, nameof(TimeEntryViewModel.AddWorkSegmentLabel));
            addWorkSegmentLayout.Children.Add(addWorkSegmentImage);
            addWorkSegmentLayout.Children.Add(addWorkSegmentLabel);
            timeEntryLayout.Children.Add(addWorkSegmentLayout);

            var nonConformitiesLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            var nonConformitiesTap = new TapGestureRecognizer();
            nonConformitiesTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(TimeEntryViewModel.ShowNCsDetailsCommand));
            nonConformitiesLayout.GestureRecognizers.Add(nonConformitiesTap);
            // Three triggers on NonConformitiesCount share one rule. At 0 this tap layout is
            // disabled, the label turns gray and the red badge hides. When the count changes to
            // any other value, the triggers undo their setters and the normal values apply again.
            nonConformitiesLayout.Triggers.Add(new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding(nameof(TimeEntryViewModel.NonConformitiesCount)),
                Value = 0,
                Setters = { new Setter { Property = VisualElement.IsEnabledProperty, Value = false } }
            });

            var nonConformitiesLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
            nonConformitiesLabel.SetBinding(Label.TextProperty, nameof(TimeEntryViewModel.NonConformitiesLabel));
            nonConformitiesLabel.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding(nameof(TimeEntryViewModel.NonConformitiesCount)),
                Value = 0,
                Setters = { new Setter { Property = Label.TextColorProperty, Value = Color.Gray } }
            });

            // White, centered count text inside the red frame below forms the badge.
            var nonConformitiesCountLabel = new Label { TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center };
            nonConformitiesCountLabel.SetBinding(Label.TextProperty, nameof(TimeEntryViewModel.NonConformitiesCountLabel));

            var nonConformitiesBadge = new Frame { Padding = 4, BackgroundColor = Color.Red, HasShadow = false, Content = nonConformitiesCountLabel };
            nonConformitiesBadge.Triggers.Add(new DataTrigger(typeof(Frame))
            {
                Binding = new Binding(nameof(TimeEntryViewModel.NonConformitiesCount)),
                Value = 0,
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
            });

            nonConformitiesLayout.Children.Add(nonConformitiesLabel);
            nonConformitiesLayout.Children.Add(nonConformitiesBadge);
            timeEntryLayout.Children.Add(nonConformitiesLayout);

            var commentLayout = new StackLayout();
            // The add-segment row hides when the day is not editable; this comment area stays
            // visible and is disabled instead.
            commentLayout.SetBinding(VisualElement.IsEnabledProperty, "SelectedDayOfMonth.IsEditable");
            var commentTap = new TapGestureRecognizer();
            commentTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(TimeEntryViewModel.TapDailyCommentCommand));
            commentLayout.GestureRecognizers.Add(commentTap);
            var commentEditor = new Editor();
            // TwoWay writes each edit back to Comment, and a change to Comment in the view model
            // replaces the editor text.
            commentEditor.SetBinding(Editor.TextProperty, nameof(TimeEntryViewModel.Comment), BindingMode.TwoWay);
            commentLayout.Children.Add(commentEditor);
            timeEntryLayout.Children.Add(commentLayout);

            var regimeNameLabel = new Label();
            regimeNameLabel.SetBinding(Label.TextProperty, nameof(TimeEntryViewModel.RegimeName));
            timeEntryLayout.Children.Add(regimeNameLabel);

            // The label starts hidden, and its trigger shows it only when IsTimeEntryAvailable
            // equals false.
            var notAvailableLabel = new Label
            {
                IsVisible = false,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            notAvailableLabel.SetBinding(Label.TextProperty, nameof(TimeEntryViewModel.TimeEntryNotAvailableText));
            notAvailableLabel.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding(nameof(TimeEntryViewModel.IsTimeEntryAvailable)),
                Value = false,
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            });

            // The available layout and the not-available label are stacked vertically inside one
            // StackLayout.
            LoadedContentView = new ContentView
            {
                Content = new StackLayout
                {
                    Children = { timeEntryLayout, notAvailableLabel }
                }
            };

            // Neither child gets a row or column, so both sit in cell 0,0 and overlap.
            // LoadedContentView is added last, so it is drawn above LoadingContentView.
            Content = new Grid
            {
                Children = { LoadingContentView, LoadedContentView }
            };
        }
    }
}
