/*
 * Builds the dashboard page's view tree in code and connects every visible value to a
 * DashboardViewModel property by binding path. BuildLayout puts the toolbar item on the Dashboard
 * page and fills LoadedContentView with a scrolling summary of totals and buttons. It also adds a
 * fallback message, and IsDashboardAvailable decides which of the two is visible. The two static
 * helpers each return a fresh, unattached control or grid per call, so the same view model paths
 * can be reused for both periods.
 */
namespace PriteTec.Pages
{
    using PriteTec.Core.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPage
    {
        #region Layout

        /// <summary>
        /// Builds the dashboard's layout into the loaded content view.
        /// </summary>
        private void BuildLayout()
        {
            // The toolbar item's text and command are both bound, so the view model can relabel it
            // and change what it does without touching the page.
            var onlineToolbarItem = new ToolbarItem();
            onlineToolbarItem.SetBinding(MenuItem.TextProperty, nameof(DashboardViewModel.OnlineToolbarItemText));
            onlineToolbarItem.SetBinding(MenuItem.CommandProperty, nameof(DashboardViewModel.OnlineToolbarItemCommand));
            this.Dashboard.ToolbarItems.Add(onlineToolbarItem);

            // The whole summary hides when IsDashboardAvailable is false; the fallback message
            // below reacts to the same property the other way round.
            var dashboardScrollView = new ScrollView();
            dashboardScrollView.SetBinding(VisualElement.IsVisibleProperty, nameof(DashboardViewModel.IsDashboardAvailable));

            var dashboardLast24hTitle = CreateBoundLabel(nameof(DashboardViewModel.Past24hTitle));
            // Both period grids share the work and rest title labels and differ only in the four
            // value paths passed in, so a new period needs only a new set of view model
            // properties.
            var dashboardLast24hGrid = CreateTotalsGrid(
                nameof(DashboardViewModel.DisplayTotalWorkPast24h),
                nameof(DashboardViewModel.DisplayTotalRestPast24h),
                nameof(DashboardViewModel.NCsAlertSignPast24h),
                nameof(DashboardViewModel.NCsTextPast24h));

            var dashboardLast7dTitle = CreateBoundLabel(nameof(DashboardViewModel.Last7dTitle));
            var dashboardLast7dGrid = CreateTotalsGrid(
                nameof(DashboardViewModel.DisplayTotalWorkLast7d),
                nameof(DashboardViewModel.DisplayTotalRestLast7d),
                nameof(DashboardViewModel.NCsAlertSignLast7d),
                nameof(DashboardViewModel.NCsTextLast7d));

            var currentMonthTitle = CreateBoundLabel(nameof(DashboardViewModel.CurrentMonthTitle));

            // Each of the three rows pairs a value in column 0 with its label in column 1, because
            // Children.Add takes the column before the row.
            var currentMonthGrid = new Grid
            {
                RowDefinitions = { new RowDefinition(), new RowDefinition(), new RowDefinition() },
                ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() }
            };
            currentMonthGrid.Children.Add(CreateBoundLabel(nameof(DashboardViewModel.NCsThisCalendarMonthValue)), 0, 0);
            currentMonthGrid.Children.Add(CreateBoundLabel(nameof(DashboardViewModel.NCsThisCalendarMonthLabel)), 1, 0);
            currentMonthGrid.Children.Add(CreateBoundLabel(nameof(DashboardViewModel.NCsDaysTotalValue)), 0, 1);
            currentMonthGrid.Children.Add(CreateBoundLabel(nameof(DashboardViewModel.NCsDaysTotalLabel)), 1, 1);
            currentMonthGrid.Children.Add(CreateBoundLabel(nameof(DashboardViewModel.NCsConsecutiveNCDaysValue)), 0, 2);
            currentMonthGrid.Children.Add(CreateBoundLabel(nameof(DashboardViewModel.NCsConsecutiveNCDaysLabel)), 1, 2);

            // This alert button is separate from the small per-period alert labels and appears
            // only when IsLargeNCsAlertSignVisible is true.
            var ncsAlertSignButton = new Button();
            ncsAlertSignButton.SetBinding(Button.TextProperty, nameof(DashboardViewModel.NCsAlertSign));
            ncsAlertSignButton.SetBinding(VisualElement.IsVisibleProperty, nameof(DashboardViewModel.IsLargeNCsAlertSignVisible));
            ncsAlertSignButton.SetBinding(Button.CommandProperty, nameof(DashboardViewModel.LargeNCsAlertSignCommand));

            // Visibility and enabled state come from different properties, so the button can be
            // shown but greyed out while CanGenerateReport is false.
            var pdfButton = new Button();
            pdfButton.SetBinding(Button.TextProperty, nameof(DashboardViewModel.CurrentMonthsPdfButtonText));
            pdfButton.SetBinding(Button.CommandProperty, nameof(DashboardViewModel.CurrentMonthsPdfCommand));
            pdfButton.SetBinding(VisualElement.IsVisibleProperty, nameof(DashboardViewModel.IsCurrentMonthsPdfButtonVisible));
            pdfButton.SetBinding(VisualElement.IsEnabledProperty, nameof(DashboardViewModel.CanGenerateReport));

            // The separator is bound to the same property as the PDF button so that it never shows
            // on its own.
            var pdfSeparator = new BoxView();
            pdfSeparator.SetBinding(VisualElement.IsVisibleProperty, nameof(DashboardViewModel.IsCurrentMonthsPdfButtonVisible));

            // The order of this list is the on-screen order from top to bottom: 24-hour block,
            // 7-day block, current month, then the buttons.
            dashboardScrollView.Content = new StackLayout
            {
                Children =
                {
                    dashboardLast24hTitle,
                    dashboardLast24hGrid,
                    dashboardLast7dTitle,
                    dashboardLast7dGrid,
                    currentMonthTitle,
                    currentMonthGrid,
                    ncsAlertSignButton,
                    pdfButton,
                    pdfSeparator
                }
            };

            var dashboardNotAvailable = CreateBoundLabel(nameof(DashboardViewModel.DashboardNotAvailableText));

            // The layout starts hidden through a local value, and the trigger below overrides it.
            var noInternetStackLayout = new StackLayout
            {
                IsVisible = false,
                Children = { dashboardNotAvailable }
            };
            // When IsDashboardAvailable is false, the setter makes the message visible; when the
            // value changes back, the trigger stops matching and visibility returns to the local
            // false.
            noInternetStackLayout.Triggers.Add(new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding(nameof(DashboardViewModel.IsDashboardAvailable)),
                Value = false,
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            });

