/*
 * Holds navigation identifiers as strings: three top-level action names plus nested groups for
 * action, error, menu and modal pages. Every value is distinct across all the groups, so one
 * string identifies one target; keep that true when adding entries. Values cannot be derived from
 * the constant names, because some are spaced ("Get Started"), some are joined ("AccountSettings")
 * and most drop the Show and Page words.
 */
namespace PriteTec.Core.Models.DisplayModels
{
    public static class Navigation
    {
        #region Constants

        public const string LaunchPDFViewer = "Launch PDF Viewser";
        public const string ShowPage = "Show Page";
        public const string ShowPreviousPage = "Show Previous Page";

        public static class ActionPage
        {
            public const string ShowDefaultPage = "Default";
            public const string ShowDefaultPageOffline = "DefaultOffline";
            public const string ShowLoginPage = "Login";
            public const string ShowLogoutPage = "Logout";
            public const string ShowGetStartedPage = "Get Started";
            public const string ShowWhatIsNewPage = "What's New";
        }

        /// <summary>
        /// Error values drop the Show and Page words, so ShowLoginConnectionIssueErrorPage maps to
        /// "LoginConnectionIssueError".
        /// </summary>
        public static class ErrorPage
        {
            public const string ShowDefaultErrorPage = "DefaultError";
            public const string ShowNoInternetErrorPage = "NoInternetError";
            public const string ShowNoSeafarerPage = "NoSeafarer";
            public const string ShowSeafarerAccountReadErrorPage = "SeafarerAccountReadError";
            public const string ShowSeafarerAccountUpdateErrorPage = "SeafarerAccountUpdateError";
            public const string ShowAnotherUserAuthenticatedPage = "AnotherUserAuthenticated";
            public const string ShowAuthClientErrorPage = "AuthClientError";
            public const string ShowLoginConnectionIssueErrorPage = "LoginConnectionIssueError";
            public const string ShowAccountNotReadyErrorPage = "AccountNotReadyError";
        }

        public static class MenuPage
        {
            public const string ShowTodayPage = "Today";
            public const string ShowDashboardPage = "Dashboard";
            public const string ShowTimesheetsPage = "Timesheets";
            public const string ShowTimeEntryPage = "Time Entry";
            public const string ShowSettingsPage = "Settings";
            public const string ShowAboutPage = "About";
            public const string ShowDepartVesselPage = "Depart Vessel";
            public const string ShowJoinVesselPage = "Join Vessel";
            public const string ShowUserManualPage = "User Manual";
            public const string ShowAccountSettingsPage = "AccountSettings";
        }

        public static class ModalPage
        {
            public const string ShowSwitchOpenTimelineSegmentPage = "Switch Open Timeline Segment";
            public const string ShowCreateSegmentPage = "Create Segment";
            public const string ShowEditSegmentPage = "Edit Segment";
            /// <summary>
            /// The apostrophe is part of the value, so matching needs the exact text.
            /// </summary>
            public const string ShowNCsDetailPage = "NC's Detail";
            public const string ShowNCDaysCalendarMonthDetailPage = "NC Days Calendar Month Detail";
            public const string ShowTimesheetDetailsPage = "Timesheet Details";
            public const string ShowLicencePage = "Licence";
            public const string ShowSendFeedbackPage = "Send Feedback";
            public const string ShowUpcomingEventsPage = "Upcoming Events";
            public const string ShowChangeSchedulePage = "Change Schedule";
            public const string ShowCopySchedulePage = "Copy Schedule";
            public const string ShowWatchkeeperDetailsPage = "Watchkeeper Details";
        }

        #endregion Constants
    }
}
