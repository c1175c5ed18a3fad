/*
 * Loads a crew member's profile, regimes and crew schedules from the mobile REST API into the
 * seafarer service, then builds per-day timelines and per-month timesheets from the time entry and
 * timesheet sign-offs. It also turns local edits, comments, schedules, sign-offs and device data
 * into validated payloads and publishes them as outbound realtime messages. Every REST call uses
 * the bearer token from the identity service and the API address built once in the constructor.
 * The timeline and timesheet methods read the seafarer, regimes and schedules that
 * SetSeafarerAccount stores. Most public methods catch failures, report them and return a fallback
 * value; the sign-off and withdrawal senders rethrow.
 */
using FluentValidation;
using FluentValidation.Results;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PriteTec.Api.Mobile.Client.Contracts;
using PriteTec.Common;
using PriteTec.Core.Clients;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Sync.Model.Common;
using PriteTec.Sync.Model.Payloads;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlteredSession = PriteTec.Sync.Model.Payloads.AlteredSession;
using AppInfo = PriteTec.Sync.Model.Payloads.AppInfo;
using AppVersionInfo = PriteTec.Api.Mobile.Client.Contracts.AppVersionInfo;
using Crew = PriteTec.Api.Mobile.Client.Contracts.Crew;
using CrewSchedule = PriteTec.Api.Mobile.Client.Contracts.CrewSchedule;
using DatedRegime = PriteTec.Api.Mobile.Client.Contracts.DatedRegime;
using DateRange = PriteTec.Sync.Model.Common.DateRange;
using DeviceInfo = PriteTec.Sync.Model.Payloads.DeviceInfo;
using DailyComment = PriteTec.Sync.Model.Payloads.DailyComment;
using DepartureWorkHistoryState = PriteTec.Api.Mobile.Client.Contracts.DepartureWorkHistoryState;
using NonComplianceInfo = PriteTec.Sync.Model.Payloads.NonComplianceInfo;
using Rank = PriteTec.Api.Mobile.Client.Contracts.Rank;
using SignOffStatus = PriteTec.Api.Mobile.Client.Contracts.SignOffStatus;
using TimeEntry = PriteTec.Api.Mobile.Client.Contracts.TimeEntry;
using TimingState = PriteTec.Common.TimingState;
using UserFeedback = PriteTec.Core.Models.DisplayModels.UserFeedback;
using UserFeedbackType = PriteTec.Common.UserFeedbackType;
using Vessel = PriteTec.Api.Mobile.Client.Contracts.Vessel;
using WorkState = PriteTec.Sync.Model.Payloads.WorkState;
using WorkTiming = PriteTec.Sync.Model.Payloads.WorkTiming;

namespace PriteTec.Core.Services
{
    /// <summary>
    /// Every REST call and outbound message goes through this service, which keeps no state of its
    /// own beyond the API address and the cached device id.
    /// </summary>
    public class SyncService : ISyncService
    {
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly IRealtimeService _realtimeService;
        private readonly IPackageService _packageService;
        private readonly IIdentityService _identityService;
        private readonly ISeafarerService _seafarerService;
        private readonly IAppCenterReporterService _appCenterReporterService;
        private readonly IMobileApiClient _mobileApiClient;
        /// <summary>
        /// Built once from the package service URL and passed to every mobile API call, so all
        /// requests share one base address.
        /// </summary>
        private readonly Uri _priteTecApiUri;
        /// <summary>
        /// Backing cache for DeviceId; it stays null until the first lookup returns a value.
        /// </summary>
        private string _deviceId;

        public SyncService(
            IDateTimeProviderService dateTimeProviderService,
            IRealtimeService realtimeService,
            IPackageService packageService,
            IIdentityService identityService,
            ISeafarerService seafarerService,
            IAppCenterReporterService appCenterReporterService, IMobileApiClient priteTecApiClient)
        {
            _dateTimeProviderService = dateTimeProviderService;
            _realtimeService = realtimeService;
            _packageService = packageService;
            _identityService = identityService;
            _seafarerService = seafarerService;
            _appCenterReporterService = appCenterReporterService;
            _mobileApiClient = priteTecApiClient;
            // new Uri throws on a malformed or relative string, so a bad configured URL fails
            // construction rather than a later request.
            _priteTecApiUri = new Uri(_packageService.PriteTecApiUrl);
        }

