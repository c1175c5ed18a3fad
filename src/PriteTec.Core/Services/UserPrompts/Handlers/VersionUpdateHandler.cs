/*
 * Asks the user to update the app when a newer version exists, at most once in a two-day window,
 * as one receiver in the user-prompt chain. In the live environment the version check uses the
 * package service; elsewhere it uses the sync service's version info. Before notifying, it copies
 * the server-side severity onto the notifier. Notify then reads that severity to choose between a
 * critical and an optional dialog.
 */
using PriteTec.Core.Exceptions;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.Services.UserPrompts.Notifiers;

using System;
using System.Threading.Tasks;

namespace PriteTec.Core.Services.UserPrompts.Handlers
{
    public class VersionUpdateHandler : IVersionUpdateHandler
    {
        private readonly IVersionUpdateNotifier _versionUpdateNotifier;
        private readonly IUserPromptService _userPromptService;
        private readonly IPackageService _packageService;
        private readonly ISyncService _syncService;
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly IAppCenterReporterService _appCenterReporterService;
        private readonly IAnalyticsService _analyticsService;

        public VersionUpdateHandler(IVersionUpdateNotifier versionUpdateNotifier, IUserPromptService userPromptService, IPackageService packageService, ISyncService syncService, IDateTimeProviderService dateTimeProviderService, IAppCenterReporterService appCenterReporterService, IAnalyticsService analyticsService)
        {
            _versionUpdateNotifier = versionUpdateNotifier;
            _userPromptService = userPromptService;
            _packageService = packageService;
            _syncService = syncService;
            _dateTimeProviderService = dateTimeProviderService;
            _appCenterReporterService = appCenterReporterService;
            _analyticsService = analyticsService;
        }

        public async Task<bool> CanNotify(UserPrompt userPrompt)
        {
            // The window is two days, measured against today's UTC date, and the version lookups
            // run only when it is open.
            var hasNotPromptedInPast2Days = userPrompt.HasNotPromptedInSpecifiedDays(2, _dateTimeProviderService.UtcNow.Date);
            if (hasNotPromptedInPast2Days)
            {
                try
                {
                    var isUsingLatestVersion = await IsUsingLatestVersion();
                    if (!isUsingLatestVersion)
                    {
                        await SetVersionUpdateSeverity();
                        return true;
                    }
                }
                catch(Exception ex)
                {
                    // A failure in the version lookups is reported and treated as no update, so
                    // the chain carries on.
                    _appCenterReporterService.ReportException(ex);
                }
            }

            return false;
        }

        public async Task Handle(UserPromptNotificationFlow flow)
        {
            var userPrompt = _userPromptService.GetUserPrompt(UserPromptType.VersionUpdate);
            var canNotify = await CanNotify(userPrompt);

            if (canNotify)
            {
                await SendAnalytics();

                var hasUserBeenNotified = await _versionUpdateNotifier.Notify();
                // A critical prompt makes Notify return false, so the date is not saved and the
                // prompt can come back on the next pass.
                if (hasUserBeenNotified)
                {
                    _userPromptService.SaveUserPromptHasNotified(userPrompt);
                }
                // The flow stops even when the date is not saved.
                flow.CanContinue = false;
            }
        }

        private async Task<bool> IsUsingLatestVersion()
        {
            // In the live environment the package service decides. Elsewhere the app counts as up
            // to date unless the sync service reports a greater version number.
            if (_packageService.AppEnvironment == AppEnvironment.Live)
            {
                return await _packageService.IsUsingLatestVersion();
            }

            var appVersionInfo = await _syncService.GetAppVersionInfo();
            var isUsingLatestVersion = !appVersionInfo.VersionNumber.IsVersionGreaterThan(_packageService.AppVersion);
            return isUsingLatestVersion;
        }

        private async Task SetVersionUpdateSeverity()
        {
            if (_packageService.AppEnvironment == AppEnvironment.Live)
            {
                var appVersionInfo = await _syncService.GetAppVersionInfo();
                var latestAvailableVersion = await _packageService.GetLatestAvailableVersion();

                // Severity is copied only when the server's version matches the latest version
                // from the package service. Otherwise the notifier keeps whatever severity it
                // already held, and outside live it is never set here.
                if (appVersionInfo != null && appVersionInfo.VersionNumber == latestAvailableVersion)
                {
                    _versionUpdateNotifier.VersionUpdateSeverity = appVersionInfo.Severity.Value;
                }
            }
        }

        private async Task SendAnalytics()
        {
            string oldVersion = _packageService.AppVersion;

            string versionUpdateTo;
            // The target version comes from the same source as the check, and is null when the
            // sync service returns no info.
            if (_packageService.AppEnvironment == AppEnvironment.Live)
            {
                versionUpdateTo = await _packageService.GetLatestAvailableVersion();
            }
            else
            {
                versionUpdateTo = (await _syncService.GetAppVersionInfo())?.VersionNumber;
            }
                
            _analyticsService.VersionUpdatePrompt(oldVersion, versionUpdateTo);
        }
    }
}
