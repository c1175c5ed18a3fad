/*
 * Fills the titles and intro texts of four manual sections (today, dashboard, time entry,
 * timesheets) from static label strings once, at construction, with no binding context; the
 * dashboard text comes from its Overview entry.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Manual = PriteTec.Core.Helpers.Labels.UserManualPage.Carousel;

namespace PriteTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserManualPage : ContentPage
    {
        public UserManualPage()
        {
            InitializeComponent();

            TodayTitle.Text = Manual.Title.Today;
            TodayIntro.Text = Manual.Description.Today.Intro;
            DashboardTitle.Text = Manual.Title.Dashboard;
            DashboardIntro.Text = Manual.Description.Dashboard.Overview;
            TimeEntryTitle.Text = Manual.Title.TimeEntry;
            TimeEntryIntro.Text = Manual.Description.TimeEntry.Intro;
            TimesheetsTitle.Text = Manual.Title.Timesheets;
            TimesheetsIntro.Text = Manual.Description.Timesheets.Intro;
        }
    }
}
