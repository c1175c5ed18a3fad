/*
 * Holds one feedback message text, with no logic.
 */
namespace PriteTec.Core.Models.DisplayModels
{
    public class UserFeedback
    {
        public string Message { get; set; }
    }
}
