using MvvmHelpers;
using PriteTec.Core.Commands;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.Services;
using System;
using System.Windows.Input;

namespace PriteTec.Core.ViewModels
{
    /// <summary>
    /// About ViewModel.
    /// </summary>
    public class AboutViewModel : BaseViewModelContent
    {
        /// <summary>
        /// Read on every access by AppName and AppVersion, with no caching. Example: version "2.1"
        /// with code "B7" outside Live gives "Application Version: 2.1 (B7)"; in Live it gives
        /// "Application Version: 2.1 " with a trailing space.
        /// </summary>
        private readonly IPackageService _packageService;
        /// <summary>
        /// Each command is created on first read and then cached, so every binding gets the same
        /// instance.
        /// </summary>
        private ICommand _tapContactCommand;
        /// <summary>
        /// Starts false, so the contact details stay hidden until the first tap.
        /// </summary>
        private bool _isContactVisible;
        private ICommand _tapLicenseCommand;
        private ICommand _tapSendFeedbackCommand;
        private ICommand _getStartedCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="AboutViewModel"/> class.
        /// </summary>
        /// <param name="packageService"> Package service.</param>
        public AboutViewModel(
            IRealtimeService realtimeService,
            IMessagingService messagingService,
            IPackageService packageService)
            : base(realtimeService, messagingService)
        {
            // Stored without a null check. A null service fails only when AppName or AppVersion is
            // first read.
            _packageService = packageService;
        }

        /// <summary>
        /// Gets the app name.
        /// </summary>
        public string AppName => _packageService.AppName;

        /// <summary>
        /// Gets the app version.
        /// </summary>
        public string AppVersion => "Application Version: " + _packageService.AppVersion + " " + (_packageService.AppEnvironment != AppEnvironment.Live ? "(" + _packageService.AppCode + ")" : "");

        /// <summary>
        /// Gets the Support and help text.
        /// </summary>
        public string SupportAndHelp => "Support and Help";

        /// <summary>
        /// Gets the copyright text.
        /// </summary>
        public string Copyright => string.Format("{0} {1}", "Copyright Harbourlog Maritime", DateTime.Now.Year);

        /// <summary>
        /// Gets the email.
        /// </summary>
        public string Email => "Email";

        /// <summary>
        /// Gets the email text.
        /// </summary>
        public string SupportEmail => "Support: support@harbourlog.example";

        /// <summary>
        /// Gets the sales email.
        /// </summary>
        public string SalesEmail => "Sales: sales@harbourlog.example";

        /// <summary>
        /// Gets the main office and support hour text.
        /// </summary>
        public string MainOfficeSupportHours => "Main Office & Support Hours";

        /// <summary>
        /// Gets the support hour content.
        /// </summary>
        public string SupportHours => "Monday - Friday: 9AM to 6PM (GMT)";

        /// <summary>
        /// Gets the telephone text.
        /// </summary>
        public string Telephone => "Telephone";

        /// <summary>
        /// Gets the telephone text.
        /// </summary>
        public string Level1SupportTelephone => "Level 1 Support: +44 (0)20 7946 0000";

        /// <summary>
        /// Gets the send feedback text.
        /// </summary>
        public string SendFeedback => "Send Feedback";

        /// <summary>
        /// Gets the license text.
        /// </summary>
        public string License => "License";

        /// <summary>
        /// Gets the get started text.
        /// </summary>
        public string GetStarted => "Get Started";

        /// <summary>
        /// Gets the License link automation ID.
        /// </summary>
        public string LicenceAutomationId => "LicenceLink";

        /// <summary>
        /// Gets the Contact heading automation ID.
        /// </summary>
        public string ContactHeadingAutomationId => "ContactHeading";

        /// <summary>
        /// Gets the Contact details automation ID.
        /// </summary>
        public string ContactDetailsAutomationId => "ContactDetails";

        /// <summary>
        /// Gets the Get started link automation ID.
        /// </summary>
        public string GetStartedLinkAutomationId => "GetStartedLink";

        /// <summary>
        /// Gets the command that taps the contact command.
        /// </summary>
        public ICommand TapContactCommand =>
            _tapContactCommand ??
            (_tapContactCommand = new AnonymousCommand(
                () =>
                {
                    // Each tap flips the value. The new value always differs, so every tap raises
                    // a change notification.
                    IsContactVisible = !IsContactVisible;
                }));

        /// <summary>
        /// Gets or sets a value indicating whether the contact list is IsContactVisible.
        /// </summary>
        public bool IsContactVisible
        {
            get => _isContactVisible;
            // The setter is private, so only the contact command changes visibility. SetProperty
            // raises a notification only when the value actually changes.
            private set => SetProperty(ref _isContactVisible, value);
        }

        /// <summary>
        /// Gets the command that navigates to the license page.
        /// </summary>
        public ICommand TapLicenseCommand =>
            _tapLicenseCommand ??
            (_tapLicenseCommand = new AnonymousCommand(
                () =>
                {
                    // Opened as a modal page, like the feedback page. Modal pages are closed by
                    // popping them, as in BaseViewModelModal.
                    _messagingService.PushModalPage(this, "Licence");
                }));

        /// <summary>
        /// Gets the command that navigates to the send feedback.
        /// </summary>
        public ICommand TapSendFeedbackCommand =>
            _tapSendFeedbackCommand ??
            (_tapSendFeedbackCommand = new AnonymousCommand(
                () =>
                {
                    _messagingService.PushModalPage(this, "Send Feedback");
                }));

        /// <summary>
        /// Gets the launch the on boarding welcome command.
        /// </summary>
        public ICommand GetStartedCommand =>
            _getStartedCommand ??
            (_getStartedCommand = new AnonymousCommand(
                () =>
                {
                    // Unlike the license and feedback pages, this one uses normal navigation
                    // rather than a modal push.
                    _messagingService.NavigateToPage(this, "Get Started");
                }));
    }
}
