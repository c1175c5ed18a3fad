// Stand-in for the maker's mobile API: the routes that PriteTec.Api.Mobile.Client's ApiClient calls for the app (PriteTec.Core's MobileApiClient),
// answered from an in-memory store loaded from data.json. Every route needs a bearer access token of the sign-in part.
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PriteTec.Api.Mobile.Client.Contracts;

namespace PriteTec.Server
{
    public class VesselData : Vessel
    {
        public List<Rank> Ranks { get; set; }
        public List<DatedRegime> Regimes { get; set; }
    }

    public class Store
    {
        public string Subject { get; set; }
        public Crew Crew { get; set; }
        public List<Regime> Regimes { get; set; }
        public List<VesselData> Vessels { get; set; }
        public List<CrewSchedule> CrewSchedules { get; set; }
        public TimeEntry TimeEntry { get; set; }
        public List<TimesheetSignOff> TimesheetSignOffs { get; set; }
        public AppVersionInfo AppVersion { get; set; }

        // The realtime messages that change nothing in the store (feedback, app and device information), as received.
        public List<(string Name, string Data)> Received { get; } = new List<(string Name, string Data)>();

        // The data file's dates move by whole days so that its "today" is the current date; the sign-off periods,
        // calendar months, by whole months so that they stay months.
        public static Store Load(string path)
        {
            var json = JObject.Parse(File.ReadAllText(path));
            var today = (DateTime)json["today"];
            var shift = DateTime.Today - today;
            var months = (DateTime.Today.Year - today.Year) * 12 + DateTime.Today.Month - today.Month;
            foreach (var value in json.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.Date).ToList())
                value.Value = value.Path.StartsWith("timesheetSignOffs") ? ((DateTime)value).AddMonths(months) : ((DateTime)value).Add(shift);
            return json.ToObject<Store>();
        }
    }

    public static class MobileApi
    {
        static IResult Json(object value) => Results.Text(JsonConvert.SerializeObject(value), "application/json");

        static IResult Fail(int code, string message) => Results.Text(JsonConvert.SerializeObject(new ErrorResponse { ErrorCode = code, ErrorMessage = message }), "application/json", statusCode: 400);

        static async Task<T> Body<T>(HttpRequest request) => JsonConvert.DeserializeObject<T>(await new StreamReader(request.Body).ReadToEndAsync());

        static bool EndsAfter(DateTime? to, DateTime? filter) => filter == null || to == null || to > filter;

        public static void Map(WebApplication app, Store store, Tokens tokens)
        {
            var api = app.MapGroup("/api/mobile").AddEndpointFilter(async (context, next) =>
                tokens.Authorize(context.HttpContext.Request) == null ? Results.Unauthorized() : await next(context));
            var renders = new Dictionary<string, (string ViewId, DateTime Start, DateTime End)>();
            var crew = store.Crew;
            string Name() => $"{crew.FirstName} {crew.LastName}";
            WorkHistory Active() => crew.WorkHistories.FirstOrDefault(w => w.ActiveTo == null);

            api.MapGet("/crew", () => { lock (store) { crew.ActiveWorkHistory = Active(); return Json(crew); } });
            api.MapGet("/crew/schedules", (DateTime? dateFilter) =>
            {
                lock (store) return Json(store.CrewSchedules.Where(s => EndsAfter(s.ActiveTo, dateFilter)));
            });
            api.MapGet("/crew/timesheet-signoff-document", (DateTime start, DateTime end) =>
            {
                lock (store)
                {
                    var signOff = store.TimesheetSignOffs.FirstOrDefault(s => s.DateRange.FromDate <= start && s.DateRange.ToDate > end);
                    return Results.File(Pdf("Timesheet sign-off", $"Seafarer: {Name()}", $"Period: {start:yyyy-MM-dd} to {end:yyyy-MM-dd}",
                        $"Status: {signOff?.Status ?? SignOffStatus.NotSignedOff}"), "application/pdf");
                }
            });

            api.MapGet("/history/{id:int}/time-entry", (int id, DateTime? dateFilter) =>
            {
                if (id != crew.Id) return Results.NotFound();
                lock (store)
                {
                    var entry = store.TimeEntry;
                    var after = (DateTime? date) => dateFilter == null || date >= dateFilter;
                    return Json(new TimeEntry
                    {
                        // The dates signed off (or validated) are locked in the app.
                        TimesheetSignOffDateRanges = store.TimesheetSignOffs
                            .Where(s => s.Status == SignOffStatus.SignedOff || s.Status == SignOffStatus.FullyValidated)
                            .Where(s => EndsAfter(s.DateRange.ToDate, dateFilter)).Select(s => s.DateRange).ToList(),
                        NonConformities = entry.NonConformities.Where(n => after(n.TestDate)).ToList(),
                        AlteredSessions = entry.AlteredSessions.Where(s => after(s.OccurredOn)).ToList(),
                        DailyComments = entry.DailyComments.Where(c => after(c.Dated)).ToList()
                    });
                }
            });
            api.MapGet("/history/{id:int}/timesheet-signoffs", (int id, DateTime? dateFilter) =>
            {
                if (id != crew.Id) return Results.NotFound();
                lock (store) return Json(store.TimesheetSignOffs.Where(s => EndsAfter(s.DateRange.ToDate, dateFilter)));
            });

            api.MapGet("/places-of-work/{id:int}/regimes", (int id, DateTime? dateFilter) =>
            {
                var vessel = store.Vessels.FirstOrDefault(v => v.Id == id);
                return vessel == null ? Results.NotFound() : Json(vessel.Regimes.Where(r => EndsAfter(r.ActiveTo, dateFilter))
                    .Select(r => new DatedRegime { ActiveFrom = r.ActiveFrom, ActiveTo = r.ActiveTo, Regime = store.Regimes.First(g => g.Id == r.Regime.Id) }));
            });
            api.MapGet("/places-of-work/{id:int}/ranks", (int id) =>
            {
                var vessel = store.Vessels.FirstOrDefault(v => v.Id == id);
                return vessel == null ? Results.NotFound() : Json(vessel.Ranks);
            });
            api.MapGet("/workspace/vessels", () => Json(store.Vessels.Select(v => new Vessel { Id = v.Id, Name = v.Name })));

            api.MapPost("/reports/render", async (HttpRequest request) =>
            {
                var body = await Body<ReportRenderRequest>(request);
                if (body?.SeafarerIds?.Contains(crew.Id.ToString()) != true || !DateTime.TryParse(body.StartDate?.FirstOrDefault(), out var start)
                    || !DateTime.TryParse(body.EndDate?.FirstOrDefault(), out var end) || end < start)
                    return Fail(1, "The report request names no seafarer of this workspace or no valid date range.");
                var response = new ReportRenderResponse { DocumentId = Guid.NewGuid().ToString("N"), ViewId = Guid.NewGuid().ToString("N") };
                lock (renders) renders[response.DocumentId] = (response.ViewId, start, end);
                return Json(response);
            });
            api.MapGet("/reports/render/{viewId}/progress", (string viewId) =>
            {
                lock (renders) return renders.Values.Any(r => r.ViewId == viewId) ? Json(true) : Results.NotFound();
            });
            api.MapGet("/reports/{documentId}/pdf", (string documentId) =>
            {
                (string ViewId, DateTime Start, DateTime End) render;
                lock (renders)
                {
                    if (!renders.TryGetValue(documentId, out render)) return Results.NotFound();
                }
                lock (store)
                {
                    var recorded = store.TimeEntry.AlteredSessions.Where(s => s.OccurredOn >= render.Start && s.OccurredOn <= render.End).OrderBy(s => s.OccurredOn).ToList();
                    return Results.File(Pdf(new[] { "Hours of rest report", $"Seafarer: {Name()}", $"Period: {render.Start:yyyy-MM-dd} to {render.End:yyyy-MM-dd}",
                        $"Days with recorded hours: {recorded.Count}" }.Concat(recorded.Select(s =>
                        $"{s.OccurredOn:yyyy-MM-dd} work {string.Join(", ", s.WorkTimings.Select(t => $"{t.StartTime:hh\\:mm}-{t.EndTime:hh\\:mm}"))}")).ToArray()), "application/pdf");
                }
            });

            api.MapGet("/versioning/app", () => Json(store.AppVersion));

            api.MapPost("/work-history/onboard", async (HttpRequest request, bool? skipHourRecordValidation) =>
            {
                var body = await Body<OnboardingAction>(request);
                var vessel = store.Vessels.FirstOrDefault(v => v.Id == body?.PlaceOfWorkId);
                var rank = vessel?.Ranks.FirstOrDefault(r => r.Id == body.RankId);
                if (rank == null || body.Date == null) return Fail(2, "Unknown vessel or rank.");
                lock (store)
                {
                    if (Active() != null) return Fail(3, $"You are already onboard {Active().PlaceOfWork}.");
                    if (crew.WorkHistories.Any(w => w.ActiveTo > body.Date)) return Fail(5, "The date falls within a previous sea service.");
                    crew.WorkHistories.Add(new WorkHistory
                    {
                        PlaceOfWorkId = vessel.Id, PlaceOfWork = vessel.Name, RankId = rank.Id, Rank = rank.Name,
                        ActiveFrom = body.Date.Value.Date, State = WorkHistoryState.SeaService
                    });
                    var last = store.CrewSchedules.OrderBy(s => s.ActiveFrom).LastOrDefault();
                    store.CrewSchedules.Add(new CrewSchedule
                    {
                        Id = store.CrewSchedules.Max(s => s.Id ?? 0) + 1, ActiveFrom = body.Date.Value.Date, NwkHoursMayVary = last?.NwkHoursMayVary,
                        Watchkeeper = body.Watchkeeper, Schedule = last?.Schedule ?? new List<WeekSchedule>()
                    });
                    return Results.Ok();
                }
            });
            api.MapPut("/work-history/offboard", async (HttpRequest request, bool? skipHourRecordValidation) =>
                Leave((await Body<OffboardingAction>(request))?.Date?.Date, null, skipHourRecordValidation));
            api.MapPost("/work-history/depart", async (HttpRequest request, bool? skipHourRecordValidation) =>
            {
                var body = await Body<DepartureAction>(request);
                return body?.State == null ? Fail(2, "No departure state given.")
                    : Leave(body.Date?.Date, Enum.Parse<WorkHistoryState>(body.State.ToString()), skipHourRecordValidation);
            });

            // Closes the active sea service (and its schedule) on the date; hours recorded from then on need the seafarer's consent.
            IResult Leave(DateTime? date, WorkHistoryState? state, bool? skipHourRecordValidation)
            {
                lock (store)
                {
                    var active = Active();
                    if (date == null || active == null) return Fail(1, "You are not onboard a vessel.");
                    if (date < active.ActiveFrom) return Fail(5, "The date is before you joined the vessel.");
                    if (skipHourRecordValidation != true && store.TimeEntry.AlteredSessions.Any(s => s.OccurredOn >= date))
                        return Fail(4, "There are hours recorded after the departure date.");
                    active.ActiveTo = date;
                    active.State = state ?? active.State;
                    foreach (var schedule in store.CrewSchedules.Where(s => s.ActiveTo == null)) schedule.ActiveTo = date;
                    return Results.Ok();
                }
            }
        }

        // A one-page PDF with the given lines of text.
        public static byte[] Pdf(params string[] lines)
        {
            var text = string.Join("\n", lines.Select((line, i) =>
                $"BT /F1 {(i == 0 ? 16 : 11)} Tf 50 {790 - i * 20} Td ({line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")}) Tj ET"));
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                $"<< /Length {Encoding.Latin1.GetByteCount(text)} >>\nstream\n{text}\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = objects.Select((body, i) =>
            {
                var offset = Encoding.Latin1.GetByteCount(pdf.ToString());
                pdf.Append($"{i + 1} 0 obj\n{body}\nendobj\n");
                return offset;
            }).ToList();
            var xref = Encoding.Latin1.GetByteCount(pdf.ToString());
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            offsets.ForEach(offset => pdf.Append($"{offset:D10} 00000 n \n"));
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }
    }
}
