/*
 * The two bases a regime can use: rest or work.
 */
namespace Compliance.Core.Models;

public enum RegimeBasis
{
    Rest,
    Work
}