        /// <summary>
        /// Fetches the crew record and schedules, then walks each work history to pick its regime
        /// and the schedules that start inside it. The seafarer, regimes and schedules are stored
        /// together only after every fetch and match has succeeded. Any exception is reported and
        /// the method returns default, which for int? is null, so callers see null instead of a
        /// crew id.
        /// </summary>
        public async Task<int?> SetSeafarerAccount(string username, string token)
        {
            try
            {
                // setup seafarer
                Crew crew = await _mobileApiClient.GetCurrentCrew(_priteTecApiUri, token);
                List<CrewSchedule> schedules = new List<CrewSchedule>();

                // GetCrewSchedules turns a failed fetch into an empty list, so a schedule error
                // leaves every work history without schedules instead of aborting the account
                // setup.
                ICollection<CrewSchedule> crewSchedules = await GetCrewSchedules(token);

                // setup regimes
                List<DatedRegime> regimes = new List<DatedRegime>();
                // Keyed by place of work so that regimes are requested once per place, even when
                // several work histories share a vessel.
                Dictionary<int, List<DatedRegime>> regimesByPlaceOfWorkIds = new Dictionary<int, List<DatedRegime>>();
                foreach (WorkHistory wh in crew.WorkHistories)
                {
                    if (!regimesByPlaceOfWorkIds.ContainsKey((int)wh.PlaceOfWorkId))
                    {
                        ICollection<DatedRegime> regimesForPlaceOfWork = await _mobileApiClient.GetRegimes((int)wh.PlaceOfWorkId, _priteTecApiUri, token);
                        regimesByPlaceOfWorkIds.Add((int)wh.PlaceOfWorkId, regimesForPlaceOfWork.ToList());
                    }

                    // Takes the first regime that is active on the work history's start date: it
                    // must start on or before that date and either have no end or end strictly
                    // after it. Example: regimes Jan 1–Jun 1 and Jun 1–open with a work history
                    // starting Jun 1; the first fails because Jun 1 is not after Jun 1, so the
                    // second is chosen.
                    DatedRegime regimeForThisWorkHistory = regimesByPlaceOfWorkIds[(int)wh.PlaceOfWorkId]
                        .FirstOrDefault(r => r.ActiveFrom <= wh.ActiveFrom
                                && ((r.ActiveTo != null && r.ActiveTo > wh.ActiveFrom) || r.ActiveTo == null));

                    // The stored regime carries the work history's dates, not the regime's own, so
                    // later lookups by day resolve through work-history periods.
                    regimes.Add(new DatedRegime
                    {
                        ActiveFrom = wh.ActiveFrom.GetValueOrDefault(),
                        ActiveTo = wh.ActiveTo ?? DateTime.MaxValue, // ActiveTo for the latest Work History will be null in the API
                        Regime = regimeForThisWorkHistory.Regime
                    });

                    // setup crew schedules
                    IEnumerable<CrewSchedule> crewSchedulesForThisWorkHistory = crewSchedules
                        .Where(s => s.ActiveFrom >= wh.ActiveFrom && (wh.ActiveTo == null || s.ActiveFrom < wh.ActiveTo))
                        .Select(s => new CrewSchedule
                        {
                            Id = s.Id,
                            ActiveFrom = s.ActiveFrom.GetValueOrDefault(),
                            ActiveTo = s.ActiveTo ?? DateTime.MaxValue, // ActiveTo for the latest Work History will be null in the API
                            NwkHoursMayVary = s.NwkHoursMayVary,
                            Watchkeeper = s.Watchkeeper,
                            Schedule = s.Schedule
                        });

                    // Only schedules whose start falls in [work history start, work history end)
                    // are kept; an open-ended history accepts any later start. Example: history
                    // Mar 1–Apr 1 keeps a schedule starting Mar 10 but drops one starting Feb 20,
                    // even if it is still active in March.
                    schedules.AddRange(crewSchedulesForThisWorkHistory);
                }

                // These setters run only after the loop has finished, so an exception in any fetch
                // or match jumps to the catch before any of them is called.
                _seafarerService.SetSeafarer(new Seafarer(username, crew));
                _seafarerService.SetRegimes(regimes);
                _seafarerService.SetSchedules(schedules);

                return crew.Id;
            }
            catch (Exception e)
            {
                // The failure is reported here because the caller only receives a null id.
                _appCenterReporterService.ReportException(e);
                return default;
            }
        }

        /// <summary>
        /// Failures are swallowed without a report and become an empty collection.
        /// </summary>
        private async Task<ICollection<CrewSchedule>> GetCrewSchedules(string token)
        {
            try
            {
                return await _mobileApiClient.GetCrewSchedules(_priteTecApiUri, token);
            }
            catch
            {
                return new List<CrewSchedule>();
            }
        }

        /// <summary>
        /// Expands each fully bounded sign-off range into single days and returns them sorted. An
        /// exception anywhere is reported and yields an empty list.
        /// </summary>
        public async Task<List<DateTime>> GetLockedTimelineDates()
        {
            try
            {
                string token = await _identityService.GetBearerToken();
                Seafarer seafarer = _seafarerService.GetSeafarer();
                // First day of the month two months back. Example: DateNow of May 15 gives Mar 1.
                DateTime firstDayTwoMonthsAgo = new DateTime(_dateTimeProviderService.DateNow.AddMonths(-2).Year, _dateTimeProviderService.DateNow.AddMonths(-2).Month, 1);

                TimeEntry timeEntry = await GetTimeEntry(seafarer, firstDayTwoMonthsAgo, token);

                // Ranges missing either end are skipped, since they cannot be expanded day by day.
                var dateRanges = timeEntry.TimesheetSignOffDateRanges.Where(x => x.FromDate != null && x.ToDate != null);
                var lockedDates = new List<DateTime>();

                foreach (var dateRange in dateRanges)
                {
                    // ToDate is exclusive. Example: From Mar 1, To Mar 4 adds Mar 1, Mar 2 and Mar
                    // 3.
                    for (var lockedDate = dateRange.FromDate;
                        lockedDate < dateRange.ToDate;
                        lockedDate = lockedDate.Value.AddDays(1))
                    {
                        lockedDates.Add(lockedDate.Value);
                    }
                }

                // Overlapping ranges add the same day more than once, because nothing removes
                // repeats before sorting.
                return lockedDates.OrderBy(x => x).ToList();
            }
            catch (Exception e)
            {
                _appCenterReporterService.ReportException(e);
                return new List<DateTime>();
            }
        }

