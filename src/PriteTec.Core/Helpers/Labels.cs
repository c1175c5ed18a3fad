/*
 * Holds the app's user-facing text as compile-time string constants, grouped in nested static
 * classes by page, dialog or feature, so callers write paths such as Labels.TodayPage.Start.
 * Nothing here runs or keeps state. Because each value is a const, the compiler copies the text
 * into every place that reads it, and an assembly that uses a label keeps the old text until it is
 * rebuilt. Most entries are whole sentences. Some are composite format strings with {0} or {1}
 * slots, some are fragments meant to sit beside other values, and a few take their text from
 * WorkType constants. SendFeedbackLabels and UserPromptLabels sit beside Labels, not inside it.
 */
namespace PriteTec.Core.Helpers
{
	/// <summary>
	/// Labels is static and holds only nested types, so it cannot be created and only groups names.
	/// Members with the same name in different groups, such as Close or Cancel, are separate
	/// constants even when their text matches. Editing one never changes another.
	/// </summary>
	public static class Labels
	{
		/// <summary>
		/// Modal is a plain class rather than static like its siblings. Its members are consts, so
		/// they are still read through the type name, for example Labels.Modal.SaveButtonText, and
		/// an instance would add nothing.
		/// </summary>
		public class Modal
		{
			public const string BackButtonText = "Back";
			public const string CancelButtonText = "Cancel";
			public const string SaveButtonText = "Save";
			public const string SendButtonText = "Send";
		}

		/// <summary>
		/// Several contact lines hold a caption and its value in one literal, such as the line that
		/// starts "Support: ". A caller shows them whole, and changing one detail means editing the
		/// entire string.
		/// </summary>
		public static class AboutPage
		{
			public const string SupportAndHelp = "Support and Help";
			public const string Copyright = "Copyright Tidemark Shipping Council and Harbourline Software";
			public const string Email = "Email";
			public const string SupportEmail = "Support: support@tidemark.example";
			public const string SalesEmail = "Sales: sales@tidemark.example";
			public const string MainOfficeSupportHours = "Main Office & Support Hours";
			public const string SupportHours = "Monday - Friday: 9AM to 6PM (GMT)";
			public const string Telephone = "Telephone";
			public const string Level1SupportTelephone = "Level 1 Support: +44 (0)20 7946 0000";
			public const string GetStarted = "Get Started";
			public const string SendFeedback = "Send Feedback";
			public const string License = "License";
			public const string ApplicationVersion = "Application Version";
		}

		/// <summary>
		/// ConnectionStatusLabel and ConnectionStatusTitle hold identical text but are two
		/// constants, so they can drift apart if only one is edited.
		/// </summary>
		public static class AccountSettingsPage
		{
			public const string UserDetails = "User Details";
			public const string ServiceDetails = "Service Details";

			public const string ConnectionStatusLabel = "Connection Status";

			/// <summary>
			/// The connection and sync status lines are complete phrases with no format slots, so
			/// they are shown exactly as written.
			/// </summary>
			public const string NoInternet = "No internet connection detected";
			public const string Online = "You are currently Online";
			public const string DisconnectedMessage = "Disconnected from sync server";
			public const string PendingDataMessage = "Pending Data to be synced";
			public const string SyncingData = "Syncing Data";

			public const string Logout = "Logout";
			public const string SyncData = "Sync";
			public const string LastDataSyncTitle = "Last Data Sync";
			public const string GoOnline = "Go Online";
			public const string ConnectionStatusTitle = "Connection Status";
			public const string AdvancedSettings = "Advanced Settings";
			public const string ManualSyncMessage = "Manual Sync";

			public const string NoLastSyncDate = "Not yet synced";

			public const string SeaService = "Sea Service";

			public const string Indefinite = "Indefinite";

			public const string NoActiveSeaService = "No Active Sea Service";

			/// <summary>
			/// Title, Message, Accept and Cancel together make up one confirmation dialog. Title
			/// and Accept share the same text but stay separate constants.
			/// </summary>
			public static class ManualSyncAlert
			{
				public const string Title = "Manual Sync";
				public const string Message = "Proceed with manual sync option only if you can't Go Online.";
				public const string Accept = "Manual Sync";
				public const string Cancel = "Cancel";
			}

			public static class OfflineAlert
			{
				public const string Title = "Offline User";
				public const string Message = "Tidemark Watchkeeper 4 could not detect an available internet connection. Please check your settings and try again.";
				public const string Close = "Close";
			}

			/// <summary>
			/// This alert has only a Close caption and no accept caption, so the dialog built from
			/// it can only be dismissed.
			/// </summary>
			public static class PendingUpdatesAlert
			{
				public const string Title = "Pending updates";
                public const string Message = "You cannot logout with pending updates. Go online and try again or contact support if the problem persists.";
				public const string Close = "Close";
			}
		}

