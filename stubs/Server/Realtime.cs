// Stand-in for the maker's backend as the consumer of the seafarers' realtime channels: the Ably stand-in hands it
// each message published on a channel (POST /channels/{name}/messages, with the realtime token given for the channel),
// and it applies what the app sends (PriteTec.Sync.Model's payloads) to the store as the backend does; the rest is kept as received.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PriteTec.Api.Mobile.Client.Contracts;
using Payloads = PriteTec.Sync.Model.Payloads;

namespace PriteTec.Server
{
    public static class Realtime
    {
        public static void Map(WebApplication app, Store store, Tokens tokens)
        {
            app.MapPost("/channels/{name}/messages", async (string name, HttpRequest request) =>
            {
                var header = request.Headers.Authorization.ToString();
                string channel = null;
                lock (tokens.RealtimeChannels)
                {
                    if (!header.StartsWith("Bearer ") || !tokens.RealtimeChannels.TryGetValue(header[7..], out channel) || channel != name)
                        return Results.Unauthorized();
                }
                var message = JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                var data = message["data"]?.Type == JTokenType.String ? (string)message["data"] : message["data"]?.ToString(Formatting.None);
                lock (store) Apply(store, (string)message["name"], data);
                return Results.Ok();
            });
        }

        static void Apply(Store store, string name, string data)
        {
            var entry = store.TimeEntry;
            switch (name)
            {
                case "HourRecordUpdated":
                    var update = JsonConvert.DeserializeObject<Payloads.HourRecordUpdate>(data);
                    foreach (var session in update.AlteredSessions)
                        Put(entry.AlteredSessions, s => s.OccurredOn == session.OccurredOn, new TimeEntryAlteredSession
                        {
                            OccurredOn = session.OccurredOn, LastUpdated = session.Modified, WorkTimings = Timings(session.WorkTimings), WorkStates = States(session.WorkStates)
                        });
                    foreach (var info in update.NonConformities)
                        Put(entry.NonConformities, n => n.TestDate == info.TestDate, NonConformities(info));
                    break;
                case "HourRecordDeleted":
                    var delete = JsonConvert.DeserializeObject<Payloads.HourRecordDelete>(data);
                    foreach (var day in delete.AlteredSessionDates) Put(entry.AlteredSessions, s => s.OccurredOn == day, null);
                    foreach (var day in delete.NonConformityDates) Put(entry.NonConformities, n => n.TestDate == day, null);
                    break;
                case "DailyCommentUpdated":
                    var comment = JsonConvert.DeserializeObject<Payloads.DailyComment>(data);
                    Put(entry.DailyComments, c => c.Dated == comment.Dated, new TimeEntryDailyComment { Dated = comment.Dated, Text = comment.Text, LastUpdated = comment.Modified });
                    break;
                case "TimesheetSignOffRequestV2":
                    SignOff(store, JsonConvert.DeserializeObject<Payloads.TimesheetSignOffRequest>(data).DateRange, SignOffStatus.SignedOff);
                    break;
                case "TimesheetSignOffWithdrawV2":
                    SignOff(store, JsonConvert.DeserializeObject<Payloads.TimesheetSignOffWithdrawal>(data).DateRange, SignOffStatus.Withdrawn);
                    break;
                case "ScheduleUpdated":
                    var schedule = JsonConvert.DeserializeObject<Payloads.CrewSchedule>(data);
                    var id = store.CrewSchedules.Any(s => s.Id == schedule.Id) ? schedule.Id : store.CrewSchedules.Max(s => s.Id ?? 0) + 1;
                    Put(store.CrewSchedules, s => s.Id == id, new CrewSchedule
                    {
                        Id = id, ActiveFrom = schedule.ActiveFrom, ActiveTo = schedule.ActiveTo,
                        NwkHoursMayVary = schedule.NWKHoursMayVary, Watchkeeper = schedule.Watchkeeper,
                        Schedule = schedule.Schedule.Select(w => new WeekSchedule
                        {
                            Weekday = (DayOfTheWeek)w.Weekday, WorkTimings = Timings(w.WorkTimings), WorkStates = States(w.WorkStates)
                        }).ToList()
                    });
                    break;
                default:
                    store.Received.Add((name, data));
                    break;
            }
        }

        static void SignOff(Store store, PriteTec.Sync.Model.Common.DateRange range, SignOffStatus status) =>
            Put(store.TimesheetSignOffs, s => s.DateRange.FromDate == range.FromDate && s.DateRange.ToDate == range.ToDate,
                new TimesheetSignOff { DateRange = new DateRange { FromDate = range.FromDate, ToDate = range.ToDate }, Status = status });

        // Replaces the items that stand for the same day (or period) by the new one; none removes them.
        static void Put<T>(ICollection<T> items, Func<T, bool> same, T item) where T : class
        {
            foreach (var old in items.Where(same).ToList()) items.Remove(old);
            if (item != null) items.Add(item);
        }

        static List<WorkTiming> Timings(IEnumerable<Payloads.WorkTiming> timings) =>
            timings?.Select(t => new WorkTiming { StartTime = t.StartTime, EndTime = t.EndTime, Hours = t.Hours }).ToList() ?? new List<WorkTiming>();

        static List<WorkState> States(IEnumerable<Payloads.WorkState> states) =>
            states?.Select(s => new WorkState { StartTime = s.StartTime, EndTime = s.EndTime, Hours = s.Hours, State = (TimingState)s.State }).ToList() ?? new List<WorkState>();

        // The API gives a day's non-conformities by rule.
        static TimeEntryNonConformities NonConformities(Payloads.NonComplianceInfo info)
        {
            List<NonConformity> Of(NonConformityType type) => info.NonConformities.Where(n => (int)n.NonConformityType == (int)type).Select(n => new NonConformity
            {
                NonConformityType = type, OccurredOn = n.OccurredOn, StartDateTime = n.StartDateTime, EndDateTime = n.EndDateTime, Fatal = n.Fatal,
                MinTotalSevenDayException = n.MinTotalSevenDayException, ZenlelinExceptionCandidate = n.ZenlelinExceptionCandidate
            }).ToList();
            return new TimeEntryNonConformities
            {
                TestDate = info.TestDate, LastUpdated = info.Modified,
                MaxTotalWork24NCs = Of(NonConformityType.MaxTotalWork24), MaxTotalWork7NCs = Of(NonConformityType.MaxTotalWork7),
                MinContinuousRest24NCs = Of(NonConformityType.MinContinuousRest24), MinTotalRest24NCs = Of(NonConformityType.MinTotalRest24),
                MinTotalRest7NCs = Of(NonConformityType.MinTotalRest7), Opa9024NCs = Of(NonConformityType.OPA9024), Opa9072NCs = Of(NonConformityType.OPA9072),
                TwoDayDerogationNCs = Of(NonConformityType.TwoDayDerogation), TwoPeriod24NCs = Of(NonConformityType.MinTotalRest2Periods24)
            };
        }
    }
}
