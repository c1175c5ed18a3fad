/*
 * Signs the user out through the identity service and, only when the result is UnAuthenticated,
 * clears the local account, seafarer, timelines, notifications, user prompts and last sync time,
 * then reports the logout to analytics. Each stage moves a bound progress label and pauses. The
 * final 100% step hides the progress and shows the sign-in text, whose command leads back to the
 * Login page. Any other result shows an error alert and returns to Login instead.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using PriteTec.Core.Commands;
using MvvmHelpers;

using PriteTec.Core.Services;
using PriteTec.Core.Services.UserPrompts;
using PriteTec.Core.Models.Enums;

namespace PriteTec.Core.ViewModels
{
    public class LogoutViewModel : BaseViewModel
    {
        private readonly IAccountService _accountService;
        private readonly IIdentityService _identityService;
        private readonly ISeafarerService _seafarerService;
        private readonly ITimelineService _timelineService;
        private readonly IUserPromptService _userPromptService;
        private readonly INotificationService _notificationService;
        private readonly IRealtimeService _realtimeService;
        private readonly IMessagingService _messagingService;
        private readonly IAnalyticsService _analyticsService;

        /// <summary>
        /// Backing fields for the bound properties. The command is created lazily on first read.
        /// </summary>
        private bool _isLoadingVisible;
        private string _loadingControlLabel;
        private bool _isSignInTextVisible;
        private ICommand _tapSignInCommand;

        public LogoutViewModel(
            IAccountService accountService,
            IIdentityService identityService,
            ISeafarerService seafarerService,
            ITimelineService timelineService,
            IRealtimeService realtimeService,
            IMessagingService messagingService,
            INotificationService notificationService,
            IUserPromptService userPromptService,
            IAnalyticsService analyticsService)
        {
            _accountService = accountService;
            _identityService = identityService;
            _seafarerService = seafarerService;
            _timelineService = timelineService;
            _userPromptService = userPromptService;
            _notificationService = notificationService;
            _realtimeService = realtimeService;
            _messagingService = messagingService;
            _analyticsService = analyticsService;
        }

        /// <summary>
        /// The progress pauses run between the clearing steps. Only the success path reaches the
        /// 100% update, which is what reveals the sign-in text.
        /// </summary>
        public async Task Logout()
        {
            await UpdateLoadingControlLabel(20, 200);

            var result = await _identityService.Logout();

            await UpdateLoadingControlLabel(50, 500);

            // Local data is cleared only after the server reports the user as signed out, so a
            // failed logout keeps the account usable.
            if (result.AuthResult == AuthResult.UnAuthenticated)
            {
                _accountService.DeleteAccount();
                _seafarerService.DeleteSeafarer();
                _timelineService.DeleteTimelines();

                await UpdateLoadingControlLabel(60, 200);

                _notificationService.RemoveAllNotifications();
                _userPromptService.DeleteAllUserPrompts();

                await UpdateLoadingControlLabel(80, 200);

                // Resetting the last sync time means the next sign-in does not resume from the
                // previous account's sync point.
                _realtimeService.ResetLastSyncOn();

                await UpdateLoadingControlLabel(90, 200);

                _analyticsService.Logout();
            }
            else
            {
                await _messagingService.DisplayAlert("Logout Error", "There has been an error processing your logout request. Make sure you are online and try again or contact support if the error persists.", "Close");
                _messagingService.NavigateToPage(this, "Login");
                // Returning here skips the 100% update, so the sign-in text stays hidden while the
                // Login page is opened.
                return;
            }

            await UpdateLoadingControlLabel(100, 200);
        }

        public bool IsLoadingVisible
        {
            get { return _isLoadingVisible; }
            set { SetProperty(ref _isLoadingVisible, value); }
        }

        public string LoadingControlLabel
        {
            get { return _loadingControlLabel; }
            set { SetProperty(ref _loadingControlLabel, value); }
        }

        public bool IsSignInTextVisible
        {
            get { return _isSignInTextVisible; }
            set { SetProperty(ref _isSignInTextVisible, value); }
        }

        public string SignedOutText
        {
            get { return "You have successfully logged out."; }
        }

        public string SignInText
        {
            get { return "Click here to log back in again."; }
        }

        /// <summary>
        /// Created once and cached, so bindings reuse the same command instance.
        /// </summary>
        public ICommand TapSignInCommand
        {
            get { return _tapSignInCommand ?? (_tapSignInCommand = new AnonymousCommand(() => _messagingService.NavigateToPage(this, "Login"))); }
        }

        /// <summary>
        /// Unlike the login version, the label text and the pause apply at every percentage. For
        /// example, (100, 200) hides the progress, shows the sign-in text, sets "Logging out
        /// (100%)..." and then waits 200 ms.
        /// </summary>
        protected virtual async Task UpdateLoadingControlLabel(int percentage, int delay)
        {
            IsLoadingVisible = percentage > 0 && percentage < 100;
            IsSignInTextVisible = percentage == 100;

            var loadingTitle = "Logging out";

            LoadingControlLabel = $"{loadingTitle} ({percentage}%)...";

            await Task.Delay(delay);
        }
    }
}