		public static class ChangeSchedulePage
		{
			public const string ChangeSchedule = "Change Schedule";
			public const string StartChangeSchedule = "Start Change Schedule";
			/// <summary>
			/// A const may take its value from another const, here WorkType.Work, even though
			/// WorkType is declared further down the file. The compiler resolves the chain, and a
			/// reference that loops back on itself would not compile. Editing WorkType.Work changes
			/// this label and TimeEntryPage.TotalWork together.
			/// </summary>
			public const string TotalWork = WorkType.Work;
			public const string TotalRest = WorkType.Rest;
			public const string AddWorkSegment = "Add work segment";
			/// <summary>
			/// This repeats the text of ChangeSchedule as its own constant, so the dialog title and
			/// the page title can be reworded separately.
			/// </summary>
			public const string ChangeScheduleNoEditModeTitle = "Change Schedule";
			public const string ChangeScheduleNoEditModeMessage = "Change Schedule is not editable at the moment. Click on Start Change Schedule to start editing.";
			public const string Close = "Close";
			public const string Compliant = "Compliant";
			public const string NonConformities = "Non-conformities";
			public const string UnableToSaveTitle = "Error";
			public const string UnableToSaveMessage = "Unable to save a Non-Conforming schedule.";
			/// <summary>
			/// Concatenating const strings with + is folded into one literal at compile time, so
			/// the split exists only for readability. The space at the end of the first piece is
			/// what separates "before" from "saving". Dropping it would run the words together.
			/// </summary>
			public const string NonValidatedWatchkeeper = "You need to confirm the watchkeeper configuration before " +
				"saving the schedule.";
			public const string UnsavedChangesTitle = "Unsaved Changes";
			public const string UnsavedChangesMessage = "All unsaved changes will be lost.";
			public const string UnsavedChangesLeavePage = "Close and Discard";
			public const string UnsavedChangesStayAndEdit = "Stay and Edit";
			public const string Watchkeeper = "Watchkeeper";
			public const string ClickToConfirm = "Click to confirm";
			public const string CopySchedule = "Copy Schedule to other days";
		}

		/// <summary>
		/// Most entries here are phrase fragments with no number of their own: they start in lower
		/// case or stop mid-sentence, so they only read correctly next to other text. Compliant and
		/// NonCompliant are upper-case status words, separate from the mixed-case Compliant labels
		/// on other pages.
		/// </summary>
		public static class Compliance
		{
			public const string MoreThanUpper = "More than";
			public const string OfTotalWork24hPeriod = "of total work in 24h period";
			public const string WorkIn7dPeriod = "work in 7d period";
			public const string NoMinimum = "No minimum";
			public const string ConsecutiveRestPeriod = "consecutive rest period";
			public const string LessThan = "Less than";
			public const string TotalRestIn24hPeriod = "total rest in 24h period";
			public const string MinTotalRest2Periods = "Min total rest comprises more than 2 periods";
			public const string RestIn7dPeriod = "rest in 7d period";
			public const string TwoDayDerogation = "Two day derogation";
			public const string Compliant = "COMPLIANT";
			public const string NonCompliant = "NON-COMPLIANT";
			public const string CalculatingCompliance = "CALCULATING COMPLIANCE";
			public const string NoNewNCsToday = "No expected new NC's for today";
			/// <summary>
			/// This is a composite format string with one slot.
			/// string.Format(NCDaysForCalendarMonth, "March") yields "NC days for March". A format
			/// call that supplies no argument throws FormatException.
			/// </summary>
			public const string NCDaysForCalendarMonth = "NC days for {0}";
			public const string ConsiderRest = "Consider Rest";
			/// <summary>
			/// WorkUntil and RestUntil each take two arguments, filled in order.
			/// string.Format(WorkUntil, "14:30", "Tomorrow") yields "You can work until 14:30
			/// Tomorrow". Adding a {2} slot without a third argument would throw FormatException.
			/// </summary>
			public const string WorkUntil = "You can work until {0} {1}";
			public const string RestUntil = "You should rest until {0} {1}";
		}

		/// <summary>
		/// The day names are plain words. Schedule begins with an apostrophe and s, so it only
		/// reads correctly when appended to another word: "Monday" + Schedule gives "Monday's
		/// Schedule".
		/// </summary>
		public static class CopySchedulePage
		{
			public const string Monday = "Monday";
			public const string Tuesday = "Tuesday";
			public const string Wednesday = "Wednesday";
			public const string Thursday = "Thursday";
			public const string Friday = "Friday";
			public const string Saturday = "Saturday";
			public const string Sunday = "Sunday";
			public const string Copy = "Copy";
			public const string Schedule = "'s Schedule";
		}

		/// <summary>
		/// TotalWorkLabel ends in a colon while the two time labels do not, so any separator after
		/// the time labels comes from wherever they are shown.
		/// </summary>
		public static class CreateSegmentPage
		{
			public const string TotalWorkLabel = "Total Work:";
			public const string WorkStartsAtLabel = "Work starts at";
			public const string WorkEndsAtLabel = "Work ends at";
			public const string CreateSegmentButtonText = "Create Work Segment";
			/// <summary>
			/// As with other split literals, the trailing space inside the first piece keeps "be"
			/// and "merged" apart once the compiler folds the pieces together.
			/// </summary>
			public const string WarningMessageLabel = "Two or more work segments are intersecting and will be " +
				"merged";
		}

