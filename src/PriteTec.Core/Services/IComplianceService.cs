/*
 * Checks timelines against rest rules: it finds the dated NCs and the next non-conformity or
 * conformity time.
 */
using PriteTec.Core.Models.DataModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PriteTec.Core.Services;

public interface IComplianceService
{
    Task<List<NC>> CheckForConformity(System.DateTime date, List<Timeline> allTimelines);
    Task<System.DateTime> CheckForNextNonConformity(List<Timeline> timelines, System.DateTime checkFrom);
    Task<System.DateTime> CheckForNextConformity(List<Timeline> timelines);
    /// <summary>
    /// Synchronous, unlike the others; judges one timeline against the previous seven.
    /// </summary>
    RestCheckResults RestCheck(Timeline timeline, List<Timeline> previous7Timelines);
}
