/*
 * Payload carrying a feedback message and its UserFeedbackType, checked by a UserFeedbackValidator
 * wrapping a PayloadValidator.
 */
using PriteTec.Common;
using PriteTec.Sync.Model.Validators;

namespace PriteTec.Sync.Model.Payloads
{
    public class UserFeedback : BasePayload
    {
        public string Message { get; set; }
        public UserFeedbackType UserFeedbackType { get; set; }

        public UserFeedback() : base(new UserFeedbackValidator(new PayloadValidator()))
        {
        }
    }
}