		/// <summary>
		/// Work and Rest repeat WorkType's text as their own literals. Unlike the TotalWork and
		/// TotalRest entries on other pages, they do not follow edits made to WorkType.
		/// </summary>
		public static class DashboardPage
		{
			public const string CurrentCalendarMonth = "Current Calendar Month";
			public const string PDFTimesheet = "PDF Timesheet";
			public const string Download = "Download";
			public const string Past24h = "Past 24 hours";
			public const string Work = "Work";
			public const string Rest = "Rest";
			public const string NoNCsTextPast24h = "No NC in the past 24 hours";
			public const string NCsTextPast24h = "Non-conformities in the past 24 hours";
			public const string Last7d = "7 days";
			public const string NoNCsTextLast7d = "No NC in the past 7 days";
			public const string NCsTextLast7d = "Non-conformities in the past 7 days";
			public const string NCsThisCalendarMonth = "NCs this month";
			public const string NCsDaysTotal = "NCs days total";
			public const string NCsConsecutiveNCDays = "Consecutive NC days";
			/// <summary>
			/// The two pieces fold into one sentence at compile time, joined by the trailing space
			/// of the first.
			/// </summary>
			public const string DashboardNotAvailableText = "Dashboard panel is only available during active " +
				"Sea Service Assigment periods";
		}

		/// <summary>
		/// UpcomingEndOfSeaServiceText and AlertMessage stop where a date would follow, with no
		/// slot and no trailing space. Any value joined after them needs its own separator.
		/// </summary>
		public static class DepartVesselPage
		{
			public const string UpcomingEndOfSeaServiceText = "Your Sea Service Assignment is scheduled to finish on";
			public const string UpcomingEndOfSeaServiceDescription = "Please contact your Crew Manager if you need to " +
				"depart before that date.";
			/// <summary>
			/// Three literals are folded into one paragraph. Every piece but the last ends in a
			/// space, and removing one of those spaces would merge two words.
			/// </summary>
			public const string Disclaimer = "To depart the vessel, please enter the departure date below. Please note, you " +
				"will be able to edit entries before this date but you won't be able to log hours after this date until you " +
				"rejoin a vessel.";
			public const string DepartureDateText = "Departure Date:";
			public const string DepartVesselButtonText = "Depart Vessel";
			public const string DepartureReasonText = "Reason:";
			public const string AlertTitle = "Departure Request";
			public const string AlertMessage = "You will be leaving the vessel from";
			public const string Depart = "Depart";
			public const string Cancel = "Cancel";
			public const string ErrorTitle = "Departure Error";
			public const string ErrorMessage = "There has been an error processing your departure request. Make sure you are " +
				"online and try again or contact support if the error persists.";
			/// <summary>
			/// ProcessedRequestText1 and ProcessedRequestText2 are two separate sentences kept as
			/// separate constants, each split across lines and folded at compile time.
			/// </summary>
			public const string ProcessedRequestText1 = "Your departure request is currently being processed. You should " +
				"receive a confrimation message shortly.";
			public const string ProcessedRequestText2 = "Click on Refresh if you have not received a confirmation after a few " +
				"seconds.";
			public const string RefreshButtonText = "Refresh";
			public const string RetryMessage = "Do you want to depart the vessel anyway?";
			public const string Close = "Close";

			/// <summary>
			/// The seven reason entries are plain option texts. The shown text is the whole value,
			/// so rewording an option changes the string itself.
			/// </summary>
			public static class ReasonsPicker
			{
				public const string LeavingTheVessel = "Leaving the Vessel";
				public const string Training = "Training";
				public const string OffPay = "Off Pay";
				public const string OnLeave = "On Leave";
				public const string Secondment = "Secondment";
				public const string Sick = "Sick";
				public const string Other = "Other";
			}
		}

		/// <summary>
		/// WorkStartedAtLabel and WorkStartsAtLabel differ only in tense. TotalWorkLabel duplicates
		/// the CreateSegmentPage entry as an independent constant.
		/// </summary>
		public static class EditSegmentPage
		{
			public const string TotalWorkLabel = "Total Work:";
			public const string WorkStartedAtLabel = "Work started at";
			public const string WorkStartsAtLabel = "Work starts at";
			public const string WorkEndedLabel = "Work ended at";
			public const string EditSegmentButtonText = "Save Work Segment";
			public const string DeleteSegmentButtonText = "Delete Work Segment";
			public const string DeleteSegmentConfirmTitle = "Delete Work Segment";
			public const string DeleteSegmentConfirmMessage = "Are you sure that you want to delete this work segment?";
			public const string Delete = "Delete";
			public const string Cancel = "Cancel";
		}

		/// <summary>
		/// The login error messages are complete sentences without slots. Logout and Close are the
		/// only button captions in this group.
		/// </summary>
		public static class Error
		{
			public const string DefaultError = "Looks like we're having some trouble, please login again.";
            public const string NoPhone = "Tidemark Watchkeeper 4 is only available for Mobile. Please contact support.";
            public const string NoInternet = "No internet connection detected. You need an internet connection to login to the app.";
            public const string NoSeafarer = "Authentication only available for registered seafarers, " +
                "please contact support and try to login again.";
            public const string SeafarerAccountReadError = "Your seafarer account setup is incomplete, please contact your Crew Manager and try to login again.";
            public const string AnotherUserAuthenticated = "A different user is already logged in in this " +
                "device. Please contact support.";
            public const string AuthClientError = "An error occurred whilst logging in. Please try again or " +
                "contact support if the issue persists.";
            public const string LoginConnectionIssueError = "Unable to login due to connection issues. Please try again or " +
                "contact support if the issue persists.";
            public const string AccountNotReadyError = "Your account is not set up correctly. Please contact your " +
                "management office.";

			public const string Logout = "Logout";
			public const string Close = "Close";
		}

		/// <summary>
		/// PageTitle, Skip and StartUsingPriteTec are stored in upper case, so they appear that way
		/// wherever they are shown as is.
		/// </summary>
		public static class GetStartedPage
		{
			public const string PageTitle = "GET STARTED";
			public const string Skip = "SKIP";
			public const string StartUsingPriteTec = "START USING TIDEMARK WATCHKEEPER 4";

