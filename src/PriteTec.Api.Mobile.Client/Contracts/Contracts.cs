/*
 * Declares the JSON shapes that ApiClient sends as request bodies and reads from responses, the
 * enums they use, and the exceptions thrown for non-2xx answers. Each property maps to an explicit
 * JsonProperty name, so renaming a C# property leaves the wire name unchanged. Each enum-typed
 * property carries StringEnumConverter, so it travels as a member name rather than a number. Every
 * value-type property is nullable, so a key missing from a response shows up as null instead of
 * zero or false. Failing responses are parsed into ErrorResponse, and ApiException or
 * ApiException<TResult> hands the status, body and parsed error to the caller.
 */
namespace PriteTec.Api.Mobile.Client.Contracts
{
    using System = global::System;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Collections.Generic;

    public partial class Crew
    {
        /// <summary>
        /// A missing or null "id" stays null rather than becoming 0.
        /// </summary>
        [JsonProperty("id")] public int? Id { get; set; }
        [JsonProperty("firstName")] public string FirstName { get; set; }
        [JsonProperty("lastName")] public string LastName { get; set; }
        [JsonProperty("emailAddress")] public string EmailAddress { get; set; }
        [JsonProperty("workspaceId")] public int? WorkspaceId { get; set; }
        [JsonProperty("workHistories")] public ICollection<WorkHistory> WorkHistories { get; set; }
        /// <summary>
        /// Read from its own key, separately from the WorkHistories list. Nothing here links the
        /// two.
        /// </summary>
        [JsonProperty("activeWorkHistory")] public WorkHistory ActiveWorkHistory { get; set; }
    }

    public partial class WorkHistory
    {
        [JsonProperty("placeOfWorkId")] public int? PlaceOfWorkId { get; set; }
        [JsonProperty("placeOfWork")] public string PlaceOfWork { get; set; }
        [JsonProperty("rankId")] public int? RankId { get; set; }
        [JsonProperty("rank")] public string Rank { get; set; }
        [JsonProperty("activeFrom")] public System.DateTime? ActiveFrom { get; set; }
        [JsonProperty("activeTo")] public System.DateTime? ActiveTo { get; set; }
        /// <summary>
        /// With StringEnumConverter, a state name in a response that no member matches makes
        /// deserialization throw, and with it the whole call.
        /// </summary>
        [JsonProperty("state"), JsonConverter(typeof(StringEnumConverter))] public WorkHistoryState? State { get; set; }
    }

    public partial class CrewSchedule
    {
        [JsonProperty("id")] public int? Id { get; set; }
        [JsonProperty("activeFrom")] public System.DateTime? ActiveFrom { get; set; }
        [JsonProperty("activeTo")] public System.DateTime? ActiveTo { get; set; }
        [JsonProperty("nwkHoursMayVary")] public bool? NwkHoursMayVary { get; set; }
        [JsonProperty("watchkeeper")] public bool? Watchkeeper { get; set; }
        /// <summary>
        /// Each entry holds the timings and states for one weekday.
        /// </summary>
        [JsonProperty("schedule")] public ICollection<WeekSchedule> Schedule { get; set; }
    }

    public partial class WeekSchedule
    {
        [JsonProperty("weekday"), JsonConverter(typeof(StringEnumConverter))] public DayOfTheWeek? Weekday { get; set; }
        [JsonProperty("workTimings")] public ICollection<WorkTiming> WorkTimings { get; set; }
        [JsonProperty("workStates")] public ICollection<WorkState> WorkStates { get; set; }
    }

    public partial class WorkTiming
    {
        /// <summary>
        /// TimeSpan values travel as "hh:mm:ss" strings, so 7.5 hours reads as "07:30:00".
        /// </summary>
        [JsonProperty("startTime")] public System.TimeSpan? StartTime { get; set; }
        [JsonProperty("endTime")] public System.TimeSpan? EndTime { get; set; }
        [JsonProperty("hours")] public double? Hours { get; set; }
        [JsonProperty("placeOfWorkId")] public int? PlaceOfWorkId { get; set; }
    }