            // With no rows or columns defined, both children sit in the same single cell; for a
            // true or false value exactly one of them is visible.
            this.LoadedContentView.Content = new Grid
            {
                Children = { dashboardScrollView, noInternetStackLayout }
            };
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a label whose text is bound to the given view model property.
        /// </summary>
        private static Label CreateBoundLabel(string path)
        {
            // Without an explicit source, the binding path resolves against the label's inherited
            // binding context; an unknown path just leaves the text empty.
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        /// <summary>
        /// Creates a grid showing work and rest totals and the non-conformities of a period.
        /// </summary>
        private static Grid CreateTotalsGrid(string workPath, string restPath, string alertSignPath, string textPath)
        {
            // Three rows hold work, rest and non-conformities, and two columns hold caption and
            // value.
            var grid = new Grid
            {
                RowDefinitions = { new RowDefinition(), new RowDefinition(), new RowDefinition() },
                ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() }
            };

            // Arguments are column then row: the work and rest titles fill column 0 of rows 0 and
            // 1, beside their values in column 1.
            grid.Children.Add(CreateBoundLabel(nameof(DashboardViewModel.WorkTitle)), 0, 0);
            grid.Children.Add(CreateBoundLabel(nameof(DashboardViewModel.RestTitle)), 0, 1);
            grid.Children.Add(CreateBoundLabel(workPath), 1, 0);
            grid.Children.Add(CreateBoundLabel(restPath), 1, 1);
            // In the last row the alert sign takes the caption column and the text takes the value
            // column, unlike the title-value pattern above.
            grid.Children.Add(CreateBoundLabel(alertSignPath), 0, 2);
            grid.Children.Add(CreateBoundLabel(textPath), 1, 2);

            return grid;
        }

        #endregion
    }
}
