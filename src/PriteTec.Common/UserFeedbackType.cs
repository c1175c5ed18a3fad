/*
 * Feedback kinds with implicit values: Application 0, NewReport 1.
 */
namespace PriteTec.Common
{
    public enum UserFeedbackType
    {
        Application,
        NewReport
    }
}