        /// <summary>
        /// Returns null on any failure without reporting it. GetTimelineForDay accepts a null
        /// record and falls back to scheduled segments, no NCs and no comment.
        /// </summary>
        private async Task<TimeEntry> GetTimeEntry(Seafarer seafarer, DateTime firstDayTwoMonthsAgo, string token)
        {
            try
            {
                return await _mobileApiClient.GetTimeEntry(seafarer.CrewId, firstDayTwoMonthsAgo, _priteTecApiUri, token);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds one timeline per day from the first day two months back through the last day of
        /// next month, then one timesheet per work history overlapping each month. The timesheet
        /// status is read from the timelines built in the first loop, so that loop must come first.
        /// Any failure is reported and null is returned.
        /// </summary>
        public async Task<CrewTimeEntry> GetTimeEntry()
        {
            try
            {
                string token = await _identityService.GetBearerToken();
                Seafarer seafarer = _seafarerService.GetSeafarer();
                DateTime firstDayTwoMonthsAgo = new DateTime(_dateTimeProviderService.DateNow.AddMonths(-2).Year, _dateTimeProviderService.DateNow.AddMonths(-2).Month, 1);
                // Last day of next month. Example: DateNow of May 15 gives Jun 30, so the day loop
                // covers Mar 1 to Jun 30, 122 days.
                DateTime lastDayNextMonth = new DateTime(_dateTimeProviderService.DateNow.AddMonths(1).Year, _dateTimeProviderService.DateNow.AddMonths(1).Month, DateTime.DaysInMonth(_dateTimeProviderService.DateNow.AddMonths(1).Year, _dateTimeProviderService.DateNow.AddMonths(1).Month));

                TimeEntry timeEntry = await GetTimeEntry(seafarer, firstDayTwoMonthsAgo, token);
                // Sign-offs are fetched once for the whole window and shared by every day's
                // timeline.
                var signOffs = await _mobileApiClient.GetTimesheetSignOffs(seafarer.CrewId, firstDayTwoMonthsAgo, _priteTecApiUri, token);

                List<Timeline> timelines = new List<Timeline>();
                for (DateTime day = firstDayTwoMonthsAgo; day <= lastDayNextMonth; day = day.AddDays(1))
                {
                    // Days outside active sea service still get a timeline, with no segments, NCs
                    // or comment and the NotValid status, so the day list has no gaps.
                    if (seafarer.HasActiveSeaService(day))
                    {
                        // The sign-off collection is copied into a new list on every day of the
                        // loop.
                        timelines.Add(GetTimelineForDay(timeEntry, signOffs.ToList(), day));
                    }
                    else
                    {
                        timelines.Add(Timeline.Create(day, null, null, null, ValidationStatus.NotValid));
                    }
                }

                // Timesheets
                List<SeafarerWorkHistory> workHistories = _seafarerService.GetSeafarer().WorkHistories;
                List<Timesheet> timesheets = new List<Timesheet>();
                // The bound is one month before the last day of next month, so next month gets no
                // timesheet. Example: bound Jun 30 minus a month is May 30, so months Mar 1, Apr 1
                // and May 1 qualify and Jun 1 does not.
                for (DateTime month = firstDayTwoMonthsAgo; month <= lastDayNextMonth.AddMonths(-1); month = month.AddMonths(1))
                {
                    DateTime firstDayOfThisMonth = month;
                    DateTime lastDayOfThisMonth = new DateTime(month.Year, month.Month, DateTime.DaysInMonth(month.Year, month.Month));

                    // Overlap test: the work history starts by the end of the month and its
                    // ActiveTo is on or after the first of the month.
                    IEnumerable<SeafarerWorkHistory> workHistoriesForThisMonth = workHistories
                        .Where(wh => wh.ActiveFrom <= lastDayOfThisMonth && wh.ActiveTo >= firstDayOfThisMonth);

                    timesheets.AddRange(workHistoriesForThisMonth.Select(wh =>
                    {
                        // Each timesheet is clipped to the month and to the day before ActiveTo,
                        // which is treated as exclusive. Example: history Apr 10–Apr 20 in April
                        // gives a timesheet from Apr 10 to Apr 19.
                        DateTime startDate = firstDayOfThisMonth > wh.ActiveFrom ? firstDayOfThisMonth : wh.ActiveFrom;
                        DateTime signOffEndDate = wh.ActiveTo.AddDays(-1);
                        DateTime endDate = lastDayOfThisMonth < signOffEndDate ? lastDayOfThisMonth : signOffEndDate;
                        // The timeline for the period's first day supplies the status for the
                        // whole timesheet; the match is on the exact date.
                        var timelineForFirstDayOfPeriod = timelines.FirstOrDefault(t => t.Date == startDate);
                        
                        return new Timesheet(startDate, endDate, timelineForFirstDayOfPeriod.ValidationStatus);
                    }));
                }
                // The last-sync marker is reset only after timelines and timesheets are both
                // built, because any earlier exception jumps to the catch.
                _realtimeService.ResetLastSyncOn();

                // Days were added in ascending order already; the sort keeps the result ordered by
                // date.
                return new CrewTimeEntry
                {
                    Timelines = timelines.OrderBy(t => t.Date).ToList(),
                    Timesheets = timesheets
                };
            }
            catch (Exception e)
            {
                _appCenterReporterService.ReportException(e);
                return null;
            }
        }

        /// <summary>
        /// Returns null when the token or the request fails, after reporting the error.
        /// </summary>
        public async Task<AppVersionInfo> GetAppVersionInfo()
        {
            try
            {
                string token = await _identityService.GetBearerToken();

                return await _mobileApiClient.GetAppVersionInfo(_priteTecApiUri, token);
            }
            catch (Exception e)
            {
                _appCenterReporterService.ReportException(e);
                return null;
            }
        }

        /// <summary>
        /// Failures are reported and turned into an empty list, so callers cannot tell "no vessels"
        /// from an error.
        /// </summary>
        public async Task<List<Vessel>> GetVessels()
        {
            try
            {
                string token = await _identityService.GetBearerToken();

                ICollection<Vessel> vessels = await _mobileApiClient.GetVessels(_priteTecApiUri, token);
                return vessels.ToList();
            }
            catch (Exception e)
            {
                _appCenterReporterService.ReportException(e);
                return new List<Vessel>();
            }
        }

        /// <summary>
        /// Same fallback as GetVessels: an empty list on any failure.
        /// </summary>
        public async Task<List<Rank>> GetRanks(int placeOfWorkId)
        {
            try
            {
                string token = await _identityService.GetBearerToken();

                ICollection<Rank> ranks = await _mobileApiClient.GetRanks(placeOfWorkId, _priteTecApiUri, token);
                return ranks.ToList();
            }
            catch (Exception e)
            {
                _appCenterReporterService.ReportException(e);
                return new List<Rank>();
            }
        }

        /// <summary>
        /// Gives one of three results: Success, Failure carrying the API's error response, or
        /// Exception with a fixed user message. The typed ApiException catch must come before the
        /// general one, because C# rejects a more specific catch placed after a broader one.
        /// </summary>
        public async Task<MobileApiResponse> RequestOffboard(DateTime from, bool isRetry)
        {
            try
            {
                string token = await _identityService.GetBearerToken();

                await _mobileApiClient.PutOffboard(from, isRetry, _priteTecApiUri, token);
                return MobileApiResponse.Success();
            }
            catch (ApiException<ErrorResponse> e)
            {
                _appCenterReporterService.ReportException(e);
                return MobileApiResponse.Failure(e);
            }
            catch (Exception e)
            {
                _appCenterReporterService.ReportException(e);
                return MobileApiResponse.Exception("There has been an error processing your onboard request. Make sure you are online and try again or contact support if the error persists.");
            }
        }

        /// <summary>
        /// Same three-way result as RequestOffboard, for posting a departure with the given
        /// work-history state.
        /// </summary>
        public async Task<MobileApiResponse> RequestDeparture(DateTime from, DepartureWorkHistoryState state, bool isRetry)
        {
            try
            {
                string token = await _identityService.GetBearerToken();

                await _mobileApiClient.PostDepart(from, state, isRetry, _priteTecApiUri, token);
                return MobileApiResponse.Success();
            }
            catch (ApiException<ErrorResponse> e)
            {
                _appCenterReporterService.ReportException(e);
                return MobileApiResponse.Failure(e);
            }
            catch (Exception e)
            {
                _appCenterReporterService.ReportException(e);
                return MobileApiResponse.Exception("There has been an error processing your onboard request. Make sure you are online and try again or contact support if the error persists.");
            }
        }

        /// <summary>
        /// Same three-way result, posting the place of work, rank and watchkeeper flag with the
        /// onboard date.
        /// </summary>
        public async Task<MobileApiResponse> RequestOnboard(DateTime from, int placeOfWorkId, int rankId, bool watchkeeper, bool isRetry)
        {
            try
            {
                string token = await _identityService.GetBearerToken();

                await _mobileApiClient.PostOnboard(from, placeOfWorkId, rankId, watchkeeper, isRetry, _priteTecApiUri, token);
                return MobileApiResponse.Success();
            }
            catch (ApiException<ErrorResponse> e)
            {
                _appCenterReporterService.ReportException(e);
                return MobileApiResponse.Failure(e);
            }
            catch (Exception e)
            {
                _appCenterReporterService.ReportException(e);
                return MobileApiResponse.Exception("There has been an error processing your onboard request. Make sure you are online and try again or contact support if the error persists.");
            }
        }

        /// <summary>
        /// Builds one altered session per edited timeline, merging each unpaid ("Other") segment
        /// with the segments that touch it on either side. It then adds one non-compliance entry
        /// per NC timeline, validates the update and publishes it. Work timings list the merged
        /// segments, while work states list the original unpaid segments marked Unpaid.
        /// </summary>
        public async Task SendHourRecordUpdate(List<Timeline> asTimelines, List<Timeline> ncTimelines)
        {
            List<AlteredSession> alteredSessions = new List<AlteredSession>();
            foreach (Timeline timeline in asTimelines)
            {
                List<TimelineSegment> allSegments = timeline?.WorkSegments.ToList() ?? new List<TimelineSegment>();
                // Only segments whose WorkType is exactly "Other" are treated as unpaid.
                List<TimelineSegment> unpaidSegments = timeline?.WorkSegments?.Where(x => x.WorkType == "Other").ToList() ?? new List<TimelineSegment>();

                foreach (var unpaidSegment in unpaidSegments)
                {
                    // Neighbours are found by exact DateTime equality with the unpaid segment's
                    // edges, so a gap of even a minute stops a merge.
                    var incompletePaidSegmentLeftOfUnpaidSegment = allSegments.FirstOrDefault(s => s.EndDateTime == unpaidSegment.StartDateTime);
                    var incompletePaidSegmentRightOfUnpaidSegment = allSegments.FirstOrDefault(s => s.StartDateTime == unpaidSegment.EndDateTime);

                    DateTime newStartDateTime = unpaidSegment.StartDateTime;
                    DateTime newEndDateTime = unpaidSegment.EndDateTime;

                    // Example: work 08:00–10:00, Other 10:00–11:00 and work 11:00–12:00 become one
                    // Other segment from 08:00 to 12:00 after both neighbours are removed.
                    if (incompletePaidSegmentLeftOfUnpaidSegment != null)
                    {
                        newStartDateTime = incompletePaidSegmentLeftOfUnpaidSegment.StartDateTime;
                        allSegments.Remove(incompletePaidSegmentLeftOfUnpaidSegment);
                    }

                    if (incompletePaidSegmentRightOfUnpaidSegment != null)
                    {
                        newEndDateTime = incompletePaidSegmentRightOfUnpaidSegment.EndDateTime;
                        allSegments.Remove(incompletePaidSegmentRightOfUnpaidSegment);
                    }


                    // When no neighbour touched the unpaid segment, it stays in the list
                    // unchanged.
                    if (newStartDateTime != unpaidSegment.StartDateTime || newEndDateTime != unpaidSegment.EndDateTime)
                    {
                        // The original unpaid segment is located by its time-of-day values and
                        // swapped for the widened one.
                        var incompleteSegment = allSegments.First(s => s.StartTime == unpaidSegment.StartTime && s.EndTime == unpaidSegment.EndTime);
                        allSegments.Remove(incompleteSegment); // replace unpaid segment with completed segment
                        allSegments.Add(TimelineSegment.Create(newStartDateTime, newEndDateTime, "Other"));
                    }

                }

                // The altered session's Modified value is the timeline's last time-entry update in
                // UTC.
                alteredSessions.Add(new AlteredSession
                {
                    Modified = timeline.TimeEntryLastUpdated.UtcDateTime,
                    OccurredOn = timeline.Date,
                    WorkTimings = allSegments.Select(x => new WorkTiming
                    {
                        StartTime = x.StartTime,
                        EndTime = x.EndTime == DateTimeProviderService.Midnight24 ? DateTimeProviderService.Midnight : x.EndTime
                    }).ToList(),
                    WorkStates = unpaidSegments.Select(x => new WorkState
                    {
                        StartTime = x.StartTime,
                        EndTime = x.EndTime == DateTimeProviderService.Midnight24 ? DateTimeProviderService.Midnight : x.EndTime,
                        State = TimingState.Unpaid
                    }).ToList()
                });
            }

            ValidationResult hrValidationResult = null;
            // An empty asTimelines makes First throw here, outside the try, so that exception
            // reaches the caller unreported.
            DateTime day = asTimelines.First().Date;
            // The regime for the first altered day is used to convert every NC, across all NC
            // timelines.
            DatedRegime regime = _seafarerService.GetRegime(day);

            // Each NC timeline becomes a single NonComplianceInfo holding all of its NCs.
            List<NonComplianceInfo> nonConformities = ncTimelines.SelectMany(t => new List<NonComplianceInfo>
            {
                new NonComplianceInfo
                {
                    TestDate = t.Date,
                    NonConformities = t.NCs.Select(x => x.ToSyncNonConformity(regime)).ToList(),
                    Modified = t.NCsLastUpdated.UtcDateTime
                }
            }).ToList();

            try
            {
                HourRecordUpdate hourRecordUpdate = new HourRecordUpdate()
                {
                    AlteredSessions = alteredSessions,
                    NonConformities = nonConformities
                };
                // The device id is set before validation, so validation sees the full payload.
                hourRecordUpdate.DeviceId = DeviceId;

                // A failed validation is turned into an exception so that the catch reports it
                // along with the diagnostic data.
                hrValidationResult = await hourRecordUpdate.ValidateAsync();
                if (!hrValidationResult.IsValid)
                {
                    throw new Exception("Invalid Hour Record Update");
                }

                string hrJsonObj = JsonConvert.SerializeObject(hourRecordUpdate);
                // The list of altered dates is serialized separately and passed as the message's
                // third argument.
                string hrTimestamps = JsonConvert.SerializeObject(alteredSessions.Select(s => s.OccurredOn));
                OutboundMessage hrMessage = new OutboundMessage("HourRecordUpdated", hrJsonObj, hrTimestamps);
                _realtimeService.Publish(hrMessage);
            }
            catch (Exception e)
            {
                string asTimelinesJsonStr = asTimelines is null ? null : JsonConvert.SerializeObject(asTimelines, Formatting.None);
                string ncTimelinesJsonStr = ncTimelines is null ? null : JsonConvert.SerializeObject(ncTimelines, Formatting.None);
                // Diagnostic data is attached only when validation has run and failed; other
                // failures are reported with null data.
                List<string> data = !hrValidationResult.IsValid ? new List<string>
                {
                    $"asTimelines: {asTimelinesJsonStr}",
                    $"ncTimelines: {ncTimelinesJsonStr}",
                    JsonConvert.SerializeObject(alteredSessions, Formatting.None),
                    JsonConvert.SerializeObject(nonConformities, Formatting.None),
                    string.Join(",", hrValidationResult.Errors.Select(e => e.ErrorMessage)),
                    Environment.StackTrace
                } : null;
                _appCenterReporterService.ReportException(e, data);
            }
        }

        /// <summary>
        /// Sends only the distinct dates to delete, both for altered sessions and for
        /// non-conformities, with the same validate, publish or report flow as updates.
        /// </summary>
        public async Task SendHourRecordDelete(List<Timeline> asTimelines, List<Timeline> ncTimelines)
        {
            ValidationResult hrValidationResult = null;

            try
            {
                HourRecordDelete hourRecordDelete = new HourRecordDelete()
                {
                    AlteredSessionDates = asTimelines.Select(t => t.Date).Distinct().ToList(),
                    NonConformityDates = ncTimelines.Select(t => t.Date).Distinct().ToList()
                };
                hourRecordDelete.DeviceId = DeviceId;

                hrValidationResult = await hourRecordDelete.ValidateAsync();
                if (!hrValidationResult.IsValid)
                {
                    throw new Exception("Invalid Hour Record Delete");
                }

                string hrJsonObj = JsonConvert.SerializeObject(hourRecordDelete);
                // Only the altered-session dates go into the message's timestamp argument; the NC
                // dates are sent in the payload alone.
                string hrTimestamps = JsonConvert.SerializeObject(hourRecordDelete.AlteredSessionDates);
                OutboundMessage hrMessage = new OutboundMessage("HourRecordDeleted", hrJsonObj, hrTimestamps);
                _realtimeService.Publish(hrMessage);
            }
            catch (Exception e)
            {
                List<string> data = !hrValidationResult.IsValid ? new List<string> { string.Join(",", hrValidationResult.Errors.Select(e => e.ErrorMessage)), Environment.StackTrace } : null;
                _appCenterReporterService.ReportException(e, data);
            }
        }

        /// <summary>
        /// The comment's Modified value is the timeline's daily-comment update time in UTC.
        /// </summary>
        public async Task SendDailyComment(Timeline timeline)
        {
            ValidationResult dcValidationResult = null;

            // The payload is built before the try, so a null timeline throws to the caller instead
            // of being reported.
            DailyComment dailyComment = new DailyComment
            {
                Dated = timeline.Date,
                Text = timeline.Comment,
                Modified = timeline.DailyCommentLastUpdated.UtcDateTime,
                DeviceId = DeviceId
            };

            try
            {
                dcValidationResult = await dailyComment.ValidateAsync();
                if (!dcValidationResult.IsValid)
                {
                    throw new Exception("Invalid Daily Comment");
                }

                string dcJsonObj = JsonConvert.SerializeObject(dailyComment);
                // The timestamp argument is the serialized comment date.
                string dcTimestamps = JsonConvert.SerializeObject(dailyComment.Dated);
                OutboundMessage dcMessage = new OutboundMessage("DailyCommentUpdated", dcJsonObj, dcTimestamps);
                _realtimeService.Publish(dcMessage);
            }
            catch (Exception e)
            {
                List<string> data = !dcValidationResult.IsValid ? new List<string> {
                    JsonConvert.SerializeObject(dailyComment, Formatting.None),
                    string.Join(",", dcValidationResult.Errors.Select(e => e.ErrorMessage)), Environment.StackTrace} : null;
                _appCenterReporterService.ReportException(e, data);
            }
        }

        /// <summary>
        /// The caller's schedule object is changed in place: its DeviceId is overwritten before
        /// validation.
        /// </summary>
        public async Task SendCrewSchedule(PriteTec.Sync.Model.Payloads.CrewSchedule crewSchedule)
        {
            ValidationResult csValidationResult = null;

            crewSchedule.DeviceId = DeviceId;

            try
            {
                csValidationResult = await crewSchedule.ValidateAsync();
                if (!csValidationResult.IsValid)
                {
                    throw new Exception("Invalid Crew Schedule");
                }

                string csJsonObj = JsonConvert.SerializeObject(crewSchedule);
                // The message is built with two arguments, with no timestamp argument as the
                // hour-record and comment messages have.
                OutboundMessage csMessage = new OutboundMessage("ScheduleUpdated", csJsonObj);
                _realtimeService.Publish(csMessage);
            }
            catch (Exception e)
            {
                List<string> data = !csValidationResult.IsValid ? new List<string> {
                    JsonConvert.SerializeObject(crewSchedule, Formatting.None),
                    string.Join(",", csValidationResult.Errors.Select(e => e.ErrorMessage)), Environment.StackTrace} : null;
                _appCenterReporterService.ReportException(e, data);
            }
        }

        /// <summary>
        /// The app version is sent both inside the payload and as the message's third argument.
        /// </summary>
        public async Task SendAppInfo(string appVersion)
        {
            ValidationResult aiValidationResult = null;

            AppInfo appInfo = new AppInfo()
            {
                AppVersion = appVersion
            };
            appInfo.DeviceId = DeviceId;

            try
            {
                aiValidationResult = await appInfo.ValidateAsync();
                if (!aiValidationResult.IsValid)
                {
                    throw new Exception("Invalid App Info");
                }

                string aiJsonObj = JsonConvert.SerializeObject(appInfo);
                OutboundMessage aiMessage = new OutboundMessage("ApplicationInformation", aiJsonObj, appVersion);
                _realtimeService.Publish(aiMessage);
            }
            catch (Exception e)
            {
                List<string> data = !aiValidationResult.IsValid ? new List<string> {
                    JsonConvert.SerializeObject(appInfo, Formatting.None),
                    string.Join(",", aiValidationResult.Errors.Select(e => e.ErrorMessage)), Environment.StackTrace} : null;
                _appCenterReporterService.ReportException(e, data);
            }
        }

        /// <summary>
        /// The device id and the four device details are validated together before publishing.
        /// </summary>
        public async Task SendDeviceInfo(string modelName, string modelNo, string networkProvider, string osVersion)
        {
            ValidationResult diValidationResult = null;

            DeviceInfo deviceInfo = new DeviceInfo()
            {
                DeviceId = DeviceId,
                ModelName = modelName,
                ModelNo = modelNo,
                NetworkProvider = networkProvider,
                OSVersion = osVersion
            };

            try
            {
                diValidationResult = await deviceInfo.ValidateAsync();
                if (!diValidationResult.IsValid)
                {
                    throw new Exception("Invalid Device Info");
                }

                string diJsonObj = JsonConvert.SerializeObject(deviceInfo);
                OutboundMessage diMessage = new OutboundMessage("DeviceInformation", diJsonObj, "DeviceInformation");
                _realtimeService.Publish(diMessage);
            }
            catch (Exception e)
            {
                List<string> data = !diValidationResult.IsValid ? new List<string> {
                    JsonConvert.SerializeObject(deviceInfo, Formatting.None),
                    string.Join(",", diValidationResult.Errors.Select(e => e.ErrorMessage)), Environment.StackTrace} : null;
                _appCenterReporterService.ReportException(e, data);
            }
        }

        /// <summary>
        /// A missing device id or network provider is sent as "N/A", so the ping is still
        /// published. The later check then throws, sending the case into the catch to be reported.
        /// </summary>
        public async Task SendPing(string networkProvider)
        {
            ValidationResult pValidationResult = null;

            Ping ping = new Ping()
            {
                DeviceId = DeviceId ?? "N/A",
                NetworkProvider = networkProvider ?? "N/A",
            };

            try
            {
                pValidationResult = await ping.ValidateAsync();
                if (!pValidationResult.IsValid)
                {
                    throw new Exception("Invalid Ping");
                }

                string pJsonObj = JsonConvert.SerializeObject(ping);
                OutboundMessage pMessage = new OutboundMessage("Ping", pJsonObj, "Ping");
                _realtimeService.Publish(pMessage);

                // This runs after Publish, so a ping with missing values has already gone out when
                // the exception is raised.
                if (string.IsNullOrEmpty(networkProvider) || string.IsNullOrEmpty(DeviceId))
                {
                    throw new Exception("SendPing Incorrect Parameters");
                }
            }
            catch (Exception e)
            {
                List<string> data = !pValidationResult.IsValid ? new List<string> {
                    JsonConvert.SerializeObject(ping, Formatting.None),
                    string.Join(",", pValidationResult.Errors.Select(e => e.ErrorMessage)),
                    $"{_seafarerService?.Email} - {_packageService?.DeviceModelName} - {_packageService?.DeviceModelNo} - {_packageService?.DeviceOSVersion}",
                    Environment.StackTrace} : null;
                _appCenterReporterService.ReportException(e, data);
            }
        }

        /// <summary>
        /// Sends a sign-off request for the timesheet range from StartDate to SignOffEndDate with
        /// the signature. Unlike the other senders, it rethrows after reporting, so the caller sees
        /// the failure.
        /// </summary>
        public async Task SendDigitalSignature(Timesheet timesheet, string signature)
        {
            ValidationResult soValidationResult = null;

            var seafarer = _seafarerService.GetSeafarer();

            TimesheetSignOffRequest signOff = new TimesheetSignOffRequest
            {
                DeviceId = DeviceId,
                DateRange = new DateRange { FromDate = timesheet.StartDate, ToDate = timesheet.SignOffEndDate },
                Signature = signature,
                SignedOn = _dateTimeProviderService.Now.ToUniversalTime().AddMinutes(-1)
            };

            try
            {
                soValidationResult = await signOff.ValidateAsync();
                if (!soValidationResult.IsValid)
                {
                    throw new Exception("Invalid Timesheet Sign Off Request");
                }

                string requestJson = JsonConvert.SerializeObject(signOff);
                OutboundMessage requestMessage = new OutboundMessage("TimesheetSignOffRequestV2", requestJson);
                _realtimeService.Publish(requestMessage);
            }
            catch (Exception e)
            {
                List<string> data = !soValidationResult.IsValid ? new List<string> {
                    JsonConvert.SerializeObject(signOff, Formatting.None),
                    string.Join(",", soValidationResult.Errors.Select(e => e.ErrorMessage)), Environment.StackTrace} : null;
                _appCenterReporterService.ReportException(e, data);
                // Rethrowing keeps the original stack trace, so the caller can react to a failed
                // sign-off.
                throw;
            }
        }

        /// <summary>
        /// Withdraws a sign-off for the same range that SendDigitalSignature uses, and rethrows
        /// after reporting.
        /// </summary>
        public async Task SendWithdrawal(Timesheet timesheet)
        {
            ValidationResult soValidationResult = null;

            var withdrawal = new TimesheetSignOffWithdrawal
            {
                DeviceId = DeviceId,
                DateRange = new DateRange
                {
                    FromDate = timesheet.StartDate,
                    ToDate = timesheet.SignOffEndDate
                }
            };

            try
            {
                soValidationResult = await withdrawal.ValidateAsync();
                if (!soValidationResult.IsValid)
                {
                    throw new Exception("Invalid Timesheet Sign Off Withdrawal Request");
                }

                string requestJson = JsonConvert.SerializeObject(withdrawal);
                OutboundMessage requestMessage = new OutboundMessage("TimesheetSignOffWithdrawV2", requestJson);
                _realtimeService.Publish(requestMessage);
            }
            catch (Exception e)
            {
                List<string> data = !soValidationResult.IsValid ? new List<string> {
                    JsonConvert.SerializeObject(withdrawal, Formatting.None),
                    string.Join(",", soValidationResult.Errors.Select(e => e.ErrorMessage)), Environment.StackTrace} : null;
                _appCenterReporterService.ReportException(e, data);
                throw;
            }
        }

        /// <summary>
        /// Wraps the feedback message as a NewReport payload, validates it and publishes it. The
        /// catch always builds diagnostic data, whatever the failure was.
        /// </summary>
        public async Task SendUserFeedback(UserFeedback feedback)
        {
            ValidationResult validationResult = null;
            try
            {
                var userFeedback = new PriteTec.Sync.Model.Payloads.UserFeedback
                {
                    DeviceId = DeviceId,
                    Message = feedback.Message,
                    UserFeedbackType = UserFeedbackType.NewReport,
                };
                validationResult = await userFeedback.ValidateAsync();
                if (!validationResult.IsValid)
                    throw new Exception("Invalid User Feedback Request");

                // StringEnumConverter writes enum values, such as the feedback type, as their
                // names instead of numbers.
                var requestJson = JsonConvert.SerializeObject(userFeedback, new StringEnumConverter());
                var requestMessage = new OutboundMessage("UserFeedback", requestJson);
                _realtimeService.Publish(requestMessage);
            }
            catch (Exception e)
            {
                List<string> data = new List<string>
                {
                    JsonConvert.SerializeObject(feedback, Formatting.None),
                    string.Join(",", validationResult.Errors.Select(e => e.ErrorMessage)),
                    Environment.StackTrace
                };
                _appCenterReporterService.ReportException(e, data);
            }
        }

        /// <summary>
        /// Assembles one day's timeline from the time entry and the sign-offs. A null time entry
        /// gives no NCs, scheduled segments and no comment. The three last-updated stamps and the
        /// validation status are set on the result before it is returned.
        /// </summary>
        private Timeline GetTimelineForDay(TimeEntry hourRecord, List<TimesheetSignOff> signOffs, DateTime day)
        {
            // Gathers the nine NC lists of every non-conformity record tested on this day into one
            // sequence and converts each item to an NC. The null-conditional chain falls back to
            // an empty list when there is no record.
            List<NC> ncs = hourRecord?.NonConformities.Where(x => day == x.TestDate.Value)
                .SelectMany(c => new List<Api.Mobile.Client.Contracts.NonConformity>()
                    .Concat(c.MinTotalRest7NCs)
                    .Concat(c.MaxTotalWork7NCs)
                    .Concat(c.MaxTotalWork24NCs)
                    .Concat(c.MinContinuousRest24NCs)
                    .Concat(c.MinTotalRest24NCs)
                    .Concat(c.Opa9024NCs)
                    .Concat(c.Opa9072NCs)
                    .Concat(c.TwoDayDerogationNCs)
                    .Concat(c.TwoPeriod24NCs))
                    .Select(nc => new NC
                    {
                        NonConformityType = nc.NonConformityType.ToModelNonConformityType(),
                        OccurredOn = nc.OccurredOn.Value,
                        StartDateTime = nc.StartDateTime.Value,
                        EndDateTime = nc.EndDateTime.Value,
                        Fatal = nc.Fatal.Value,
                        MinTotalSevenDayException = nc.MinTotalSevenDayException.GetValueOrDefault(),
                        ZenlelinExceptionCandidate = nc.ZenlelinExceptionCandidate.GetValueOrDefault()
                    })
                    .ToList()
                    ?? new List<NC>();

            // The day is not in the future and has an altered session
            var alteredSession = hourRecord?.AlteredSessions
                ?.FirstOrDefault(x => day <= _dateTimeProviderService.DateNow && day == x.OccurredOn.Value);

            // A stored altered session replaces the schedule-derived segments only for days up to
            // today, so future days always show the schedule.
            List<TimelineSegment> timelineSegments = alteredSession is null ? // if no updates have been made to the timeline
                _seafarerService.GetScheduledSegments(day) // GET THE DEFAULT SETTINGS FROM SCHEDULE
                : PriteTec.Core.Helpers.TimelineExtension.GetTimelineSegments(day, alteredSession.WorkTimings, alteredSession.WorkStates); // ELSE GET THE ALTERED SESSION SETTINGS
            
            var dailyComment = hourRecord
                ?.DailyComments
                ?.FirstOrDefault(x => x.Dated == day);

            // A missing or MinValue last-updated time falls back to the current UTC time.
            DateTime wasAlteredOn = alteredSession?.LastUpdated != null && alteredSession.LastUpdated != DateTime.MinValue
                ? alteredSession.LastUpdated.Value
                : DateTime.UtcNow;

            // With no time entry, the NC timestamp falls back to DateTime.MinValue.
            DateTime ncsLastModified = hourRecord?.NonConformities.Where(x => x.TestDate.Value == day)
                            .Select(x => x.LastUpdated)
                            .Max() ?? DateTime.MinValue;

            // A comment that is missing or has no real timestamp gets the current UTC time.
            DateTime dailyCommentLastModified = dailyComment is null || dailyComment.LastUpdated == null || dailyComment.LastUpdated == DateTime.MinValue
                ? DateTime.UtcNow
                : dailyComment.LastUpdated.Value;

            var validationStatus = ValidationStatus.NotSignedOff;
            // A sign-off covers this day when FromDate is on or before it and ToDate is after it.
            // Example: From Mar 1, To Apr 1 covers Mar 31 but not Apr 1. Only the first match is
            // used.
            var timesheetSignOff = signOffs.FirstOrDefault(s => s.DateRange.FromDate.Value <= day && s.DateRange.ToDate.Value.AddDays(-1) >= day);
            if (timesheetSignOff != null)
            {
                switch (timesheetSignOff.Status)
                {
                    case SignOffStatus.NotSignedOff:
                        validationStatus = ValidationStatus.NotSignedOff;
                        break;

                    case SignOffStatus.SignedOff:
                        validationStatus = ValidationStatus.SignedOff;
                        break;

                    case SignOffStatus.FullyValidated:
                        validationStatus = ValidationStatus.FullyValidated;
                        break;

                    // A withdrawn sign-off unlocks the day in the same way as having no sign-off
                    // at all.
                    case SignOffStatus.Withdrawn:
                        validationStatus = ValidationStatus.NotSignedOff;
                        break;
                }
            }

            var timeline = Timeline.Create(day, timelineSegments, ncs, dailyComment?.Text, validationStatus);
            // All three timestamps are stored as UTC, and the outbound payloads read them back
            // through UtcDateTime.
            timeline.TimeEntryLastUpdated = wasAlteredOn.ToUniversalTime();
            timeline.NCsLastUpdated = ncsLastModified.ToUniversalTime();
            timeline.DailyCommentLastUpdated = dailyCommentLastModified.ToUniversalTime();
            
            return timeline;
        }

        /// <summary>
        /// The id is looked up by the seafarer's email on first use and cached. A null result is
        /// not cached, so the lookup is tried again on the next access.
        /// </summary>
        private string DeviceId => _deviceId ?? (_deviceId = _packageService.GetDeviceId(_seafarerService.Email));
    }
}
