/*
 * Request kinds Onboard, Offboard and Depart, with fixed values 0 to 2.
 */
namespace PriteTec.Common
{
    public enum RequestType
    {
        Onboard = 0,
        Offboard = 1,
        Depart = 2
    }
}
