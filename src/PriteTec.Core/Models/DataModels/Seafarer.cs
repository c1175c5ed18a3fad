/*
 * A locally stored crew profile built from an API Crew: ids, names, email, workspace, and work
 * histories that are each converted to SeafarerWorkHistory. The parameterless constructors and
 * JsonProperty on private setters let Newtonsoft rebuild both types from JSON. Date queries test
 * each history's window, which runs from ActiveFrom inclusive to ActiveTo exclusive.
 */
using Newtonsoft.Json;
using PriteTec.Api.Mobile.Client.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriteTec.Core.Models.DataModels
{
    public class Seafarer
    {
        public Seafarer(string username, Crew crew)
        {
            // Crew.Id must have a value, because Nullable.Value throws InvalidOperationException
            // otherwise. The same holds for the required ids and ActiveFrom in
            // SeafarerWorkHistory.
            CrewId = crew.Id!.Value;
            Username = username;
            FirstName = crew?.FirstName;
            LastName = crew?.LastName;
            Email = crew?.EmailAddress;
            WorkspaceId = crew?.WorkspaceId;
            WorkHistories = crew.WorkHistories.Select(wh => new SeafarerWorkHistory(wh)).ToList();
        }

        public Seafarer()
        {
            // default constructor for JsonConvert
        }

        [JsonProperty]
        public int CrewId { get; private set; }
        [JsonProperty]
        public string Username { get; private set; }
        [JsonProperty]
        public string FirstName { get; private set; }
        [JsonProperty]
        public string LastName { get; private set; }
        [JsonProperty]
        public string Email { get; private set; }
        [JsonProperty]
        public int? WorkspaceId { get; private set; }
        [JsonProperty]
        public List<SeafarerWorkHistory> WorkHistories { get; private set; }
        [JsonIgnore]
        public string FullName => $"{FirstName} {LastName}";

        /// <summary>
        /// Only the date part is compared, so a history whose ActiveTo falls on a given day is
        /// already inactive on that day.
        /// </summary>
        public bool HasActiveSeaService(DateTime date) => WorkHistories.Any(wh => date.Date >= wh.ActiveFrom && date.Date < wh.ActiveTo);

        /// <summary>
        /// Returns the first matching history in list order, or null when none covers the date.
        /// </summary>
        public SeafarerWorkHistory ActiveWorkHistory(DateTime date) => WorkHistories.FirstOrDefault(wh => date.Date >= wh.ActiveFrom && date.Date < wh.ActiveTo);
    }

    public class SeafarerWorkHistory
    {
        public SeafarerWorkHistory(WorkHistory workHistory)
        {
            PlaceOfWorkId = workHistory.PlaceOfWorkId!.Value;
            PlaceOfWork = workHistory.PlaceOfWork;
            RankId = workHistory.RankId!.Value;
            Rank = workHistory.Rank;
            ActiveFrom = workHistory.ActiveFrom!.Value;
            // A missing end becomes DateTime.MaxValue.Date, so the window stays open for every
            // later date.
            ActiveTo = workHistory.ActiveTo.HasValue ? workHistory.ActiveTo.Value : DateTime.MaxValue.Date;
        }

        public SeafarerWorkHistory()
        {
            // default constructor for JsonConvert
        }
        [JsonProperty]
        public int PlaceOfWorkId { get; private set; }
        [JsonProperty]
        public string PlaceOfWork { get; private set; }
        [JsonProperty]
        public int RankId { get; private set; }
        [JsonProperty]
        public string Rank { get; private set; }
        [JsonProperty]
        public DateTime ActiveFrom { get; private set; }
        [JsonProperty]
        public DateTime ActiveTo { get; private set; }
    }
}
