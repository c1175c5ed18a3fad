/*
 * Server-sync contract: sets up the seafarer account, pulls time entry, locked dates, version
 * info, vessels and ranks, and sends records back. It covers onboard, offboard and departure
 * requests, hour records, comments, schedules, device and app details, pings, signatures,
 * withdrawals and feedback.
 */
using PriteTec.Core.Models.DataModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Api.Mobile.Client.Contracts;

namespace PriteTec.Core.Services;

public interface ISyncService
{
    /// <summary>
    /// Returns a nullable int, so the call may produce no id.
    /// </summary>
    Task<int?> SetSeafarerAccount(string username, string token);
    Task<CrewTimeEntry> GetTimeEntry();
    Task<List<DateTime>> GetLockedTimelineDates();
    Task<AppVersionInfo> GetAppVersionInfo();
    Task<List<Vessel>> GetVessels();
    Task<List<Rank>> GetRanks(int placeOfWorkId);
    /// <summary>
    /// The three movement requests take an isRetry flag and return the API response.
    /// </summary>
    Task<MobileApiResponse> RequestOffboard(DateTime from, bool isRetry);
    Task<MobileApiResponse> RequestOnboard(DateTime from, int placeOfWorkId, int rankId, bool watchkeeper, bool isRetry);
    Task<MobileApiResponse> RequestDeparture(DateTime from, DepartureWorkHistoryState state, bool isRetry);
    /// <summary>
    /// Updates and deletes both take the as and nc timeline lists.
    /// </summary>
    Task SendHourRecordUpdate(List<Timeline> asTimelines, List<Timeline> ncTimelines);
    Task SendHourRecordDelete(List<Timeline> asTimelines, List<Timeline> ncTimelines);
    Task SendDailyComment(Timeline timeline);
    /// <summary>
    /// Takes the sync payload CrewSchedule, not the data-model one.
    /// </summary>
    Task SendCrewSchedule(PriteTec.Sync.Model.Payloads.CrewSchedule crewSchedule);
    Task SendAppInfo(string appVersion);
    Task SendDeviceInfo(string modelName, string modelNo, string networkProvider, string osVersion);
    Task SendPing(string networkProvider);
    Task SendDigitalSignature(Timesheet timesheet, string signature);
    Task SendWithdrawal(Timesheet timesheet);
    Task SendUserFeedback(UserFeedback feedback);
}
