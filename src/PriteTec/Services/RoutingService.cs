/*
 * Routes the application's navigation requests, which arrive as "Show Page" messages carrying a
 * page-name string. SetupRouting subscribes once, and each message is sorted into one of four
 * routes: push or pop a modal page, replace the root MainPage, swap the detail page of the current
 * master-detail page, or show an error page. The modal and menu routes require MainPage to already
 * be a MasterDetailPage. A static semaphore lets only one modal push or pop run at a time.
 */
using PriteTec.Core;
using PriteTec.Core.Services;
using PriteTec.Core.ViewModels;
using PriteTec.Pages;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PriteTec.Services
{
    public class RoutingService : IRoutingService
    {
        /// <summary>
        /// Static with a count of one, so one modal operation runs at a time across every
        /// RoutingService instance, not just this one.
        /// </summary>
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private readonly Application _app;
        private readonly IMessagingService _messagingService;
        private readonly IAppCenterReporterService _appCenterReporterService;

        public RoutingService(Application app,
             IMessagingService messagingService,
             IAppCenterReporterService appCenterReporterService)
        {
            _app = app;
            _messagingService = messagingService;
            _appCenterReporterService = appCenterReporterService;
        }

        public void SetupRouting()
        {
            // Subscribes with object as the sender type, so a message from any sender is handled,
            // and that sender is handed on to modal page constructors. The handler is an async
            // lambda, so the caller of Send does not wait for navigation to finish.
            MessagingCenter.Subscribe<object, string>(
                _app,
                "Show Page",
                async (sender, pageMessage) =>
            {
                // The three case groups match the names handled by PushModalAsync,
                // NavigateToNonMenuPage and NavigateToMenuPage. Any other string, including error
                // names such as "NoSeafarer", falls to the default and replaces MainPage with an
                // error page.
                switch (pageMessage)
                {
                    case "Switch Open Timeline Segment":
                    case "Create Segment":
                    case "Edit Segment":
                    case "NC's Detail":
                    case "NC Days Calendar Month Detail":
                    case "Timesheet Details":
                    case "Licence":
                    case "Send Feedback":
                    case "Upcoming Events":
                    case "Change Schedule":
                    case "Copy Schedule":
                    case "Watchkeeper Details":
                        await PushModalAsync(pageMessage, sender);
                        break;
                    case "Default":
                    case "DefaultOffline":
                    case "Login":
                    case "Logout":
                    case "Get Started":
                    case "What's New":
                        NavigateToNonMenuPage(pageMessage);
                        break;
                    case "Today":
                    case "Time Entry":
                    case "Dashboard":
                    case "Timesheets":
                    case "Depart Vessel":
                    case "Join Vessel":
                    case "About":
                    case "Settings":
                    case "User Manual":
                    case "AccountSettings":
                        NavigateToMenuPage(pageMessage);
                        break;
                    case "Show Previous Page":
                        await PopModalAsync();
                        break;
                    default:
                        NavigateToErrorPage(pageMessage);
                        break;
                }
            });
        }



        /// <summary>
        /// Replaces the whole root page, discarding the current navigation stack. "Default" and
        /// "DefaultOffline" both build the same MasterDetail root.
        /// </summary>
        private void NavigateToNonMenuPage(string pageMessage)
        {
            switch (pageMessage)
            {
                case "Default":
                case "DefaultOffline":
                    _app.MainPage = new MasterDetail();
                    break;
                case "Login":
                    _app.MainPage = new LoginPage();
                    break;
                case "Logout":
                    _app.MainPage = new LogoutPage();
                    break;
                case "Get Started":
                    _app.MainPage = new GetStartedPage();
                    break;
                case "What's New":
                    _app.MainPage = new WhatIsNewPage();
                    break;
            }
            ((MessagingService)_messagingService).SetMainPage(_app.MainPage);
        }

        /// <summary>
        /// Changes only the detail area of the existing master-detail root, so the master menu and
        /// MainPage stay the same.
        /// </summary>
        private void NavigateToMenuPage(string pageMessage)
        {
            Page menuPage;

            switch (pageMessage)
            {
                case "Today":
                    menuPage = new TodayPage();
                    break;
                case "Time Entry":
                    menuPage = new TimeEntryPage();
                    break;
                case "Dashboard":
                    menuPage = new DashboardPage();
                    break;
                case "Timesheets":
                    menuPage = new TimesheetsPage();
                    break;
                case "Depart Vessel":
                    menuPage = new DepartVesselPage();
                    break;
                case "Join Vessel":
                    menuPage = new JoinVesselPage();
                    break;
                case "About":
                    menuPage = new AboutPage();
                    break;
                case "Settings":
                    menuPage = new SettingsPage();
                    break;
                case "User Manual":
                    menuPage = new UserManualPage();
                    break;
                case "AccountSettings":
                    menuPage = new AccountSettingsPage();
                    break;
                default:
                    // This branch is never reached from SetupRouting, because only the ten names
                    // above are routed here.
                    menuPage = new ErrorPage();
                    break;
            }

            // The as cast yields null when MainPage is not a MasterDetailPage, for example after
            // Login or an error page replaced it. The next line would then throw a
            // NullReferenceException outside any handler.
            var masterPage = _app.MainPage as MasterDetailPage;
            // A new NavigationPage wraps each menu page, so the previous detail page's back stack
            // is not kept.
            masterPage.Detail = new NavigationPage(menuPage);
            // Closes the slide-out menu so the newly chosen page is visible.
            masterPage.IsPresented = false;
        }

        /// <summary>
        /// Sets MainPage directly, so after an error screen the menu and modal routes cannot find a
        /// MasterDetailPage until a "Default" message restores one.
        /// </summary>
        private void NavigateToErrorPage(string pageMessage)
        {
            ErrorPage errorPage;

            switch (pageMessage)
            {
                case "DefaultError":
                    errorPage = new ErrorPage("Looks like we're having some trouble, please login again.");
                    break;
                case "NoInternetError":
                    errorPage = new ErrorPage("No internet connection detected. You need an internet connection to login to the app.");
                    break;
                case "NoSeafarer":
                    errorPage = new ErrorPage("Authentication only available for registered seafarers, please contact support and try to login again.");
                    break;
                case "SeafarerAccountReadError":
                    errorPage = new ErrorPage("Your seafarer account setup is incomplete, please contact your Crew Manager and try to login again.");
                    break;
                case "SeafarerAccountUpdateError":
                    errorPage = new ErrorPage("Authentication only available for registered seafarers, please contact support and try to login again.");
                    break;
                case "AnotherUserAuthenticated":
                    errorPage = new ErrorPage("A different user is already logged in in this device. Please contact support.");
                    break;
                case "AuthClientError":
                    errorPage = new ErrorPage("An error occurred whilst logging in. Please try again or contact support if the issue persists.");
                    break;
                case "LoginConnectionIssueError":
                    errorPage = new ErrorPage("Unable to login due to connection issues. Please try again or contact support if the issue persists.");
                    break;
                case "AccountNotReadyError":
                    errorPage = new ErrorPage("Your account is not set up correctly. Please contact your management office.");
                    break;
                default:
                    // Any name not listed, for example a misspelled page name, gets an ErrorPage
                    // built with no message.
                    errorPage = new ErrorPage();
                    break;
            }

            _app.MainPage = errorPage;
        }




        /// <summary>
        /// The page is built before the semaphore is taken. Senders are converted with as, so a
        /// sender of the wrong type passes null to the page's constructor instead of failing here.
        /// </summary>
        private async Task PushModalAsync(string pageMessage, object sender)
        {
            Page modalPage;

            switch (pageMessage)
            {
                case "Switch Open Timeline Segment":
                    modalPage = new SwitchOpenSegmentPage(sender as TodayViewModel);
                    break;
                case "Create Segment":
                    modalPage = new CreateSegmentPage(sender as ISegmentDetailsViewModel);
                    break;
                case "Edit Segment":
                    modalPage = new EditSegmentPage(sender as ISegmentDetailsViewModel);
                    break;
                case "NC's Detail":
                    modalPage = new NCsDetailPage(sender as INCsDetail);
                    break;
                case "NC Days Calendar Month Detail":
                    modalPage = new NCDaysDetailPage();
                    break;
                case "Timesheet Details":
                    modalPage = new TimesheetDetailsPage(sender as TimesheetsViewModel);
                    break;
                case "Licence":
                    modalPage = new LicencePage();
                    break;
                case "Send Feedback":
                    modalPage = new SendFeedbackPage();
                    break;
                case "Upcoming Events":
                    modalPage = new UpcomingEventsPage();
                    break;
                case "Change Schedule":
                    modalPage = new ChangeSchedulePage();
                    break;
                case "Copy Schedule":
                    modalPage = new CopySchedulePage(sender as ICopySchedule);
                    break;
                case "Watchkeeper Details":
                    modalPage = new WatchkeeperDetailsPage(sender as IWatchkeeperDetails);
                    break;
                default:
                    // Not reachable through SetupRouting, whose modal case list matches this
                    // switch exactly.
                    throw new ArgumentOutOfRangeException(nameof(pageMessage));
            }

            // Waits for any earlier push or pop to complete, so quick repeated requests are
            // applied in turn rather than together.
            await _semaphore.WaitAsync();
            try
            {
               // Pushes onto the detail page's navigation. If MainPage is not a MasterDetailPage,
               // the resulting exception is caught below and reported instead of crashing.
               await (_app.MainPage as MasterDetailPage).Detail.Navigation.PushModalAsync(modalPage, true);
            }
            catch (Exception ex)
            {
                var param = new List<string>();

                if (modalPage != null)
                    param.Add(modalPage.ToString());

                // Reports the failure with the page's ToString text as the only parameter, and
                // does not rethrow, so the message handler ends normally.
                _appCenterReporterService.ReportException(ex, param);
            }
            finally
            {
                // Releasing in finally keeps a failed push from leaving the semaphore held, which
                // would block every later push and pop.
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Removes the top modal page from the detail navigation. It uses the same semaphore as
        /// PushModalAsync, so a pop never overlaps a push that is still running.
        /// </summary>
        private async Task PopModalAsync()
        {
            await _semaphore.WaitAsync();
            try
            {
                await (_app.MainPage as MasterDetailPage).Detail.Navigation.PopModalAsync(true);
            }
            catch(Exception ex)
            {
                // No page is known here, so the exception is reported with an empty parameter
                // list.
                _appCenterReporterService.ReportException(ex, new List<string>());
            }
            finally
            {
                _semaphore.Release();
            }
        }
    }
}
