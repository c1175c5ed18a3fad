/*
 * Contract for one compliance rule: its nonconformity type, window length in days, interval
 * resolution, the breach check over coded intervals, and its exception checks.
 */
using Compliance.Core.Models;

namespace Compliance.Core.Interfaces;

public interface ITestInterface
{
    NonConformityType NonConformityType { get; }
    int Days { get; }
    int IntervalsPerHour { get; }
    public bool Calculate(int[] hours);
    public bool CheckForConflicting(int index);
    public bool CheckForZenlelinExceptionCandidate(int[] hours);
    public bool CheckForZenlelinCompliance(int[] previousDailyZenlelinUsage, bool[] previousWeeklyZenlelinUsage);
}