    public partial class WorkState
    {
        [JsonProperty("startTime")] public System.TimeSpan? StartTime { get; set; }
        [JsonProperty("endTime")] public System.TimeSpan? EndTime { get; set; }
        [JsonProperty("hours")] public double? Hours { get; set; }
        [JsonProperty("state"), JsonConverter(typeof(StringEnumConverter))] public TimingState? State { get; set; }
    }

    public partial class TimeEntry
    {
        /// <summary>
        /// Each list stays null when its key is absent, which is different from an empty list.
        /// </summary>
        [JsonProperty("timesheetSignOffDateRanges")] public ICollection<DateRange> TimesheetSignOffDateRanges { get; set; }
        [JsonProperty("nonConformities")] public ICollection<TimeEntryNonConformities> NonConformities { get; set; }
        [JsonProperty("alteredSessions")] public ICollection<TimeEntryAlteredSession> AlteredSessions { get; set; }
        [JsonProperty("dailyComments")] public ICollection<TimeEntryDailyComment> DailyComments { get; set; }
    }

    /// <summary>The non-conformities of one test date, by rule.</summary>
    public partial class TimeEntryNonConformities
    {
        [JsonProperty("testDate")] public System.DateTime? TestDate { get; set; }
        [JsonProperty("lastUpdated")] public System.DateTime? LastUpdated { get; set; }
        /// <summary>
        /// Each rule keeps its own list of NonConformity for this test date. A rule with no key
        /// stays null.
        /// </summary>
        [JsonProperty("minTotalRest7NCs")] public ICollection<NonConformity> MinTotalRest7NCs { get; set; }
        [JsonProperty("maxTotalWork7NCs")] public ICollection<NonConformity> MaxTotalWork7NCs { get; set; }
        [JsonProperty("maxTotalWork24NCs")] public ICollection<NonConformity> MaxTotalWork24NCs { get; set; }
        [JsonProperty("minContinuousRest24NCs")] public ICollection<NonConformity> MinContinuousRest24NCs { get; set; }
        [JsonProperty("minTotalRest24NCs")] public ICollection<NonConformity> MinTotalRest24NCs { get; set; }
        [JsonProperty("opa9024NCs")] public ICollection<NonConformity> Opa9024NCs { get; set; }
        [JsonProperty("opa9072NCs")] public ICollection<NonConformity> Opa9072NCs { get; set; }
        [JsonProperty("twoDayDerogationNCs")] public ICollection<NonConformity> TwoDayDerogationNCs { get; set; }
        [JsonProperty("twoPeriod24NCs")] public ICollection<NonConformity> TwoPeriod24NCs { get; set; }
    }

    /// <summary>The work and unpaid periods recorded for one day.</summary>
    public partial class TimeEntryAlteredSession
    {
        /// <summary>
        /// Uses the same WorkTiming and WorkState shapes as WeekSchedule, but bound to one calendar
        /// day instead of a weekday.
        /// </summary>
        [JsonProperty("occurredOn")] public System.DateTime? OccurredOn { get; set; }
        [JsonProperty("lastUpdated")] public System.DateTime? LastUpdated { get; set; }
        [JsonProperty("workTimings")] public ICollection<WorkTiming> WorkTimings { get; set; }
        [JsonProperty("workStates")] public ICollection<WorkState> WorkStates { get; set; }
    }

    public partial class TimeEntryDailyComment
    {
        [JsonProperty("dated")] public System.DateTime? Dated { get; set; }
        [JsonProperty("text")] public string Text { get; set; }
        [JsonProperty("lastUpdated")] public System.DateTime? LastUpdated { get; set; }
    }