			/// <summary>
			/// Description and Title share some member names, such as Welcome, Today, TimeEntry,
			/// Dashboard, Timesheets and Help. Description also has TodayCompliance and
			/// Notifications, while Title has Alerts, so the two lists do not pair one for one by
			/// name.
			/// </summary>
			public static class Carousel
			{
				public static class Description
				{
					public const string Welcome = "Easy Hour Logging";
					/// <summary>
					/// These verbatim strings contain no backslashes or doubled quotes, so the @
					/// prefix makes no difference to their text.
					/// </summary>
					public const string Today = @"Log your hours for today as you work. See your current compliance status in real time";
					public const string TodayCompliance = "Live compliance tracking lets you know how long you can work for, or how long you need to rest!";
					public const string Notifications = "Look out for notifications on your device!";
					public const string TimeEntry = @"Edit your historical hours. If you need to change previous days, no problem. Easily edit hours by tapping the vertically scrollable timebar.";
					public const string Dashboard = "Use the Dashboard to check your hours and compliance status over the last 2 weeks";
					public const string Timesheets = "Generate and View your timesheets on your phone. Electronically sign your timesheets";
					public const string Help = "Explore our Help guide from the main menu";
				}

				public static class Title
				{
					public const string Welcome = "Welcome to Tidemark Watchkeeper 4!";
					public const string Today = "Today Screen";
					public const string Alerts = "Alerts";
					public const string Dashboard = "Dashboard Screen";
					public const string TimeEntry = "Time Entry Screen";
					public const string Timesheets = "Timesheets Screen";
					public const string Help = "Where To Find Help";
				}
			}
		}

		/// <summary>
		/// UpcomingSeaServiceText and UpcomingSeaServiceDescription match the TodayPage entries
		/// word for word but are separate constants, so the two pages can be reworded apart.
		/// </summary>
		public static class JoinVesselPage
		{
			public const string UpcomingSeaServiceText = "Your next Sea Service Assignment is scheduled to start on";
			public const string UpcomingSeaServiceDescription = "Please contact your Crew Manager if you need to " +
				"onboard before that date.";
			public const string Disclaimer = @"Use this section to rejoin a vessel so that you can start to log new hours of work and rest.";
			public const string OnboardingDateText = "Onboarding Date:";
			public const string JoinVesselButtonText = "Join Vessel";
			public const string EditButtonText = "Edit";
			public const string VesselPickerText = "Vessel:";
			public const string AlertTitle = "Join Vessel Request";
			/// <summary>
			/// AlertMessage1, AlertMessage2 and AlertMessage3, read in number order, form a
			/// sentence with gaps: one value goes after each piece. None of the three carries a
			/// leading or trailing space, so the joining code must add the spacing.
			/// </summary>
			public const string AlertMessage1 = "You will join the";
			public const string AlertMessage2 = "as a";
			public const string AlertMessage3 = "from";
			public const string RankPickerText = "Rank:";
			public const string ErrorTitle = "Join Vessel Error";
			/// <summary>
			/// The two literals fold into one message at compile time. The space ending the first
			/// piece separates "are" from "online".
			/// </summary>
			public const string ErrorMessage = "There has been an error processing your onboard request. Make sure you are " +
				"online and try again or contact support if the error persists.";
			public const string ProcessedRequestText1 = "Your onboarding request is currently being processed. You should " +
				"receive a confrimation message shortly.";
			public const string ProcessedRequestText2 = "Click on Refresh if you have not received a confirmation after a few " +
				"seconds.";
			public const string RefreshButtonText = "Refresh";
			public const string RetryMessage = "Do you want to join the vessel anyway?";
			public const string JoinVessel = "Join Vessel";
			public const string Cancel = "Cancel";
			public const string Close = "Close";
		}

		public static class LoggingMode
		{
			public const string Title = "Logging Mode";
			public const string Manual = "Manual";
			public const string Auto = "Auto";
			public const string Logging = "Logging";
		}

		/// <summary>
		/// These strings are short progress and failure phrases. Only SlowConnectionOptions is
		/// split across pieces.
		/// </summary>
		public static class LoginPage
		{
			public const string Connecting = "Connecting";
			/// <summary>
			/// The \n is a regular escape, not a verbatim string, so this text contains a real line
			/// break and shows on two lines.
			/// </summary>
			public const string Reconnecting = "Trying to go online.\nThis process may take up to one minute";
			public const string SyncingData = "Syncing Data";
			public const string SendingInternalData = "Sending Internal Data";
			public const string ReceivingOnlineData = "Receiving Online Data";
			public const string Loading = "Loading";
			public const string Authenticating = "Authenticating";
			public const string UnableToConnect = "Unable to Connect";
			public const string SlowConnection = "This may be due to a poor or slow internet connection. Try again later";
			public const string NetworkConnectionError = "Network connection error";
			/// <summary>
			/// The trailing space in the first piece separates "connection." from "You" after the
			/// pieces are folded together.
			/// </summary>
			public const string SlowConnectionOptions = "This may be due to a poor or slow internet connection. " +
				"You can try to go online again or work offline and try later";
			public const string GoOnlineNow = "Go Online";
			public const string WorkOfflineNow = "Work Offline";
		}

