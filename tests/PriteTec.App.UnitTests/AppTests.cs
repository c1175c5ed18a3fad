/*
 * Drives the one running app from AppFixture through messages, pages and list rows, checking
 * navigation, bindings and templates. Every test in the "App" collection shares that App, so tests
 * that open a modal page close it again with GoBack and leave the modal stack empty. Rows builds
 * each list row from its template outside a list view. TapOpens and GoBack follow navigation by
 * polling ModalStack, which always reads the current main page's stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PriteTec.Controls;
using PriteTec.Core.Automation;
using PriteTec.Core.Clients;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Services;
using PriteTec.Core.ViewModels;
using PriteTec.Pages;
using PriteTec.Services;
using Xamarin.Forms;
using Xunit;

namespace PriteTec.AppUnitTests
{
    [Collection("App")]
    public class AppTests
    {
        private readonly AppFixture _fixture;

        public AppTests(AppFixture fixture) => _fixture = fixture;

        [Fact]
        public void Offline_with_a_stored_account_the_sign_in_opens_the_main_page()
        {
            // StartPage was captured in the fixture right after sign-in. Later tests may replace
            // MainPage.
            var main = Assert.IsType<MasterDetail>(_fixture.StartPage);
            Assert.IsType<TodayPage>(((NavigationPage)main.Detail).CurrentPage);
        }

        [Fact]
        public void A_show_page_message_opens_the_page_with_its_view_model_loaded()
        {
            // The string names the page. The page opens modally on top of the main page.
            MessagingCenter.Send<object, string>(this, "Show Page", "Licence");

            var page = Assert.IsType<LicencePage>(ModalStack.Last());
            var licence = Assert.IsType<LicenceViewModel>(page.BindingContext);
            // A non-empty label equal to LicenceText shows that the page inflated and bound its
            // view model.
            Assert.Contains(page.Descendants().OfType<Label>(), label => label.Text == licence.LicenceText && !string.IsNullOrEmpty(label.Text));
            GoBack();
        }

        [Fact]
        public void Going_back_does_not_block_while_a_page_is_being_pushed()
        {
            MessagingCenter.Send<object, string>(this, "Show Page", "Licence");
            // Reads RoutingService's private static semaphore by reflection. Holding it makes a
            // page push appear to be in progress.
            var semaphore = (SemaphoreSlim)typeof(RoutingService).GetField("_semaphore", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            semaphore.Wait();
            try
            {
                // The back message is sent from another thread. Wait returns true only if Send
                // came back within two seconds, without waiting for the held semaphore.
                Assert.True(Task.Run(() => MessagingCenter.Send<object, string>(this, "Show Page", "Show Previous Page")).Wait(TimeSpan.FromSeconds(2)));
            }
            finally
            {
                semaphore.Release();
            }
            // The page only pops after the semaphore is released.
            AppFixture.WaitFor(() => ModalStack.Count == 0);
            Assert.Empty(ModalStack);
        }

        [Fact]
        public void Each_day_of_the_non_conformity_calendar_taps_with_its_own_index()
        {
            var page = new NCDaysDetailPage();
            // SendAppearing runs the page's appearing logic, as when the page is shown.
            page.SendAppearing();

            var taps = page.FindByName<Grid>("CalendarGrid").Children.SelectMany(day => day.GestureRecognizers).OfType<TapGestureRecognizer>().ToList();

            Assert.All(taps, tap => Assert.Same(((NCDaysDetailViewModel)page.BindingContext).TapCalendarDayCommand, tap.Command));
            // Distinct allows several cells to share a parameter. The sorted set must still be
            // exactly 0 through 41, each an int. Cast to object is needed because CommandParameter
            // is typed object.
            Assert.Equal(Enumerable.Range(0, 42).Cast<object>(), taps.Select(tap => tap.CommandParameter).Distinct().OrderBy(index => index as int?));
        }

        [Fact]
        public void Tapping_an_hour_of_the_time_entry_reel_reaches_the_page_view_model()
        {
            var page = new TimeEntryPage();
            page.SendAppearing();

            // Takes the first grid bound to an HourOfDay item from the reel.
            var hour = page.Descendants().OfType<Grid>().First(grid => grid.BindingContext is HourOfDay);
            var tap = hour.GestureRecognizers.OfType<TapGestureRecognizer>().First();
            Assert.Same(((TimeEntryViewModel)page.BindingContext).TapHourOfDayCommand, tap.Command);
        }

        [Fact]
        public void Each_list_row_builds_from_the_template_of_its_item_type_and_reaches_its_item()
        {
            var today = new TodayPage();
            today.SendAppearing();
            // Today's list fills asynchronously. WaitFor gives it up to ten seconds and never
            // fails by itself, so a missing Action row shows up in the checks below.
            AppFixture.WaitFor(() => ((TodayViewModel)today.BindingContext).WorkSegmentsList.Any(item => item.Type == ListControlItemType.Action));
            var settings = new SettingsPage();
            var schedule = ScheduleBeingChanged();
            var pages = new Page[] { today, settings, new AccountSettingsPage(), new CopySchedulePage(schedule), new WatchkeeperDetailsPage(schedule) };

            foreach (var (item, template, row) in pages.SelectMany(Rows))
            {
                // The template's resource key follows the item type. For example, an Action item
                // must come from "ActionTemplate".
                Assert.Equal(item.Type + "Template", template);
                if (item.Type == ListControlItemType.Action)
                    Assert.Same(item.CallbackCommand, row.GestureRecognizers.OfType<TapGestureRecognizer>().Single().Command);
                foreach (var toggle in row.Descendants().OfType<Switch>())
                {
                    // Flips the switch, checks that the item's Data followed it, then flips it
                    // back so the shared state is unchanged.
                    toggle.IsToggled = !toggle.IsToggled;
                    Assert.Equal(toggle.IsToggled, item.Data);
                    toggle.IsToggled = !toggle.IsToggled;
                }
                foreach (var picker in row.Descendants().OfType<Picker>())
                {
                    var data = item.Data;
                    picker.SelectedItem = item.Items.Last();
                    Assert.Equal(item.Items.Last(), item.Data);
                    // Restores the item's Data to its value before the picker changed it.
                    item.Data = data;
                }
            }

            // Single requires exactly one Today row whose data is a timeline segment.
            TapOpens<EditSegmentPage>(Rows(today).Single(row => row.Item.Data is TimelineSegment).Row);
            GoBack();
            TapOpens<UpcomingEventsPage>(Rows(settings).Single(row => row.Item.Label == "Upcoming Events").Row);
            GoBack();
        }

        [Fact]
        public async Task A_past_day_of_time_entry_takes_a_typed_comment_and_its_period_opens_edit_segment()
        {
            var timeEntry = await PastDayOfTimeEntryWorked4To8();

            timeEntry.Descendants().OfType<Editor>().Single().Text = "Bunkering";
            Assert.Equal("Bunkering", ((TimeEntryViewModel)timeEntry.BindingContext).Comment);

            TapOpens<EditSegmentPage>(Rows(timeEntry).Single().Row);
            GoBack();
        }

        [Fact]
        public async Task Choosing_an_earlier_start_of_a_period_keeps_its_end()
        {
            var timeEntry = await PastDayOfTimeEntryWorked4To8();
            var edit = TapOpens<EditSegmentPage>(Rows(timeEntry).Single().Row);

            // Picks 02:00 as the new start, earlier than the period's 04:00.
            edit.Descendants().OfType<Picker>().Single(picker => picker.AutomationId == "StartTimePicker").SelectedItem = TimeSpan.FromHours(2);

            var segment = (EditSegmentViewModel)edit.BindingContext;
            // Expected: start 02:00, end still 08:00.
            Assert.Equal((TimeSpan.FromHours(2), TimeSpan.FromHours(8)), (segment.SelectedStartTime, segment.SelectedEndTime));
            Assert.Equal(TimeSpan.FromHours(8), edit.Descendants().OfType<Picker>().Single(picker => picker.AutomationId == "EndTimePicker").SelectedItem);
            GoBack();
        }

        [Fact]
        public void After_signing_in_again_an_inbound_message_is_handled_once()
        {
            var app = _fixture.App;
            var first = app.MainPage;
            // Offline, this sign-in lands on a new MasterDetail, different from the first one.
            App.LocateInstance<IMessagingService>().NavigateToPage(this, "Login"); // the sign-in again, a second main page
            AppFixture.WaitFor(() => app.MainPage is MasterDetail && app.MainPage != first);
            var second = app.MainPage;
            var alerts = 0;
            // Counts only "Schedule Updated" alerts, and answers an alert with true when it has an
            // accept button.
            Page.AlertAnswer = (title, message, accept, cancel) =>
            {
                alerts += title == "Schedule Updated" ? 1 : 0;
                return accept != null;
            };
            try
            {
                // The backend's ScheduleUpdated, as the realtime channel hands it on: it stores the schedule, then signs in again.
                var schedule = JsonConvert.SerializeObject(new PriteTec.Sync.Model.Payloads.CrewSchedule { Id = 1, ActiveFrom = DateTime.Today.AddMonths(-3) });
                var client = App.LocateInstance<IRealtimeClient>();
                // Calls the client's private handler directly, as if the message had arrived from
                // the channel.
                client.GetType().GetMethod("OnMessageReceived", BindingFlags.NonPublic | BindingFlags.Instance)
                      .Invoke(client, new object[] { new IO.Ably.Message("ScheduleUpdated", schedule) { ClientId = "pritetec-api-client" } });
                AppFixture.WaitFor(() => app.MainPage is MasterDetail && app.MainPage != second);

                // Exactly one alert, even though the app has signed in twice by now.
                Assert.Equal(1, alerts);
            }
            finally
            {
                Page.AlertAnswer = null;
                // Puts back the seeded crew schedules so the stored schedule of later tests is the
                // one the fixture seeded.
                new DatabaseClient().Get().InsertOrReplace(new DbObjectsMocker().MockCrewSchedules());
            }
        }

        [Theory]
        [InlineData(typeof(AboutPage), true)]
        [InlineData(typeof(AccountSettingsPage), true)]
        [InlineData(typeof(ChangeSchedulePage), true)]
        [InlineData(typeof(CopySchedulePage), true)]
        [InlineData(typeof(DashboardPage), true)]
        [InlineData(typeof(DepartVesselPage), true)]
        [InlineData(typeof(GetStartedPage), true)]
        [InlineData(typeof(JoinVesselPage), false)] // offered only off a vessel; the stored seafarer is on board
        [InlineData(typeof(LicencePage), true)]
        [InlineData(typeof(NCDaysDetailPage), true)]
        [InlineData(typeof(SendFeedbackPage), true)]
        [InlineData(typeof(SettingsPage), true)]
        [InlineData(typeof(TimeEntryPage), true)]
        public void Each_page_inflates_binds_its_view_model_and_appears(Type pageType, bool appears)
        {
            // CopySchedulePage needs a schedule being changed. Every other page here is built
            // through its parameterless constructor.
            var page = pageType == typeof(CopySchedulePage) ? new CopySchedulePage(ScheduleBeingChanged()) : (Page)Activator.CreateInstance(pageType);

            Assert.NotNull(page.BindingContext);
            if (appears)
                page.SendAppearing();
        }

        private ChangeScheduleViewModel ScheduleBeingChanged()
        {
            var schedule = App.LocateInstance<ChangeScheduleViewModel>();
            // Init takes the width of the shared app's main page.
            schedule.Init(_fixture.App.MainPage.Width);
            return schedule;
        }

        // A day before today on the Time Entry page, with one period worked, 04:00 to 08:00, as Create Segment stores it.
        private static async Task<TimeEntryPage> PastDayOfTimeEntryWorked4To8()
        {
            var page = new TimeEntryPage();
            page.SendAppearing();
            var timeEntry = (TimeEntryViewModel)page.BindingContext;
            var day = App.LocateInstance<IDateTimeProviderService>().DateNow.AddDays(-1);
            // When yesterday lies in the previous month, for example when today is the 1st, the
            // calendar first steps back one month.
            if (timeEntry.DaysOfMonth.All(d => d.Date != day))
                timeEntry.TapPrevMonthCommand.Execute(null);
            await timeEntry.OnSelectedDayOfMonthCommand(timeEntry.DaysOfMonth.Single(d => d.Date == day));
            // Stores the 04:00 to 08:00 period for the selected day.
            await timeEntry.UpdateWorkSegments(new List<TimelineSegment> { TimelineSegment.CreateWork(day.AddHours(4), day.AddHours(8)) });
            return page;
        }

        // The rows of each list on the page, as the list view makes them: its template (or the one its selector picks for the item), bound to the item.
        private static IEnumerable<(ListControlItem Item, string Template, View Row)> Rows(Page page)
            => page.Descendants().OfType<ListControl>().SelectMany(control =>
            {
                var list = control.FindByName<ListView>("ItemsListview");
                return list.ItemsSource.Cast<ListControlItem>().Select(item =>
                {
                    // A selector picks a template per item. Otherwise the list's single template
                    // serves every row.
                    var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
                    var cell = (ViewCell)template.CreateContent();
                    cell.BindingContext = item;
                    // The key is found by matching the template instance among the control's
                    // resources. First throws if the template is not one of them.
                    return (item, control.Resources.First(resource => resource.Value == template).Key, cell.View);
                }).ToList();
            });

        // Taps the row and returns the page its tap opened on top of the modal stack.
        private T TapOpens<T>(View row) where T : Page
        {
            // Single requires the row to carry exactly one tap recognizer.
            row.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(row);
            AppFixture.WaitFor(() => ModalStack.LastOrDefault() is T);
            return Assert.IsType<T>(ModalStack.Last());
        }

        private IReadOnlyList<Page> ModalStack => _fixture.App.MainPage.Navigation.ModalStack;

        private void GoBack()
        {
            // Pops one page, then waits for the stack to empty, so it expects exactly one modal to
            // be open.
            MessagingCenter.Send<object, string>(this, "Show Page", "Show Previous Page");
            AppFixture.WaitFor(() => ModalStack.Count == 0);
        }
    }
}
