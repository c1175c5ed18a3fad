/*
 * Declares the asynchronous operations a mobile client can call, grouped by the prefix before the
 * underscore. Each operation returns a Task that completes with a model, a collection, raw bytes,
 * a string, a bool or a settings map, or with no value at all. Every operation comes as a pair:
 * one overload without a token and one taking a CancellationToken. The interface holds no state
 * and fixes no order between calls.
 */
namespace PriteTec.Api.Mobile.Client.Contracts
{
    using System = global::System;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("NSwag", "13.6.2.0 (NJsonSchema v10.1.23.0 (Newtonsoft.Json v12.0.0.0))")]
    public partial interface IApiClient
    {
        /// <summary>
        /// The tokenless overload of each pair gives the caller no way to abort the call through
        /// this signature; use the token overload where cancellation matters.
        /// </summary>
        System.Threading.Tasks.Task<Crew> CrewCurrent_GetAsync();

        System.Threading.Tasks.Task<Crew> CrewCurrent_GetAsync(System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// dateFilter is nullable, so a caller may send no date; what the result covers then is
        /// decided by the implementation, not by this contract.
        /// </summary>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<CrewSchedule>> CrewCurrent_GetHistoricalSchedulesAsync(System.DateTime? dateFilter);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<CrewSchedule>> CrewCurrent_GetHistoricalSchedulesAsync(System.DateTime? dateFilter, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Yields the same CrewSchedule collection type as the historical call, but is selected by
        /// a device identifier string rather than by a date.
        /// </summary>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<CrewSchedule>> CrewCurrent_GetAccessStatusAsync(string deviceId);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<CrewSchedule>> CrewCurrent_GetAccessStatusAsync(string deviceId, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Both bounds are required, unlike the optional date filters elsewhere. The result is raw
        /// bytes whose format this contract does not fix.
        /// </summary>
        System.Threading.Tasks.Task<byte[]> CrewCurrent_GetTimesheetSignOffDocumentAsync(System.DateTime start, System.DateTime end);

        System.Threading.Tasks.Task<byte[]> CrewCurrent_GetTimesheetSignOffDocumentAsync(System.DateTime start, System.DateTime end, System.Threading.CancellationToken cancellationToken);
    
        /// <summary>
        /// The History calls share one shape, an int id plus an optional date. They differ only in
        /// result: a collection, a single TimeEntry, or a collection of sign-offs.
        /// </summary>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<WorkHistory>> History_GetWorkHistoryAsync(int id, System.DateTime? dateFilter);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<WorkHistory>> History_GetWorkHistoryAsync(int id, System.DateTime? dateFilter, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<TimeEntry> History_GetTimeEntryAsync(int id, System.DateTime? dateFilter);

        System.Threading.Tasks.Task<TimeEntry> History_GetTimeEntryAsync(int id, System.DateTime? dateFilter, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TimesheetSignOff>> History_GetTimesheetSignOffV2sAsync(int id, System.DateTime? dateFilter);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TimesheetSignOff>> History_GetTimesheetSignOffV2sAsync(int id, System.DateTime? dateFilter, System.Threading.CancellationToken cancellationToken);
    
    
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<DatedRegime>> PlacesOfWork_GetHistoricalRegimesAsync(int id, System.DateTime? dateFilter);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<DatedRegime>> PlacesOfWork_GetHistoricalRegimesAsync(int id, System.DateTime? dateFilter, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<Rank>> PlacesOfWork_GetRanksAsync(int id);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<Rank>> PlacesOfWork_GetRanksAsync(int id, System.Threading.CancellationToken cancellationToken);
    
   
    
        /// <summary>
        /// The Reports calls are linked only by string identifiers. Rendering yields a
        /// ReportRenderResponse, progress is looked up by viewId and yields a bool, and PDF export
        /// by documentId yields bytes.
        /// </summary>
        System.Threading.Tasks.Task<ReportRenderResponse> Reports_CreateRenderRequestAsync(ReportRenderRequest body);

        System.Threading.Tasks.Task<ReportRenderResponse> Reports_CreateRenderRequestAsync(ReportRenderRequest body, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<bool> Reports_GetRenderProgressAsync(string viewId);

        System.Threading.Tasks.Task<bool> Reports_GetRenderProgressAsync(string viewId, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<byte[]> Reports_ExportToPdfAsync(string documentId);

        System.Threading.Tasks.Task<byte[]> Reports_ExportToPdfAsync(string documentId, System.Threading.CancellationToken cancellationToken);
    
    
    
        /// <summary>
        /// The API version is a plain string, while app version data uses AppVersionInfo for both
        /// reading and updating.
        /// </summary>
        System.Threading.Tasks.Task<string> Versioning_GetApiVersionAsync();

        System.Threading.Tasks.Task<string> Versioning_GetApiVersionAsync(System.Threading.CancellationToken cancellationToken);
    
        System.Threading.Tasks.Task<AppVersionInfo> Versioning_GetAppVersionAsync();

        System.Threading.Tasks.Task<AppVersionInfo> Versioning_GetAppVersionAsync(System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// A bare Task has no result to inspect, so failure can only surface through the task
        /// itself.
        /// </summary>
        System.Threading.Tasks.Task Versioning_UpdateAppVersionAsync(AppVersionInfo body);

        System.Threading.Tasks.Task Versioning_UpdateAppVersionAsync(AppVersionInfo body, System.Threading.CancellationToken cancellationToken);
    
    

        /// <summary>
        /// Onboard, offboard and depart take the same nullable skipHourRecordValidation flag plus
        /// an action body of the matching type, and none of them returns a value.
        /// </summary>
        System.Threading.Tasks.Task WorkHistory_OnboardAsync(bool? skipHourRecordValidation, OnboardingAction body);

        System.Threading.Tasks.Task WorkHistory_OnboardAsync(bool? skipHourRecordValidation, OnboardingAction body, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task WorkHistory_OffboardAsync(bool? skipHourRecordValidation, OffboardingAction body);

        System.Threading.Tasks.Task WorkHistory_OffboardAsync(bool? skipHourRecordValidation, OffboardingAction body, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task WorkHistory_DepartAsync(bool? skipHourRecordValidation, DepartureAction body);

        System.Threading.Tasks.Task WorkHistory_DepartAsync(bool? skipHourRecordValidation, DepartureAction body, System.Threading.CancellationToken cancellationToken);

    
            
        /// <summary>
        /// These workspace calls take no identifier, so which workspace they read is left to the
        /// implementation.
        /// </summary>
        System.Threading.Tasks.Task<StructureModel> WorkspacesCurrent_GetStructureModelAsync();

        System.Threading.Tasks.Task<StructureModel> WorkspacesCurrent_GetStructureModelAsync(System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<Hub>> WorkspacesCurrent_GetAllHubsAsync();

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<Hub>> WorkspacesCurrent_GetAllHubsAsync(System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<Vessel>> WorkspacesCurrent_GetAllVesselsAsync();

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<Vessel>> WorkspacesCurrent_GetAllVesselsAsync(System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// filterBy is a free-form string, so a misspelt filter is not caught at compile time.
        /// </summary>
        System.Threading.Tasks.Task<System.Collections.Generic.IDictionary<string, bool>> WorkspacesCurrent_GetCurrentSettingsAsync(string filterBy);

        System.Threading.Tasks.Task<System.Collections.Generic.IDictionary<string, bool>> WorkspacesCurrent_GetCurrentSettingsAsync(string filterBy, System.Threading.CancellationToken cancellationToken);    
    }
}