    public partial class NonConformity
    {
        [JsonProperty("nonConformityType"), JsonConverter(typeof(StringEnumConverter))] public NonConformityType? NonConformityType { get; set; }
        [JsonProperty("occurredOn")] public System.DateTime? OccurredOn { get; set; }
        [JsonProperty("startDateTime")] public System.DateTime? StartDateTime { get; set; }
        [JsonProperty("endDateTime")] public System.DateTime? EndDateTime { get; set; }
        [JsonProperty("fatal")] public bool? Fatal { get; set; }
        [JsonProperty("minTotalSevenDayException")] public bool? MinTotalSevenDayException { get; set; }
        [JsonProperty("zenlelinExceptionCandidate")] public bool? ZenlelinExceptionCandidate { get; set; }
    }

    public partial class DateRange
    {
        [JsonProperty("fromDate")] public System.DateTime? FromDate { get; set; }
        [JsonProperty("toDate")] public System.DateTime? ToDate { get; set; }
    }

    public partial class TimesheetSignOff
    {
        /// <summary>
        /// Pairs one date range with its sign-off status, which is read by member name through
        /// StringEnumConverter.
        /// </summary>
        [JsonProperty("dateRange")] public DateRange DateRange { get; set; }
        [JsonProperty("status"), JsonConverter(typeof(StringEnumConverter))] public SignOffStatus? Status { get; set; }
    }

    public partial class DatedRegime
    {
        [JsonProperty("activeFrom")] public System.DateTime? ActiveFrom { get; set; }
        [JsonProperty("activeTo")] public System.DateTime? ActiveTo { get; set; }
        /// <summary>
        /// The regime that applies between ActiveFrom and ActiveTo.
        /// </summary>
        [JsonProperty("regime")] public Regime Regime { get; set; }
    }

