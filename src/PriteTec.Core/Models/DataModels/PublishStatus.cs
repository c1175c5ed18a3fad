/*
 * Holds a plain flag and count showing whether messages are publishing and how many.
 */
namespace PriteTec.Core.Models.DataModels
{
    public class PublishStatus
    {
        public bool IsPublishing { get; set; }
        public int TotalNumOfMessagesPublishing { get; set; }
    }
}
