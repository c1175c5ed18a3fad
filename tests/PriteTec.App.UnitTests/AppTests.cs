using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using PriteTec.Core.Models.DisplayModels;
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
            var main = Assert.IsType<MasterDetail>(_fixture.StartPage);
            Assert.IsType<TodayPage>(((NavigationPage)main.Detail).CurrentPage);
        }

        [Fact]
        public void A_show_page_message_opens_the_page_with_its_view_model_loaded()
        {
            MessagingCenter.Send<object, string>(this, "Show Page", "Licence");

            var page = Assert.IsType<LicencePage>(ModalStack.Last());
            var licence = Assert.IsType<LicenceViewModel>(page.BindingContext);
            Assert.Contains(page.Descendants().OfType<Label>(), label => label.Text == licence.LicenceText && !string.IsNullOrEmpty(label.Text));
            GoBack();
        }

        [Fact]
        public void Going_back_does_not_block_while_a_page_is_being_pushed()
        {
            MessagingCenter.Send<object, string>(this, "Show Page", "Licence");
            var semaphore = (SemaphoreSlim)typeof(RoutingService).GetField("_semaphore", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            semaphore.Wait();
            try
            {
                Assert.True(Task.Run(() => MessagingCenter.Send<object, string>(this, "Show Page", "Show Previous Page")).Wait(TimeSpan.FromSeconds(2)));
            }
            finally
            {
                semaphore.Release();
            }
            AppFixture.WaitFor(() => ModalStack.Count == 0);
            Assert.Empty(ModalStack);
        }

        [Fact]
        public void Each_day_of_the_non_conformity_calendar_taps_with_its_own_index()
        {
            var page = new NCDaysDetailPage();
            page.SendAppearing();

            var taps = page.FindByName<Grid>("CalendarGrid").Children.SelectMany(day => day.GestureRecognizers).OfType<TapGestureRecognizer>().ToList();

            Assert.All(taps, tap => Assert.Same(((NCDaysDetailViewModel)page.BindingContext).TapCalendarDayCommand, tap.Command));
            Assert.Equal(Enumerable.Range(0, 35).Cast<object>(), taps.Select(tap => tap.CommandParameter).Distinct().OrderBy(index => index as int?));
        }

        [Fact]
        public void Tapping_an_hour_of_the_time_entry_reel_reaches_the_page_view_model()
        {
            var page = new TimeEntryPage();
            page.SendAppearing();

            var hour = page.Descendants().OfType<Grid>().First(grid => grid.BindingContext is HourOfDay);
            var tap = hour.GestureRecognizers.OfType<TapGestureRecognizer>().First();
            Assert.Same(((TimeEntryViewModel)page.BindingContext).TapHourOfDayCommand, tap.Command);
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
            var page = pageType == typeof(CopySchedulePage) ? new CopySchedulePage(ScheduleBeingChanged()) : (Page)Activator.CreateInstance(pageType);

            Assert.NotNull(page.BindingContext);
            if (appears)
                page.SendAppearing();
        }

        private ChangeScheduleViewModel ScheduleBeingChanged()
        {
            var schedule = App.LocateInstance<ChangeScheduleViewModel>();
            schedule.Init(_fixture.App.MainPage.Width);
            return schedule;
        }

        private IReadOnlyList<Page> ModalStack => _fixture.App.MainPage.Navigation.ModalStack;

        private void GoBack()
        {
            MessagingCenter.Send<object, string>(this, "Show Page", "Show Previous Page");
            AppFixture.WaitFor(() => ModalStack.Count == 0);
        }
    }
}