		public static class LogoutPage
		{
			/// <summary>
			/// Despite its name, Logout holds the progress phrase "Logging out", not the
			/// single-word caption that AccountSettingsPage.Logout and Error.Logout hold.
			/// </summary>
			public const string Logout = "Logging out";
			public const string LogoutSuccessful = "You have successfully logged out.";
			public const string LogBackIn = "Click here to log back in again.";
		}

		/// <summary>
		/// The menu captions are independent of the page labels with matching text, such as
		/// JoinVesselPage.JoinVessel, so renaming a page title leaves its menu entry unchanged.
		/// </summary>
		public static class Menu
		{
			public const string Today = "Today";
			public const string Dashboard = "Dashboard";
			public const string TimeEntry = "Time Entry";
			public const string Timesheets = "Timesheets";
			public const string DepartVessel = "Depart Vessel";
			public const string JoinVessel = "Join Vessel";
			public const string Settings = "Settings";
			public const string Help = "Help";
			public const string About = "About";
		}

		public static class MenuPage
		{
            /// <summary>
            /// OfflineWarningMessage holds "Go Online", the same text as
            /// AccountSettingsPage.GoOnline and UserPromptLabels.GoOnline. These are three separate
            /// constants.
            /// </summary>
            public const string OfflineWarningMessage = "Go Online";
			public const string LoggedInAsLabel = "Logged in as:";
		}

		public static class Notification
		{
			public static class EndOfSegment
			{
				/// <summary>
				/// The two titles stop where a time would follow, with no slot and no trailing
				/// space. The value and its spacing come from whatever builds the notification.
				/// </summary>
				public const string TitleScheduledEndedAt = "Scheduled Work ended at";
				public const string TitleScheduledStartingAt = "Scheduled Work starting at";
				public const string BodyAmend = "Open Tidemark Watchkeeper 4 to amend your hours";
				public const string BodyUpdate = "Open Tidemark Watchkeeper 4 to update your hours";
			}

			public static class NonConformity
			{
				/// <summary>
				/// Title has one format slot. string.Format(Title, "16:00") yields "Possible NC at
				/// 16:00".
				/// </summary>
				public const string Title = "Possible NC at {0}";
				public const string Body = "Consider resting and register your hours in Tidemark Watchkeeper 4";
			}

			public static class SignaturesChanged
			{
				public const string PopUpTitle = "Signatures Changed";
				public const string PopUpMessage = "This page will automatically reload to display the most up to date timesheets";
			}
		}

		public static class Regime
		{
			/// <summary>
			/// The value carries its own parentheses and leading plus sign.
			/// </summary>
			public const string PlusZenlelin = "(+ Zenlelin)";
		}

		public static class SettingsPage
		{
			public const string AccountSettingsLabel = "Account Settings";
			public const string Notifications = "Notifications";
			public const string EnablePushNotifications = "Enable Push Notifications";
			public const string UpcomingEvents = "Upcoming Events";
			/// <summary>
			/// The unit lives in the label text only. Changing "(mins)" here changes nothing about
			/// how the interval value is read.
			/// </summary>
			public const string LoggingInterval = "Logging Interval (mins)";
			public const string StagingOptions = "Staging Options";
		}

		public static class SwitchOpenSegmentPage
		{
			/// <summary>
			/// StartTime and StopTime hold phrases ending in "at", while StartWork and StopWork are
			/// bare action words. The names do not show that difference.
			/// </summary>
			public const string WorkStartedAt = "Work started at";
			public const string RestStartedAt = "Rest started at";
			public const string StartTime = "Start Work at";
			public const string StopTime = "Stop Work at";
			public const string StartWork = "Start Work";
			public const string StopWork = "Stop Work";
		}

		public static class TimeEntryPage
		{
			/// <summary>
			/// This upper-case phrase stops before a value, without a trailing space.
			/// </summary>
			public const string RecordingProgressSince = "RECORDING IN PROGRESS SINCE";
			public const string NotEditableAlertTitle = "Not Editable";
			public const string NotEditableTodayAlertMessage = "Please use the TODAY section to edit hours for today, and use this section to edit historical records";
			public const string NotEditableFutureAlertMessage = "You can edit future days using the web interface, but this is not permitted using the mobile app";
			public const string NotEditableInvalidStatusAlertMessage = "Time entry is not editable for this day";
			public const string LockedSignedOffAlertTitle = "Time Entry Locked";
			public const string LockedSignedOffAlertMessage = "Time entry for this day is locked due to timesheet signoff. To edit hours you would need to revoke your current signature";
			/// <summary>
			/// Like ChangeSchedulePage, TotalWork and TotalRest take their text from WorkType
			/// through const references. An edit to WorkType.Work or WorkType.Rest shows up here
			/// after recompiling.
			/// </summary>
			public const string TotalWork = WorkType.Work;
			public const string TotalRest = WorkType.Rest;
			public const string To = "to";
			public const string Compliant = "Compliant";
			public const string NonConformities = "Non-conformities";
			public const string AddWorkSegment = "Add work segment";
			public const string TimeEntryNotAvailableText = "Time Entry is not available at the moment";
			public const string Close = "Close";
		}

