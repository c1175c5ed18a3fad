/*
 * Prompts once per UTC day about timesheet sign-off messages still waiting to be sent, as one
 * receiver in the user-prompt chain. CanNotify decides whether to prompt. Handle records
 * analytics, shows the prompt, stores the prompt date and stops the chain.
 */
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.Services.UserPrompts.Notifiers;
using System.Linq;
using System.Threading.Tasks;

namespace PriteTec.Core.Services.UserPrompts.Handlers
{
    public class PendingTimesheetSignoffHandler : IPendingTimesheetSignoffHandler
    {
        private readonly IPendingTimesheetSignoffNotifier _pendingTimesheetSignoffNotifier;
        private readonly IRealtimeService _realtimeService;
        private readonly IUserPromptService _userPromptService;
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly IAnalyticsService _analyticsService;

        public PendingTimesheetSignoffHandler(IPendingTimesheetSignoffNotifier pendingTimesheetSignoffNotifier, IRealtimeService realtimeService, IUserPromptService userPromptService, IDateTimeProviderService dateTimeProviderService, IAnalyticsService analyticsService)
        {
            _pendingTimesheetSignoffNotifier = pendingTimesheetSignoffNotifier;
            _realtimeService = realtimeService;
            _userPromptService = userPromptService;
            _dateTimeProviderService = dateTimeProviderService;
            _analyticsService = analyticsService;
        }

        public Task<bool> CanNotify(UserPrompt userPrompt)
        {
            // Passes today's UTC date to the stored prompt's own check, and the outbound queue is
            // scanned only when that check passes.
            var hasNotYetPromptedToday = userPrompt.HasNotYetPromptedToday(_dateTimeProviderService.UtcNow.Date);
            if (hasNotYetPromptedToday)
            {
                // Only sign-off request and withdraw messages count; no other queued type triggers
                // the prompt.
                var hasPendingOutboundMessages = _realtimeService.GetOutboundMessages().Any(x => x.Type == "TimesheetSignOffRequestV2" || x.Type == "TimesheetSignOffWithdrawV2");
                return Task.FromResult(hasPendingOutboundMessages);
            }

            return Task.FromResult(false);
        }

        public async Task Handle(UserPromptNotificationFlow flow)
        {
            var userPrompt = _userPromptService.GetUserPrompt(UserPromptType.PendingTimesheetSignoff);
            var canNotify = await CanNotify(userPrompt);

            if (canNotify)
            {
                _analyticsService.PendingTimesheetPrompt();
              
                await _pendingTimesheetSignoffNotifier.Notify();
                // The prompt is saved as notified whatever the user chose, since Notify's result
                // is not read.
                _userPromptService.SaveUserPromptHasNotified(userPrompt);
                // Stopping the flow makes UserPromptHandler skip every later receiver in this
                // pass.
                flow.CanContinue = false;
            }
        }
    }
}
