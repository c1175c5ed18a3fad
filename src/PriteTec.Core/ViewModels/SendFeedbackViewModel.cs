/*
 * Collects free-text feedback in a modal page. SubmitCommand runs SendFeedback, which stops with
 * an alert when the comments are blank. Otherwise it trims the text, sends it through the sync
 * service, shows a thank-you alert and closes the modal. Each step waits for the previous one, so
 * the page closes only after both the send and the alert have completed.
 */
using PriteTec.Core.Commands;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Services;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PriteTec.Core.ViewModels
{
    public class SendFeedbackViewModel : BaseViewModelModal
    {
        private readonly ISyncService _syncService;

        public SendFeedbackViewModel(IMessagingService messagingService, ISyncService syncService) : base(messagingService)
        {
            _syncService = syncService;
        }

        public override string BackButtonText => "Cancel";
        public string SubmitButtonText => "Send";

        public string IntroText => "We always strive to provide the best features and user-experience, so we welcome any feedback you may have. Please send us your comments using the text box below:";

        public string Comments { get; set; }

        public string CommentsPlaceholder => "Comments...";

        public bool SubmitButtonVisible => true;

        /// <summary>
        /// Expression-bodied, so each read of the property creates a new command.
        /// </summary>
        public ICommand SubmitCommand => new AnonymousCommand(async () =>
        {
            await SendFeedback();
        });

        private async Task SendFeedback()
        {
            // Null, empty or whitespace-only comments stop here, and the page stays open.
            if (string.IsNullOrWhiteSpace(Comments))
            {
                await _messagingService.DisplayAlert("Comments Empty", "Please add text to the Comments box, or tap CANCEL to return to the previous screen.", "Close");
                return;
            }

            // tidy the strings by removing empty start and end whitespace before transimission
            Comments = Comments.Trim();
            var feedback = new UserFeedback() { Message = Comments };
            await _syncService.SendUserFeedback(feedback);
            await _messagingService.DisplayAlert("Feedback has been sent", "Thank you very much for taking the time to share your feedback with us.", "Close");
            // Reached only after the send task and the confirmation alert complete, so a send that
            // throws leaves the page open.
            _messagingService.PopModalPage(this);
        }
    }
}