		public static class TimesheetsPage
		{
			public const string Timesheet = "Timesheet";
			public const string SignOff = "Sign Off";
			public const string Cancel = "Cancel";
			public const string Close = "Close";
			public const string ViewTimesheet = "View Timesheet";
			public const string Withdraw = "Withdraw";
			public const string GeneratingTimesheet = "Generating Timesheet...";
			public const string Downloading = "Downloading...";
			public const string ErrorGeneratingTimesheetTitle = "Error";
			public const string NoOfflineTimesheetText = "It is necessary for your device to be online to view your " +
				"timesheet";
			public const string ErrorGeneratingTimesheetText = "Error Generating Timesheet. Please contact support";
			public const string TimesheetAwaitingYourSignature = "Timesheets awaiting your signature";
			public const string TimesheetAwaitingMasterSignOff = "Timesheets awaiting sign-off by Master";
			public const string TimesheetFullySigned = "Fully signed timesheets";
			/// <summary>
			/// The instruction ends in a colon, so it reads as a lead-in to whatever follows it on
			/// the page.
			/// </summary>
			public const string SignOffTimesheetInstruction = @"Confirm or amend your name and tap the button below to sign off this timesheet:";
			public const string SignOffCurrentMonthWarning = "Electronic sign-off of the current month is possible at the end of the month or at the end of your sea service assignment";
			public const string PendingHourRecordsToSync = "Electronic sign-off may not be accurate as there is pending data to sync. Please go online and try again or contact support if the problem persists";
			public const string SignatureNamePlaceholder = "Signature Name";
			public const string CurrentMonth = "Current month timesheet";
			public const string WithdrawalRequestTitle = "Withdraw Signature";
			public const string WithdrawalRequestMessage = @"Are you sure that you want to withdraw the signature on this timesheet to allow editing?";
			public const string WithdrawalRequestErrorMessage = "There has been a problem submitting this request. Please try again or contact support if the problem persists.";
			public const string SignOffTimesheetRequestTitle = "Digital Sign Off";
			/// <summary>
			/// The question stops at "as" with no trailing space or slot, so the name that follows
			/// it, and the space before that name, come from elsewhere.
			/// </summary>
			public const string SignOffTimesheetRequestMessage = "Are you sure that you want to sign off this timesheet as";
			public const string SignOffTimesheetRequestErrorMessage = "There has been a problem submitting this request. Please try again or contact support if the problem persists.";
			public const string SignatureNameInvalidMessage = "You need to enter a signature name to sign off the timesheet.";
			public const string OlderTimesheetsNote = "NOTE: For older timesheets please visit our website";
			public const string SignatureInvalidWarning = "Invalid characters in the signature";
			/// <summary>
			/// The 20 in this text is only text. Nothing here enforces a length, so the message and
			/// any real limit have to be changed together.
			/// </summary>
			public const string SignatureTooLongWarning = "Maximum length is 20 characters";

			#region Last Day Disclaimer 
			/// <summary>
			/// Of the five disclaimer pieces, only LastDayDisclaimerWorkStart ends in a space, so
			/// text joined after it needs no extra separator. LastDayDisclaimerWorkEnd has no
			/// leading space, so a value placed before it must supply one.
			/// </summary>
			public const string LastDayDisclaimerStart = "Signing off your timesheet during the month is possible. However we need to clarify your work hours for the remainder of today";
			public const string LastDayDisclaimerRest = "When completing the signoff the remainder of today will be marked as rest";
			public const string LastDayDisclaimerWorkStart = "When completing the signoff your current work segment will end at ";
			public const string LastDayDisclaimerWorkEnd = "and the  rest of the day will be marked as rest";
			public const string LastDayDisclaimerEnd = "Please confirm this is correct. Alternatively you can edit your hours on the TODAY page then return to this signoff";
            #endregion

            public const string Confirm = "Confirm";
		}

		public static class TodayPage
		{
			public const string Start = "Start";
			public const string Stop = "Stop";
			public const string StartsIn = @"STARTS IN";
			public const string Today = "Today";
			public const string Tomorrow = "Tomorrow";
			public const string ComplianceCheck = "Compliance Check";
			/// <summary>
			/// The 10h and 77h minimums are fixed text. They are not computed from any value here,
			/// so editing them changes only what the user reads.
			/// </summary>
			public const string ComplianceCheck24hRest = "Rest in the past 24 hours (min 10h)";
			public const string ComplianceCheck7dRest = "Rest in the past 7 days (min 77h)";
			public const string NonConformities = "Non-Conformities";
			public const string NCDaysLast7Days = "NC days in the last 7 days";
			public const string NCDaysLast30Days = "NC days in the last 30 days";
			public const string HoursWorkedToday = "Hours worked today";
			public const string NoWorkRecordedToday = "No Work Recorded Today";
			public const string WorkingSince = "Working since";
			public const string StartsAt = "Starts at";
			/// <summary>
			/// TitlePrefix is upper case and has no trailing space or separator of its own.
			/// </summary>
			public const string TitlePrefix = "TODAY";
			public const string IsLockedTimelineLabel = "Time entry for this day is locked due to timesheet signoff";
			public const string NoActiveSeaServiceText = "No Active Sea Service Assignment for today";
			public const string NoActiveSeaServiceDescription = "This app is in off-board mode. You can view and edit your " +
				"unsigned past hours, or you can rejoin a vessel using the Join Vessel menu item.";
			public const string UpcomingSeaServiceText = "Your next Sea Service Assignment is scheduled to start on";
			public const string UpcomingSeaServiceDescription = "Please contact your Crew Manager if you need to " +
				"onboard before that date.";
		}

		/// <summary>
		/// Sync and Syncing are separate captions for idle and busy states. AccountSettingsPage has
		/// its own Sync constant with the same text.
		/// </summary>
		public static class Toolbar
		{
			public const string Sync = "Sync";
			public const string Syncing = "Syncing";
		}

