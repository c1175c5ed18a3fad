/*
 * Prompts the user to sync when the last sync is more than seven days old, at most once per UTC
 * day, as one receiver in the user-prompt chain.
 */
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.Services.UserPrompts.Notifiers;

using System;
using System.Threading.Tasks;

namespace PriteTec.Core.Services.UserPrompts.Handlers
{
    public class SyncOverdueHandler : ISyncOverdueHandler
    {
        private readonly ISyncOverdueNotifier _syncOverdueNotifier;
        private readonly IRealtimeService _realtimeService;
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly IUserPromptService _userPromptService;
        private readonly IAnalyticsService _analyticsService;

        public SyncOverdueHandler(ISyncOverdueNotifier syncOverdueNotifier, IRealtimeService realtimeService, IDateTimeProviderService dateTimeProviderService, IUserPromptService userPromptService, IAnalyticsService analyticsService)
        {
            _syncOverdueNotifier = syncOverdueNotifier;
            _realtimeService = realtimeService;
            _dateTimeProviderService = dateTimeProviderService;
            _userPromptService = userPromptService;
            _analyticsService = analyticsService;
        }

        public Task<bool> CanNotify(UserPrompt userPrompt)
        {
            var hasNotYetPromptedToday = userPrompt.HasNotYetPromptedToday(_dateTimeProviderService.UtcNow.Date);
            if (hasNotYetPromptedToday)
            {
                var lastSync = _realtimeService.LastSyncedOn;
                // A null LastSyncedOn never prompts. Otherwise it must be strictly earlier than
                // seven days before now, so eight days ago prompts and six days ago does not.
                var canNotify = lastSync.HasValue ? lastSync < _dateTimeProviderService.UtcNow.AddDays(-7) : false;

                return Task.FromResult(canNotify);
            }

            return Task.FromResult(false);
        }

        public async Task Handle(UserPromptNotificationFlow flow)
        {
            var userPrompt = _userPromptService.GetUserPrompt(UserPromptType.SyncOverdue);
            var canNotify = await CanNotify(userPrompt);

            if (canNotify)
            {
                // Analytics is recorded before the dialog is shown, whatever the user then
                // chooses.
                _analyticsService.SyncOverduePrompt();

                await _syncOverdueNotifier.Notify();

                // Saving stamps today's UTC date on the prompt, which is the date the next
                // CanNotify checks against.
                _userPromptService.SaveUserPromptHasNotified(userPrompt);

                // Later receivers are skipped once this prompt has been shown.
                flow.CanContinue = false;
            }
        }
    }
}
