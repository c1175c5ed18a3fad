/*
 * Holds a flag for whether a prompt flow may continue; it starts true.
 */
namespace PriteTec.Core.Models.DisplayModels
{
    public class UserPromptNotificationFlow
    {
        public bool CanContinue { get; set; } = true;
    }
}