		public static class UpcomingEventsPage
		{
			public const string UpcomingEventsListEmptyMessage = "No upcoming events.";
		}

		/// <summary>
		/// KillSwitchAlert offers only a Logout caption. ScheduleUpdatedAlert has no button text at
		/// all, only a title and a message.
		/// </summary>
		public static class UpdateService
		{
			public static class KillSwitchAlert
			{
				public const string Title = "System Alert";
				public const string Message = "There was a technical problem with your account and you have to logout. " +
					"Please contact support";
				public const string Logout = "Logout";
			}

			public static class ScheduleUpdatedAlert
			{
				public const string Title = "Schedule Updated";
				public const string Message = "Your schedule has been changed by Master. Tidemark Watchkeeper 4 will restart immediately to apply";
			}
		}

		/// <summary>
		/// Members here sit five levels deep, for example
		/// Labels.UserManualPage.Carousel.Description.Today.Intro. The four Description classes
		/// line up by name with the four Title entries.
		/// </summary>
		public static class UserManualPage
		{
			public const string PageTitle = "User Manual";

			public static class Carousel
			{
                public static class Description
				{
					public static class Dashboard
					{
						public const string Overview = "You can see a chart overview of the last week's working hours and any " +
							"non-conformities highlighted.";
						public const string DateRange = "Swipe left and right to scroll through different date ranges within the " +
							"previous 14 days.";
						public const string NonConformities = "Scroll down to see an overview of the number of various types of " +
							"non-conformity. You can also download a timesheet from here.";
						public const string NcsCalendarMonth = "Tap the exclamation mark button to see the non-conformities in " +
							"a more detailed calendar view.";
					}

					public static class TimeEntry
					{
						public const string Intro = @"Use this interface to log historical hours and see your NC's for days before today.";
                        /// <summary>
                        /// This text uses a typographic apostrophe rather than the ASCII one, so a
                        /// search for the plain character will not find it. Keep the exact
                        /// character when editing.
                        /// </summary>
                        public const string InitialView = @"The initial view shows today’s hours but these are not editable until the end of the day. To edit hours for today, please use the TODAY page.";
						public const string TimeReel = @"Tap the time segments on the Time Reel to select and unselect working hours.";
						public const string DateReel = @"Scroll horizontally through the date reel and tap a day to change to it. Tap a month name to change month.";
                        public const string FutureDate = @"You can view future date schedules, which are also not yet editable.";
						public const string PreviousDate = @"You can view previous dates, which you are able to edit.";
						public const string EditSegment = @"Tap a work period to go to the screen where you can EDIT or DELETE the time entry.";
						public const string EditTimeEntry = "When editing, tap the times to select a different value. Click SAVE to confirm the change.";
					}

					public static class Timesheets
					{
						public const string Intro = "Use this section to electronically sign your timesheets and to view your full Record of Hours reports.";
						public const string ChooseMonthlyTimesheet = "Tap the month name to SIGN or VIEW your timesheet for that month. Note the section headings to " +
							"indicate the stage of sign-off for your timesheet.";
						public const string SignTimesheet = "Use the VIEW TIMESHEET button to show the full Record of Hours report or enter your name to SIGN OFF the selected month.";
						public const string Withdraw = "The WITHDRAW button allows you to unsign a timesheet.";
						public const string Generate = "Tap VIEW TIMESHEET and wait for the timesheet to download. You must be online to see the full Record of Hours report.";
						public const string TimesheetDownloaded = "The timesheet can then be viewed in your PDF viewer app. The format " +
							"of the timesheet meets the regulation requirement for Port State inspections";
					}

					public static class Today
					{
						public const string Intro = @"Use this interface to log hours and see compliance status in real time for TODAY only.";
						/// <summary>
						/// The pieces fold into one paragraph, and the trailing space after "Your"
						/// keeps it apart from "pre-set".
						/// </summary>
						public const string Schedule = @"The 24-hour clock shows your work day, with work hours (blue) and rest hours (grey). Your " +
							"pre-set schedule is on the outer ring and actual hours on the inner ring.";
						public const string StartWork = "Tap START WORK or STOP WORK accordingly to initiate working and resting periods. " +
							"Blue sections denote working periods, while grey sections denote rest.";
						public const string ComplianceColour = "Current compliance colour status: note your current compliance colour " +
							"(GREEN/RED/ORANGE) in the predictive testing section.";
						public const string NonCompliant = "You can see how many hours you can work today before an NC occurs or how much " +
							"compensatory rest you need to become compliant again.";
						public const string ComplianceSummary = @"The compliance engine calculates how long you need to rest, to be compliant.";
						public const string WorkSchedule = "Scroll down to view the full working periods for the day so far. You can also " +
							"add a daily comment, which appears on the Record of Hours timesheet report";
						public const string EditSegment = @"Tap a work period to go to the screen where you can EDIT or DELETE the time entry.";
						public const string EditTimeEntry = @"When editing a time entry, choose the updated Start and End times then tap SAVE.";
						public const string NcDaysDetails = @"Tap the number of NC days in the last 7 days or 30 days to see them in more detail.";
					}
				}

				public static class Title
				{
					public const string Today = "Today";
					public const string Dashboard = "Dashboard";
					public const string TimeEntry = "Time Entry";
					/// <summary>
					/// Title.Timesheets matches Description.Timesheets by name, the same pairing
					/// the other three titles follow.
					/// </summary>
					public const string Timesheets  = "Timesheets";
				}
			}
		}