    public partial class Regime
    {
        [JsonProperty("id")] public int? Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("description")] public string Description { get; set; }
        [JsonProperty("testConfiguration")] public string TestConfiguration { get; set; }
        [JsonProperty("testBasis"), JsonConverter(typeof(StringEnumConverter))] public TestBasis? TestBasis { get; set; }
        [JsonProperty("basis"), JsonConverter(typeof(StringEnumConverter))] public RegimeBasis? Basis { get; set; }
        [JsonProperty("global")] public bool? Global { get; set; }
        [JsonProperty("isNew")] public bool? IsNew { get; set; }
        [JsonProperty("lastUpdated")] public System.DateTime? LastUpdated { get; set; }
    }

    public partial class Rank
    {
        [JsonProperty("id")] public int? Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
    }

    public partial class Vessel
    {
        [JsonProperty("id")] public int? Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
    }

    public partial class Hub
    {
        [JsonProperty("id")] public int? Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
    }

    public partial class AppVersionInfo
    {
        [JsonProperty("versionNumber")] public string VersionNumber { get; set; }
        /// <summary>
        /// Sent and received by member name: Low, High or Critical.
        /// </summary>
        [JsonProperty("severity"), JsonConverter(typeof(StringEnumConverter))] public Severity? Severity { get; set; }
    }

    public partial class ReportRenderRequest
    {
        /// <summary>
        /// Every field, the dates included, is a collection of strings, so callers format dates and
        /// ids themselves before sending.
        /// </summary>
        [JsonProperty("workspaceId")] public ICollection<string> WorkspaceId { get; set; }
        [JsonProperty("seafarerIds")] public ICollection<string> SeafarerIds { get; set; }
        [JsonProperty("startDate")] public ICollection<string> StartDate { get; set; }
        [JsonProperty("endDate")] public ICollection<string> EndDate { get; set; }
    }

    public partial class ReportRenderResponse
    {
        /// <summary>
        /// ApiClient's PDF route takes a documentId and its progress route takes a viewId. Both are
        /// escaped into the path there.
        /// </summary>
        [JsonProperty("documentId")] public string DocumentId { get; set; }
        [JsonProperty("viewId")] public string ViewId { get; set; }
    }

    public partial class OnboardingAction
    {
        [JsonProperty("date")] public System.DateTime? Date { get; set; }
        [JsonProperty("placeOfWorkId")] public int? PlaceOfWorkId { get; set; }
        [JsonProperty("rankId")] public int? RankId { get; set; }
        [JsonProperty("watchkeeper")] public bool? Watchkeeper { get; set; }
    }

    public partial class OffboardingAction
    {
        [JsonProperty("date")] public System.DateTime? Date { get; set; }
    }

    public partial class DepartureAction
    {
        [JsonProperty("date")] public System.DateTime? Date { get; set; }
        [JsonProperty("state"), JsonConverter(typeof(StringEnumConverter))] public DepartureWorkHistoryState? State { get; set; }
    }

    public partial class ErrorResponse
    {
        /// <summary>
        /// ApiClient treats a failing body as an ErrorResponse only when at least one of these two
        /// fields is set.
        /// </summary>
        [JsonProperty("errorCode")] public int? ErrorCode { get; set; }
        [JsonProperty("errorMessage")] public string ErrorMessage { get; set; }
    }

    // The contract enums mirror PriteTec.Common's, plus the members the app reads.
    public enum TestBasis { MLC = 0, STCW = 1, USLW8104 = 2 }

    /// <summary>
    /// Its numeric values matter only in C# casts, because the converter sends names.
    /// </summary>
    public enum RegimeBasis { Rest = 0, Work = 1 }

    /// <summary>
    /// Numbering starts at 1, so the default value 0 matches no member. The nullable properties use
    /// null for "not set".
    /// </summary>
    public enum TimingState { Watchkeeping = 1, Unpaid = 2, Sleep = 3, Work = 4, Rest = 5, Duty = 6 }

    public enum DayOfTheWeek { Monday = 1, Tuesday = 2, Wednesday = 3, Thursday = 4, Friday = 5, Saturday = 6, Sunday = 7 }

    /// <summary>
    /// Eight statuses, numbered 1 to 8.
    /// </summary>
    public enum SignOffStatus { NotSigned = 1, Pending = 2, Approved = 3, Revoked = 4, NotSignedOff = 5, SignedOff = 6, FullyValidated = 7, Withdrawn = 8 }

    public enum Severity { Low = 0, High = 1, Critical = 2 }

    /// <summary>
    /// Numbering starts at 3. Only the names reach the wire through DepartureAction's converter.
    /// </summary>
    public enum DepartureWorkHistoryState { Training = 3, OffPay = 4, OnLeave = 5, Secondment = 6, Sick = 7, Other = 8 }

    /// <summary>
    /// Returned as the whole response by the structure-model call rather than as a property. No
    /// property converter applies to it, and it is read with the client's settings.
    /// </summary>
    public enum StructureModel { Hub = 0, Vessel = 1 }

    public partial class ApiException : System.Exception
    {
        /// <summary>
        /// The HTTP status as an int, so 404 reads as 404.
        /// </summary>
        public int StatusCode { get; private set; }

        /// <summary>
        /// The full body text. Only the Message is shortened.
        /// </summary>
        public string Response { get; private set; }

        /// <summary>
        /// The message appends the status and at most the first 512 characters of the body, or
        /// "(null)" when there is none. A body of 2000 characters leaves 512 in the Message and all
        /// 2000 in Response.
        /// </summary>
        public ApiException(string message, int statusCode, string response, System.Exception innerException)
            : base(message + "\n\nStatus: " + statusCode + "\nResponse: \n" + (response == null ? "(null)" : response.Substring(0, response.Length >= 512 ? 512 : response.Length)), innerException)
        {
            StatusCode = statusCode;
            Response = response;
        }
    }

    public partial class ApiException<TResult> : ApiException
    {
        /// <summary>
        /// The parsed error body. ApiClient sets it only when ErrorCode or ErrorMessage came back
        /// non-null.
        /// </summary>
        public TResult Result { get; private set; }

        public ApiException(string message, int statusCode, string response, TResult result, System.Exception innerException)
            : base(message, statusCode, response, innerException)
        {
            Result = result;
        }
    }
}
