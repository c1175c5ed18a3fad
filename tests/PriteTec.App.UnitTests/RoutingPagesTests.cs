/*
 * Drives the composed app through every page key of the messaging service and checks that each key
 * opens the expected page, with content, bound to the expected view model. Plain keys go through
 * NavigateToPage and are read from the detail's navigation stack. Modal keys are pushed, checked
 * on top of the modal stack and popped again, so each one starts from an empty stack. The
 * change-schedule view model and a timesheet selection are prepared first, because several modals
 * are opened from their lists or with them as sender. The run ends offline, where signing in
 * returns to the main page.
 */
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
    /// <summary>
    /// Shares the one AppFixture of the "App" collection, so every test here sees the same App
    /// instance and its services.
    /// </summary>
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

            // The visible page: the top modal if any is open, otherwise the current page of the
            // detail NavigationPage when the main page is a MasterDetailPage, otherwise the main
            // page itself.
            Page Shown() => app.MainPage.Navigation.ModalStack.LastOrDefault()
                ?? (app.MainPage is MasterDetailPage main ? ((NavigationPage)main.Detail).CurrentPage : app.MainPage);

            // Navigates by key, checks the shown page and hands back its view model so later steps
            // can drive it.
            TViewModel Opens<TPage, TViewModel>(string key)
            {
                messaging.NavigateToPage(this, key);
                return Check<TPage, TViewModel>(Shown());
            }

            // Pops and asserts an empty modal stack after each check, so a failed pop surfaces
            // here and the next modal is not stacked on top.
            void OpensModal<TPage, TViewModel>(Action push)
            {
                push();
                Check<TPage, TViewModel>(Shown());
                messaging.PopModalPage(this);
                Assert.Empty(app.MainPage.Navigation.ModalStack);
            }

            // "Default" must leave a MasterDetail as main page with the menu as master and Today
            // as detail; Shown relies on that layout for every later plain key.
            messaging.NavigateToPage(this, "Default");
            var masterDetail = Assert.IsType<MasterDetail>(app.MainPage);
            Check<MenuPage, MenuViewModel>(masterDetail.Master);
            Check<TodayPage, TodayViewModel>(Shown());

            Opens<TimeEntryPage, TimeEntryViewModel>("Time Entry");
            Opens<DashboardPage, DashboardViewModel>("Dashboard");
            var timesheets = Opens<TimesheetsPage, TimesheetsViewModel>("Timesheets");
            Opens<DepartVesselPage, DepartVesselViewModel>("Depart Vessel"); // onboard, the menu offers Depart, not Join Vessel
            Opens<AboutPage, AboutViewModel>("About");
            Opens<SettingsPage, SettingsViewModel>("Settings");
            Opens<UserManualPage, object>("User Manual");
            Opens<AccountSettingsPage, AccountSettingsViewModel>("AccountSettings");
            var today = Opens<TodayPage, TodayViewModel>("Today");
            // OpenSegment is filled in asynchronously, so the test polls before asserting it.
            AppFixture.WaitFor(() => today.OpenSegment != null);
            Assert.NotNull(today.OpenSegment);

            // The change-schedule view model (a fixed week, no running clock) is the sender that adds, edits, copies and confirms.
            var schedule = App.LocateInstance<ChangeScheduleViewModel>();
            schedule.Init(app.MainPage.Width);
            schedule.StartChangeScheduleCommand.Execute(null);
            // Tapping an hour adds a work segment, which the wait below needs before
            // WorkSegmentsList.First() can open the edit modal.
            schedule.TapHourOfDayCommand.Execute(schedule.HoursOfDay[schedule.HoursOfDay.Count / 3]);
            AppFixture.WaitFor(() => schedule.WorkSegmentsList.Any());
            // First day of the previous month: on 13 March, AddDays(-12) gives 1 March and
            // AddMonths(-1) gives 1 February; the timesheet then ends on 29 February.
            var lastMonth = DateTime.Today.AddDays(1 - DateTime.Today.Day).AddMonths(-1);
            timesheets.SelectedTimesheet = new Timesheet(lastMonth, lastMonth.AddMonths(1).AddDays(-1), ValidationStatus.NotSignedOff);

            OpensModal<SwitchOpenSegmentPage, SwitchOpenSegmentViewModel>(() => messaging.PushModalPage(today, "Switch Open Timeline Segment"));
            // The first edit action opens segment creation and the last opens copying, so both
            // ends of EditActionsList are covered.
            OpensModal<CreateSegmentPage, CreateSegmentViewModel>(() => schedule.EditActionsList.First().CallbackCommand.Execute(null));
            OpensModal<EditSegmentPage, EditSegmentViewModel>(() => schedule.WorkSegmentsList.First().CallbackCommand.Execute(null));
            OpensModal<NCsDetailPage, NCsDetailViewModel>(() => messaging.PushModalPage(schedule, "NC's Detail"));
            OpensModal<CopySchedulePage, CopyScheduleViewModel>(() => schedule.EditActionsList.Last().CallbackCommand.Execute(null));
            OpensModal<WatchkeeperDetailsPage, WatchkeeperDetailsViewModel>(() => schedule.WatchkeeperDetailsList.First().CallbackCommand.Execute(null));
            OpensModal<TimesheetDetailsPage, TimesheetDetailsViewModel>(() => messaging.PushModalPage(timesheets, "Timesheet Details"));
            OpensModal<NCDaysDetailPage, NCDaysDetailViewModel>(() => messaging.PushModalPage(this, "NC Days Calendar Month Detail"));
            OpensModal<LicencePage, LicenceViewModel>(() => messaging.PushModalPage(this, "Licence"));
            OpensModal<SendFeedbackPage, SendFeedbackViewModel>(() => messaging.PushModalPage(this, "Send Feedback"));
            OpensModal<UpcomingEventsPage, UpcomingEventsViewModel>(() => messaging.PushModalPage(this, "Upcoming Events"));
            OpensModal<ChangeSchedulePage, ChangeScheduleViewModel>(() => messaging.PushModalPage(this, "Change Schedule"));

            Opens<WhatIsNewPage, WhatIsNewViewModel>("What's New");
            Opens<GetStartedPage, GetStartedViewModel>("Get Started");
            Opens<LogoutPage, LogoutViewModel>("Logout");
            // "UnknownPage" is in the list, so an unrecognised key is expected to land on the
            // error page with a message too.
            foreach (var error in new[] { "DefaultError", "NoInternetError", "NoSeafarer", "SeafarerAccountReadError", "SeafarerAccountUpdateError",
                "AnotherUserAuthenticated", "AuthClientError", "LoginConnectionIssueError", "AccountNotReadyError", "UnknownPage" })
                Assert.NotEmpty(Opens<ErrorPage, ErrorViewModel>(error).ErrorMessage);
            Assert.StartsWith("No internet connection", Opens<ErrorPage, ErrorViewModel>("NoInternetError").ErrorMessage);
            // Switching to offline mode keeps a MasterDetail as main page rather than routing
            // elsewhere.
            messaging.NavigateToPage(this, "DefaultOffline");
            Assert.IsType<MasterDetail>(app.MainPage);

            // Offline, the sign-in page falls back on the stored account and opens the main page again.
            Opens<LoginPage, LoginViewModel>("Login");
            // The login page finishes on its own, so the test polls until the main page is swapped
            // back.
            AppFixture.WaitFor(() => app.MainPage is MasterDetail);
            Check<TodayPage, TodayViewModel>(Shown());
        }

        /// <summary>
        /// Casts to ContentPage, so a page of another type fails the test with a cast error rather
        /// than an assertion.
        /// </summary>
        private static TViewModel Check<TPage, TViewModel>(Page shown)
        {
            Assert.IsType<TPage>(shown);
            Assert.NotNull(((ContentPage)shown).Content);
            // object as TViewModel skips the binding check, used for the user manual page; default
            // is then null.
            if (typeof(TViewModel) == typeof(object))
                return default;
            return Assert.IsType<TViewModel>(shown.BindingContext);
        }
    }
}