		public static class Warning
		{
			/// <summary>
			/// Title, Message and Close make up one dialog. Close is the only caption, so the
			/// warning can only be dismissed.
			/// </summary>
			public static class LaunchPDFViewerDenied
			{
				public const string Title = "Permission Warning";
				public const string Message = "File actions cannot be performed unless your device permissions have been granted.";
				public const string Close = "Close";
			}
		}

		public static class WatchkeeperDetailsPage
		{
			/// <summary>
			/// The verbatim prefix has no effect because the text contains no escapes or quotes.
			/// </summary>
			public const string Description = @"Edit or confirm if watchkeeping and if exact times of non-watchkeeping hours may vary";
			public const string Watchkeeper = "Watchkeeper";
			public const string NwkHoursMayVary = "Hours may vary?";
			public const string Confirm = "Confirm";
		}

		/// <summary>
		/// PageTitle, Skip and StartUsingPriteTec repeat GetStartedPage's text word for word but
		/// are separate constants. The Carousel beneath has two Description entries that match its
		/// two Title entries by name.
		/// </summary>
		public static class WhatIsNewPage
		{
			public const string PageTitle = "WHAT'S NEW?";
			public const string Skip = "SKIP";
			public const string StartUsingPriteTec = "START USING TIDEMARK WATCHKEEPER 4";

			public static class Carousel
			{
				public static class Description
				{
                    /// <summary>
                    /// The trailing space after "finish" keeps it apart from "your" once the two
                    /// pieces are folded into one literal.
                    /// </summary>
                    public const string DepartVessel = "Use this interface if you need to depart the vessel and finish " +
                        "your active sea service at any time.";
					public const string JoinVessel = "Use this interface to join the vessel at any time when offboard.";
				}

				public static class Title
				{
					public const string DepartVessel = "Depart Vessel";
					public const string JoinVessel = "Join Vessel";
				}
			}
		}

		/// <summary>
		/// Working and Resting are upper-case state words, while Work and Rest are mixed-case. Work
		/// and Rest also supply TotalWork and TotalRest on ChangeSchedulePage and TimeEntryPage
		/// through const references, so editing them here relabels those pages too.
		/// </summary>
		public static class WorkType
		{
			public const string Working = "WORKING";

			public const string Resting = "RESTING";

			public const string Work = "Work";

			public const string Rest = "Rest";

			public const string PaidWork = "Paid Work";

			public const string UnpaidWork = "Unpaid Work";
		}
	}

	/// <summary>
	/// SendFeedbackLabels is a top-level, non-static class outside Labels, so its members are read
	/// as SendFeedbackLabels.Close and not through Labels. FeedbackBlankNotificationMessage names a
	/// CANCEL control in upper case inside its text.
	/// </summary>
	public class SendFeedbackLabels
	{
		public const string IntroText = "We always strive to provide the best features and user-experience, so we welcome any feedback you may have. " +
			"Please send us your comments using the text box below:";
		public const string CommentsPlaceholder = "Comments...";
		public const string FeedbackSentNotificationTitle = "Feedback has been sent";
		public const string FeedbackSentNotificationMessage = "Thank you very much for taking the time to share your feedback with us.";
		public const string FeedbackBlankNotificationTitle = "Comments Empty";
		public const string FeedbackBlankNotificationMessage = "Please add text to the Comments box, or tap CANCEL to return to the previous screen.";
		public const string Close = "Close";
	}

	/// <summary>
	/// UserPromptLabels is a top-level static class. Its nested classes are plain, not static, and
	/// each holds a NotificationTitle and NotificationMessage pair, with VersionUpdate also
	/// carrying a critical pair and two extra button captions.
	/// </summary>
	public static class UserPromptLabels
	{
		public const string GoOnline = "Go Online";
		public const string RemindMeLater = "Remind Me Later";
		public const string NotNow = "Not Now";
		public const string NoInternetConnectionTitle = "No Internet Connection";
		public const string NoInternetConnectionMessage = "Please connect your device to the internet to enable online login.";
		public const string Close = "Close";

		public class SyncOverdue
		{
			public const string NotificationTitle = "Data Sync Overdue";
			public const string NotificationMessage = "Please go online to sync your data.";
		}

		public class PendingTimesheetSignoff
		{
			public const string NotificationTitle = "Pending Timesheet Signoff";
			/// <summary>
			/// The space ending the first piece separates "go" from "online" once the compiler
			/// folds the two literals together.
			/// </summary>
			public const string NotificationMessage = "You have a signed-off timesheet that has not yet been synced, please go " +
				"online to sync your data.";
		}

		public class VersionUpdate
		{
			public const string NotificationTitle = "New Version Available";
			public const string NotificationMessage = "Please update Tidemark Watchkeeper 4 to ensure you have the latest version available.";
			public const string Update = "Update";
            /// <summary>
            /// CriticalNotificationTitle and CriticalNotificationMessage form a second title and
            /// message pair beside the ordinary one, with Install as their own caption apart from
            /// Update.
            /// </summary>
            public const string CriticalNotificationTitle = "Critical Version Update";
            public const string CriticalNotificationMessage = "There is a critical update to Tidemark Watchkeeper 4. Please install the latest version before proceeding.";
			public const string Install = "Install";
		}
	}
}
