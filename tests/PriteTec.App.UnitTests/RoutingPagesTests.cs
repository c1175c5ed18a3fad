using System;
using System.Linq;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.Services;
using PriteTec.Core.ViewModels;
using PriteTec.Pages;
using Xamarin.Forms;
using Xunit;

namespace PriteTec.AppUnitTests
{
    [Collection("App")]
    public class RoutingPagesTests
    {
        private readonly AppFixture _fixture;

        public RoutingPagesTests(AppFixture fixture) => _fixture = fixture;

        [Fact]
        public void Each_show_page_key_opens_its_page_inflated_and_bound_to_its_view_model()
        {
            var app = _fixture.App;
            var messaging = App.LocateInstance<IMessagingService>();

            Page Shown() => app.MainPage.Navigation.ModalStack.LastOrDefault()
                ?? (app.MainPage is MasterDetailPage main ? ((NavigationPage)main.Detail).CurrentPage : app.MainPage);

            TViewModel Opens<TPage, TViewModel>(string key)
            {
                messaging.NavigateToPage(this, key);
                return Check<TPage, TViewModel>(Shown());
            }

            void OpensModal<TPage, TViewModel>(string key, object sender)
            {
                messaging.PushModalPage(sender, key);
                Check<TPage, TViewModel>(Shown());
                messaging.PopModalPage(this);
                Assert.Empty(app.MainPage.Navigation.ModalStack);
            }

            messaging.NavigateToPage(this, "Default");
            var masterDetail = Assert.IsType<MasterDetail>(app.MainPage);
            Check<MenuPage, MenuViewModel>(masterDetail.Master);
            Check<TodayPage, TodayViewModel>(Shown());

            //TMP Opens<TimeEntryPage, TimeEntryViewModel>("Time Entry");
            Opens<DashboardPage, DashboardViewModel>("Dashboard");
            var timesheets = Opens<TimesheetsPage, TimesheetsViewModel>("Timesheets");
            Opens<DepartVesselPage, DepartVesselViewModel>("Depart Vessel");
            //TMP Opens<JoinVesselPage, JoinVesselViewModel>("Join Vessel");
            Opens<AboutPage, AboutViewModel>("About");
            Opens<SettingsPage, SettingsViewModel>("Settings");
            Opens<UserManualPage, object>("User Manual");
            Opens<AccountSettingsPage, AccountSettingsViewModel>("AccountSettings");
            var today = Opens<TodayPage, TodayViewModel>("Today");
            AppFixture.WaitFor(() => today.OpenSegment != null);
            Assert.NotNull(today.OpenSegment);

            foreach (var i in today.WorkSegmentsList) Console.WriteLine("WSL " + i.Label + " cb=" + (i.Callback != null)); Console.WriteLine("SEGS " + today.SegmentDetailsWorkSegments.Count + " open " + today.OpenSegment.WorkType + " " + today.OpenSegment.Start);
            var schedule = App.LocateInstance<ChangeScheduleViewModel>();
            schedule.Init(app.MainPage.Width);
            today.SelectedSegment = TimelineSegment.CreateWork(today.SegmentDetailsDate, today.SegmentDetailsDate.AddHours(1));
            today.SegmentDetailsWorkSegments.Insert(0, today.SelectedSegment);
            var lastMonth = DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(-1);
            timesheets.SelectedTimesheet = new Timesheet(lastMonth, lastMonth.AddMonths(1).AddDays(-1), ValidationStatus.NotSignedOff);

            OpensModal<SwitchOpenSegmentPage, SwitchOpenSegmentViewModel>("Switch Open Timeline Segment", today);
            OpensModal<CreateSegmentPage, CreateSegmentViewModel>("Create Segment", today);
            OpensModal<EditSegmentPage, EditSegmentViewModel>("Edit Segment", today);
            OpensModal<NCsDetailPage, NCsDetailViewModel>("NC's Detail", schedule);
            OpensModal<NCDaysDetailPage, NCDaysDetailViewModel>("NC Days Calendar Month Detail", this);
            OpensModal<TimesheetDetailsPage, TimesheetDetailsViewModel>("Timesheet Details", timesheets);
            OpensModal<LicencePage, LicenceViewModel>("Licence", this);
            OpensModal<SendFeedbackPage, SendFeedbackViewModel>("Send Feedback", this);
            OpensModal<UpcomingEventsPage, UpcomingEventsViewModel>("Upcoming Events", this);
            OpensModal<ChangeSchedulePage, ChangeScheduleViewModel>("Change Schedule", this);
            OpensModal<CopySchedulePage, CopyScheduleViewModel>("Copy Schedule", schedule);
            OpensModal<WatchkeeperDetailsPage, WatchkeeperDetailsViewModel>("Watchkeeper Details", schedule);

            Opens<WhatIsNewPage, WhatIsNewViewModel>("What's New");
            Opens<GetStartedPage, GetStartedViewModel>("Get Started");
            Opens<LogoutPage, LogoutViewModel>("Logout");
            foreach (var error in new[] { "DefaultError", "NoInternetError", "NoSeafarer", "SeafarerAccountReadError", "SeafarerAccountUpdateError",
                "AnotherUserAuthenticated", "AuthClientError", "LoginConnectionIssueError", "AccountNotReadyError", "UnknownPage" })
                Assert.NotEmpty(Opens<ErrorPage, ErrorViewModel>(error).ErrorMessage);
            Assert.StartsWith("No internet connection", Opens<ErrorPage, ErrorViewModel>("NoInternetError").ErrorMessage);
            messaging.NavigateToPage(this, "DefaultOffline");
            Assert.IsType<MasterDetail>(app.MainPage);

            // Offline, the sign-in page falls back on the stored account and opens the main page again.
            Opens<LoginPage, LoginViewModel>("Login");
            AppFixture.WaitFor(() => app.MainPage is MasterDetail);
            Check<TodayPage, TodayViewModel>(Shown());
        }

        private static TViewModel Check<TPage, TViewModel>(Page shown)
        {
            var page = Assert.IsType<TPage>(shown);
            Assert.NotNull(((ContentPage)shown).Content);
            if (typeof(TViewModel) == typeof(object))
                return default;
            return Assert.IsType<TViewModel>(shown.BindingContext);
        }
    }
}
