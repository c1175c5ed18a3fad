/*
 * Date range of one timesheet with its validation status, plus derived file name, title and
 * subtitle strings. Both dates lose their time of day when they are assigned.
 */
using Newtonsoft.Json;
using PriteTec.Core.Models.Enums;
using System;

namespace PriteTec.Core.Models.DataModels
{
    public class Timesheet
    {
        private DateTime _startDate;
        private DateTime _endDate;

        public Timesheet(DateTime start, DateTime end, ValidationStatus validationStatus)
        {
            StartDate = start;
            EndDate = end;
            ValidationStatus = validationStatus;
        }

        [JsonProperty]
        public DateTime StartDate { get => _startDate; private set => _startDate = value.Date; }
        [JsonProperty]
        public DateTime EndDate { get => _endDate; private set => _endDate = value.Date; }
        /// <summary>
        /// The day after EndDate, at midnight.
        /// </summary>
        [JsonIgnore]
        public DateTime SignOffEndDate => EndDate.AddDays(1);
        /// <summary>
        /// The file name joins the start and end dates, each written as two-digit day, month and
        /// year, then adds .pdf. Title and Subtitle use the current culture's month names.
        /// </summary>
        [JsonIgnore] public string Filename => $"{StartDate:ddMMyy}{EndDate:ddMMyy}.pdf";
        [JsonIgnore] public string Title => $"{StartDate:MMMM yyyy}";
        [JsonIgnore] public string Subtitle => $"{StartDate:dd/MMM} - {EndDate:dd/MMM}";
        public ValidationStatus ValidationStatus { get; set; }
    }
}
