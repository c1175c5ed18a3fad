/*
 * Request approval states; NotApproved is the default value 0.
 */
namespace PriteTec.Common
{
    public enum RequestStatus
    {
        NotApproved = 0,
        Approved = 1,
        Rejected = 2
    }
}
