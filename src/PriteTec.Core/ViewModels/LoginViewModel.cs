/*
 * Runs the sign-in sequence at startup. Authenticate first tries to refresh a stored token, falls
 * back to an interactive online login, then starts the realtime service, pulls time entry data,
 * handles user prompts, reports app and device info and picks the first page. Whenever a step
 * fails, LoadBackupMode chooses between the offline page and an error page named by a string code.
 * UpdateLoadingControlLabel drives a bound progress label and pauses after each step, so the
 * percentages it receives follow the order of the calls.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmHelpers;
using IdentityModel.OidcClient;

using PriteTec.Core.Services;
using PriteTec.Core.Exceptions;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;

using Newtonsoft.Json;
using PriteTec.Sync.Model.Payloads;
using PriteTec.Core.Services.UserPrompts;
using PriteTec.Core.Services.UserPrompts.Handlers;
using PriteTec.Core.Models.DisplayModels;
using AppInfo = PriteTec.Core.Models.DataModels.AppInfo;

namespace PriteTec.Core.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        /// <summary>
        /// Set while Authenticate runs. A call that finds it already set returns at once, and the
        /// finally block clears it.
        /// </summary>
        private bool _isAuthenticating;

        private readonly IIdentityService _identityService;
        private readonly IAccountService _accountService;
        private readonly ISeafarerService _seafarerService;
        private readonly IPackageService _packageService;
        private readonly ISettingsService _settingsService;
        private readonly ISyncService _syncService;
        private readonly ITimelineService _timelineService;
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly IRealtimeService _realtimeService;
        private readonly IAppCenterReporterService _appCenterReporterService;
        private readonly IMessagingService _messagingService;
        private readonly IAnalyticsService _analyticsService;
        private readonly IVersionUpdateHandler _versionUpdateHandler;

        /// <summary>
        /// Backing fields for the bound IsLoadingVisible and LoadingControlLabel properties.
        /// </summary>
        private bool _isLoadingVisible;
        private string _loadingControlLabel;

        public LoginViewModel(
            IRealtimeService realtimeService,
            IMessagingService messagingService,
            IPackageService packageService,
            IIdentityService identityService,
            IAccountService accountService,
            ITimelineService timelineService,
            ISeafarerService seafarerService,
            ISyncService syncService,
            ISettingsService settingsService,
            IDateTimeProviderService dateTimeProviderService,
            IAppCenterReporterService appCenterReporterService,
            IAnalyticsService analyticsService,
            IVersionUpdateHandler versionUpdateHandler
            )
        {
            _identityService = identityService;
            _accountService = accountService;
            _seafarerService = seafarerService;
            _packageService = packageService;
            _settingsService = settingsService;
            _dateTimeProviderService = dateTimeProviderService;
            _syncService = syncService;
            _timelineService = timelineService;
            _realtimeService = realtimeService;
            _appCenterReporterService = appCenterReporterService;
            _messagingService = messagingService;
            _analyticsService = analyticsService;
            _versionUpdateHandler = versionUpdateHandler;
        }

        /// <summary>
        /// Every path ends in a navigation, either directly or through LoadBackupMode. Any
        /// unexpected exception is reported and sends the user to the DefaultError page.
        /// </summary>
        public async Task Authenticate()
        {
            try
            {
                if (_isAuthenticating)
                {
                    return;
                }

                _isAuthenticating = true;

                // With no connection, both token attempts are skipped and the offline or error
                // choice is made straight away.
                if (!_realtimeService.HasInternetConnection)
                {
                    await LoadBackupMode("NoInternetError");
                    return;
                }

                // A quick refresh of the stored account comes first. Passing false lets
                // RetryRefreshToken offer the "Go Online" dialog once.
                var refreshTokenResult = await RefreshToken(isUserRetry: false);

                // ConnectionIssueError arrives here only after the retry logic: either the user
                // picked "Work Offline", or the forced retry also hit a connection issue. It ends
                // the flow without trying an interactive login.
                if (refreshTokenResult?.AuthResult == AuthResult.ConnectionIssueError)
                {
                    await LoadBackupMode("LoginConnectionIssueError");
                    return;
                }

                // A non-null placeholder for when the refresh succeeds. Because None is not
                // Authenticated, SendAppAndDeviceInfoValues then receives false.
                var identityLoginResult = IdentityLoginResult.Failure(AuthResult.None);

                if (refreshTokenResult?.AuthResult != AuthResult.Authenticated)
                {
                    identityLoginResult = await OnlineLogin();
                }

                // Reports which of the two paths authenticated. When the refresh succeeds, the
                // second flag is false.
                _analyticsService.Login(
                    refreshTokenResult?.AuthResult == AuthResult.Authenticated,
                    identityLoginResult?.AuthResult == AuthResult.Authenticated);

                // Backup mode is entered only when both the refresh and the online login failed.
                if (refreshTokenResult?.AuthResult != AuthResult.Authenticated)
                {
                    if (identityLoginResult?.AuthResult != AuthResult.Authenticated)
                    {
                        // Maps the login failure to a page key. For example, OnlineLogin turns a
                        // null seafarer id into SeafarerAccountReadError, which maps to
                        // "SeafarerAccountReadError", and LoadBackupMode then refuses offline mode
                        // for it. A null result falls to the discard arm, giving "DefaultError".
                        var errorCode = identityLoginResult?.AuthResult switch
                        {
                            AuthResult.NoInternetConnection => "NoInternetError",
                            AuthResult.AuthClientError => "AuthClientError",
                            AuthResult.NoSeafarer => "NoSeafarer",
                            AuthResult.SeafarerAccountReadError => "SeafarerAccountReadError",
                            AuthResult.SeafarerAccountUpdateError => "DefaultError",
                            AuthResult.AnotherUserAuthenticated => "AnotherUserAuthenticated",
                            AuthResult.ConnectionIssueError => "LoginConnectionIssueError",
                            AuthResult.UnAuthenticated => "NoSeafarer",
                            _ => "DefaultError",
                        };

                        await LoadBackupMode(errorCode);
                        return;
                    }
                }

                // Starting realtime prunes and publishes queued outbound messages before
                // SyncOnlineData pulls fresh data.
                await StartRealtimeService();

                var isSyncSuccessful = await SyncOnlineData();

                // A failed pull maps to AccountNotReadyError, which LoadBackupMode never turns
                // into offline mode.
                if (!isSyncSuccessful)
                {
                    await LoadBackupMode("AccountNotReadyError");
                    return;
                }

                await NotifyUserPrompts();

                // True only when the interactive login succeeded, which forces the app and device
                // info upload.
                await SendAppAndDeviceInfoValues(identityLoginResult?.AuthResult == AuthResult.Authenticated);
                await NavigateToDefaultOnlinePage();
            }
            catch (Exception ex)
            {
                _appCenterReporterService.ReportException(ex);
                await NavigateToStartupPage("DefaultError");
            }
            finally
            {
                _isAuthenticating = false;
            }
        }

        /// <summary>
        /// Offline mode needs a stored account and an error other than the three that make local
        /// data unusable. For example, "NoInternetError" with a saved account opens
        /// "DefaultOffline", while "AnotherUserAuthenticated" opens its own error page even when an
        /// account exists.
        /// </summary>
        private async Task LoadBackupMode(string errorPage)
        {
            await UpdateLoadingControlLabel(30, 100);

            bool isAccountReady = _seafarerService.AccountExists;

            isAccountReady = isAccountReady
                && !errorPage.Equals("SeafarerAccountReadError")
                && !errorPage.Equals("AccountNotReadyError")
                && !errorPage.Equals("AnotherUserAuthenticated");

            if (isAccountReady)
            {
                await UpdateLoadingControlLabel(85, 100);
                await NavigateToStartupPage("DefaultOffline");
            }
            else
            {
                await NavigateToStartupPage(errorPage);
            }
        }

        /// <summary>
        /// Runs the interactive login and then registers the account with the sync service using
        /// the new access token. The account is saved only when a seafarer id comes back. Otherwise
        /// a successful login is turned into SeafarerAccountReadError, so Authenticate treats it as
        /// a failure.
        /// </summary>
        private async Task<IdentityLoginResult> OnlineLogin()
        {
            await UpdateLoadingControlLabel(25, 100);

            var identityLoginResult = await _identityService.OnlineLogin(isRetry: false);

            if (identityLoginResult?.AuthResult == AuthResult.Authenticated)
            {
                var seafarerId = await _syncService.SetSeafarerAccount(identityLoginResult.Username, identityLoginResult.LoginResult.AccessToken);

                if (seafarerId != null)
                {
                    await _accountService.SaveAccount(seafarerId.Value, identityLoginResult.LoginResult);
                }
                else
                {
                    identityLoginResult = IdentityLoginResult.Failure(AuthResult.SeafarerAccountReadError);
                }
            }

            return identityLoginResult;
        }

        /// <summary>
        /// Starts as a NoSeafarer failure, so a device with no stored account skips the token calls
        /// and Authenticate moves on to the interactive login. A user retry shows 20% and uses the
        /// full refresh; the first pass shows 10%.
        /// </summary>
        private async Task<IdentityRefreshTokenResult> RefreshToken(bool isUserRetry)
        {
            await UpdateLoadingControlLabel(isUserRetry ? 20 : 10, 100);

            var refreshTokenResult = IdentityRefreshTokenResult.Failure(AuthResult.NoSeafarer);

            if (_seafarerService.AccountExists)
            {
                if (isUserRetry)
                {
                    refreshTokenResult = await _identityService.RefreshToken();
                }
                else
                {
                    // Don't refresh the token unless the "force refresh" dialog is clicked
                    // because it uses internet and data
                    refreshTokenResult = await _identityService.QuickRefreshToken();
                }
            }

            // Repeats OnlineLogin's register-and-save step for the refreshed token. A null
            // seafarer id here becomes SeafarerAccountUpdateError, which Authenticate does not
            // treat as a connection issue, so it goes on to the interactive login.
            if (refreshTokenResult?.AuthResult == AuthResult.Authenticated)
            {
                var seafarer = _seafarerService.GetSeafarer();
                // The stored seafarer's username is paired with the refreshed access token.
                var seafarerId = await _syncService.SetSeafarerAccount(seafarer.Username, refreshTokenResult.RefreshTokenResult.AccessToken);

                if (seafarerId != null)
                {
                    await _accountService.SaveAccount(seafarerId.Value, refreshTokenResult.RefreshTokenResult);
                }
                else
                {
                    refreshTokenResult = IdentityRefreshTokenResult.Failure(AuthResult.SeafarerAccountUpdateError);
                }
            }
            else if (refreshTokenResult?.AuthResult == AuthResult.ConnectionIssueError)
            {
                refreshTokenResult = await RetryRefreshToken(isUserRetry);
            }

            return refreshTokenResult;
        }

        /// <summary>
        /// Bounds the retries to one dialog. On the first pass (false) the user can choose to go
        /// online, which calls RefreshToken(true). If that hits a connection issue again, this
        /// method is re-entered with true and stops with ConnectionIssueError.
        /// </summary>
        private async Task<IdentityRefreshTokenResult> RetryRefreshToken(bool isUserRetry)
        {
            if (isUserRetry)
            {
                return IdentityRefreshTokenResult.Failure(AuthResult.ConnectionIssueError);
            }
            else
            {
                // Resolves to true when the user picks "Go Online", the accept button.
                var retryConnection = await _messagingService.DisplayAlert(
                   "Network connection error",
                   "This may be due to a poor or slow internet connection. You can try to go online again or work offline and try later",
                   "Go Online",
                   "Work Offline");

                if (retryConnection)
                {
                    return await RefreshToken(isUserRetry: true);
                }
                else
                {
                    return IdentityRefreshTokenResult.Failure(AuthResult.ConnectionIssueError);
                }
            }
        }

        /// <summary>
        /// Pulls the time entry and stores its timelines and timesheets locally. A null time entry
        /// still counts as success and leaves local data untouched. Any exception returns false,
        /// which Authenticate maps to AccountNotReadyError.
        /// </summary>
        private async Task<bool> SyncOnlineData()
        {
            try
            {
                await UpdateLoadingControlLabel(50, 200);

                var timeEntry = await _syncService.GetTimeEntry();

                await UpdateLoadingControlLabel(60, 100);

                // Skipping the store on null keeps the last synced data, and the 70% step is
                // skipped too.
                if (timeEntry != null)
                {
                    _timelineService.SetTimelines(timeEntry.Timelines);
                    _seafarerService.SetTimesheets(timeEntry.Timesheets);

                    await UpdateLoadingControlLabel(70, 100);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Uploads app and device details only after an online login, or when the device id or app
        /// version differs from the stored AppInfo. The new AppInfo is saved only after both
        /// uploads succeed, so after a failure the stored values still differ and the next start
        /// sends again. Upload errors are reported with context and swallowed. SendPing runs
        /// outside the try, so its exceptions reach Authenticate's catch.
        /// </summary>
        private async Task SendAppAndDeviceInfoValues(bool isOnlineLogin)
        {
            // With no AppInfo stored, both values are null, so any non-null device id or version
            // differs from them and triggers a send.
            var currentDeviceId = _settingsService.AppInfo?.DeviceId;
            var currentAppVersion = _settingsService.AppInfo?.AppVersion;

            var deviceId = _packageService.GetDeviceId(_seafarerService.Email);

            try
            {
                if (isOnlineLogin || currentDeviceId != deviceId || currentAppVersion != _packageService.AppVersion)
                {
                    // The full record is kept in settings, but only the version and the four
                    // device fields are sent.
                    var appInfo = new AppInfo
                    {
                        AppName = _packageService.AppName,
                        AppVersion = _packageService.AppVersion,
                        AppCode = _packageService.AppCode,
                        DeviceId = deviceId,
                        DeviceModelName = _packageService.DeviceModelName,
                        DeviceModelNo = _packageService.DeviceModelNo,
                        NetworkProvider = _packageService.NetworkProvider,
                        DeviceOSVersion = _packageService.DeviceOSVersion,
                        PriteTecApiUrl = _packageService.PriteTecApiUrl,
                        PriteTecAuthUrl = _packageService.PriteTecAuthUrl,
                    };

                    await UpdateLoadingControlLabel(80, 50);

                    await _syncService.SendAppInfo(appInfo.AppVersion);

                    await UpdateLoadingControlLabel(85, 50);

                    await _syncService.SendDeviceInfo(_packageService.DeviceModelName, _packageService.DeviceModelNo, _packageService.NetworkProvider, _packageService.DeviceOSVersion);
                    _settingsService.AppInfo = appInfo;
                }
            }
            catch (Exception e)
            {
                // The traced values hold enough context to compare the stored and current device
                // id and version behind the failure.
                var tracingException = new TracingException("SendAppAndDeviceInfoValues", e);
                var traces = new List<string>
                {
                    string.Format("Now: {0}", _dateTimeProviderService.Now),
                    $"_crewService.Email: {_seafarerService?.Email}",
                    $"currentDeviceId: {currentDeviceId}",
                    $"currentAppVersion: {currentAppVersion}",
                    string.Format("isOnlineLogin: {0}", isOnlineLogin),
                    $"deviceId: {deviceId}",
                    $"_packageService.AppVersion: {_packageService.AppVersion}",
                };

                _appCenterReporterService.ReportTrace(tracingException, traces);
            }

            await UpdateLoadingControlLabel(90, 50);

            await _syncService.SendPing(_packageService.NetworkProvider);
        }

        /// <summary>
        /// Starts the realtime connection, removes outbound messages that touch locked dates,
        /// publishes what is left, and then pauses longer when more messages were queued.
        /// </summary>
        private async Task StartRealtimeService()
        {
            await UpdateLoadingControlLabel(30, 100);

            await _realtimeService.Start();

            await UpdateLoadingControlLabel(40, 300);

            // Pruning must happen before PublishOnStart, or updates for locked dates would still
            // be sent.
            var pendingMessages = await DeleteIncorrectDataToSync();

            await _realtimeService.PublishOnStart();

            // The count is never below 1, so this step always runs. For example, 4 queued messages
            // give a 1200 ms pause at 45%, and an empty queue gives 300 ms.
            if (pendingMessages > 0)
            {
                await UpdateLoadingControlLabel(45, 300 * pendingMessages);
            }
        }

        /// <summary>
        /// Drops each queued "HourRecordUpdated" message whose altered session dates or
        /// non-conformity test dates include a locked timeline date. It returns the queue size
        /// before deletion, or 1 when the queue is empty; only StartRealtimeService uses the
        /// result, to scale its pause.
        /// </summary>
        private async Task<int> DeleteIncorrectDataToSync()
        {
            var allPendingMessages = _realtimeService.GetOutboundMessages();

            // Returning early skips the locked-date request to the sync service when there is
            // nothing to check.
            if (!allPendingMessages.Any())
            {
                return 1;
            }

            var lockedTimelineDates = await _syncService.GetLockedTimelineDates();

            var messagesToDelete = new List<OutboundMessage>();

            var pendingHourMessages = allPendingMessages
                .Where(x => x.Type == "HourRecordUpdated");

            foreach (var message in pendingHourMessages)
            {
                // The message payload is turned back into text and parsed as an hour record update
                // to read its dates.
                var pendingHourMessage = JsonConvert.DeserializeObject<HourRecordUpdate>(message.Data.ToString());

                // Union merges both date lists and drops duplicates. A single matching date is
                // enough to delete the whole message.
                var messageDates = pendingHourMessage.AlteredSessions.Select(x => x.OccurredOn)
                    .Union(pendingHourMessage.NonConformities.Select(x => x.TestDate))
                    .ToList();

                if (lockedTimelineDates.Any(x => messageDates.Contains(x)))
                {
                    messagesToDelete.Add(message);
                }
            }

            // Deletion runs after the scan, so the lazy Where query over allPendingMessages is
            // fully enumerated before any message is removed.
            foreach (var message in messagesToDelete)
            {
                _realtimeService.DeleteOutboundMessage(message);
            }

            // Deleted messages are still counted, so the progress pause reflects the queue as it
            // was found.
            return allPendingMessages.Count;
        }

        /// <summary>
        /// Set from outside this class. It only gates the What's New page below.
        /// </summary>
        public bool IsWhatIsNewActive { get; set; }

        /// <summary>
        /// After a clean install the app shows Get Started. After an upgrade it shows What's New,
        /// but only if IsWhatIsNewActive is set. Both branches reset the status to
        /// SameVersionAsInstalled so each page appears once. With the flag off,
        /// NewerVersionInstalled stays pending for a later start.
        /// </summary>
        private async Task NavigateToDefaultOnlinePage()
        {
            await UpdateLoadingControlLabel(100, 100);

            if (_settingsService.AppPackageStatus == AppPackageStatus.NewCleanInstallation)
            {
                _settingsService.AppPackageStatus = AppPackageStatus.SameVersionAsInstalled;
                _messagingService.NavigateToPage(this, "Get Started");
            }
            else if (_settingsService.AppPackageStatus == AppPackageStatus.NewerVersionInstalled && IsWhatIsNewActive)
            {
                _settingsService.AppPackageStatus = AppPackageStatus.SameVersionAsInstalled;
                _messagingService.NavigateToPage(this, "What's New");
            }
            else
            {
                _messagingService.NavigateToPage(this, "Default");
            }
        }

        /// <summary>
        /// Any null or empty page key falls back to "DefaultError".
        /// </summary>
        private async Task NavigateToStartupPage(string page)
        {
            await UpdateLoadingControlLabel(100, 100);

            if (!string.IsNullOrEmpty(page))
            {
                _messagingService.NavigateToPage(this, page);
            }
            else
            {
                _messagingService.NavigateToPage(this, "DefaultError");
            }
        }

        /// <summary>
        /// The label is visible only for 1 to 99 percent. At 0 or 100 it is hidden and the method
        /// returns without changing the text or waiting. The delay is in milliseconds and pauses
        /// the calling step.
        /// </summary>
        protected virtual async Task UpdateLoadingControlLabel(int percentage, int delay)
        {
            IsLoadingVisible = percentage > 0 && percentage < 100;

            if (IsLoadingVisible)
            {
                // Each percentage maps to a stage title. For example, 45 gives "Syncing
                // Data\nSending Internal Data (45%)...", 22 gives the one-minute retry notice, and
                // 85 or 90 give "Loading".
                var loadingTitle = percentage switch
                {
                    var x when x < 20 => "Connecting",
                    var x when x >= 20 && x < 25 => "Trying to go online.\nThis process may take up to one minute",
                    var x when x >= 25 && x < 40 => "Authenticating",
                    var x when x >= 40 && x < 50 => "Syncing Data\nSending Internal Data",
                    var x when x >= 50 && x < 85 => "Syncing Data\nReceiving Online Data",
                    _ => "Loading",
                };

                LoadingControlLabel = $"{loadingTitle} ({percentage}%)...";

                await Task.Delay(delay);
            }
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

        /// <summary>
        /// Only the version update handler receives prompts. Failures are reported and swallowed,
        /// so a prompt problem never blocks sign-in.
        /// </summary>
        private async Task NotifyUserPrompts()
        {
            try
            {
                var notificationFlow = new UserPromptNotificationFlow();
                var userPromptHandler = new UserPromptHandler(new IUserPromptReceiver[] { _versionUpdateHandler });
                await userPromptHandler.Handle(notificationFlow);
            }
            catch (Exception ex)
            {
                _appCenterReporterService.ReportException(ex);
            }
        }

    }
}
