/*
 * Keeps a seafarer's profile, dated regimes, crew schedules and timesheets in one key-value
 * repository, each stored as a JSON string under its own key. The profile and the regime list are
 * cached in fields after the first read. SetSeafarer, SetRegimes and DeleteSeafarer clear the
 * caches they affect, so the next read reloads from the repository. Schedules and timesheets are
 * read fresh on every call. GetScheduledSegments finds the schedule for a date, then that
 * weekday's entry, to build the day's timeline. UpdateTimesheet reads the whole timesheet list,
 * replaces one entry and writes the list back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PriteTec.Api.Mobile.Client.Contracts;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Repositories;
using PriteTec.Core.Repositories.DataObjects;
using Timesheet = PriteTec.Core.Models.DataModels.Timesheet;

namespace PriteTec.Core.Services
{


    public class SeafarerService : ISeafarerService
    {
        public const string RegimesKey = "Regimes";
        public const string SchedulesKey = "Schedules";
        public const string SeafarerKey = "Seafarer";
        public const string TimesheetsKey = "Timesheets";

        private readonly IRepository<SeafarerDataObject> _seafarerRepository;
        private Seafarer _seafarer;
        private List<DatedRegime> _allRegimes;

        public SeafarerService(IRepository<SeafarerDataObject> seafarerRepository)
        {
            _seafarerRepository = seafarerRepository;
        }

        /// <summary>
        /// CrewId reads the profile directly, so it needs a stored profile (AccountExists true),
        /// while Email returns null when there is none.
        /// </summary>
        public int CrewId => GetSeafarer().CrewId;
        public string Email => GetSeafarer()?.Email;
        public bool AccountExists => GetSeafarer() != null;

        public Seafarer GetSeafarer()
        {
            if (null == _seafarer)
            {
                var dataObject = _seafarerRepository.Get(SeafarerKey);
                // A missing record or an empty value leaves the cache null, so the repository is
                // queried again on every call until a profile is saved.
                _seafarer = !string.IsNullOrEmpty(dataObject?.Value) ? JsonConvert.DeserializeObject<Seafarer>(dataObject.Value) : null;

            }

            return _seafarer;
        }

        public void SetSeafarer(Seafarer seafarer)
        {
            _seafarerRepository.InsertOrUpdate(new SeafarerDataObject
            {
                Key = SeafarerKey,
                Value = JsonConvert.SerializeObject(seafarer)
            });
            // Clearing the cache, rather than keeping the argument, makes the next GetSeafarer
            // read back the stored JSON; the regime cache is dropped as well.
            _seafarer = null;
            _allRegimes = null;
        }

        public void DeleteSeafarer()
        {
            // All four keys are removed, so no regimes, schedules or timesheets outlive the
            // profile.
            _seafarerRepository.Remove(RegimesKey);
            _seafarerRepository.Remove(SchedulesKey);            
            _seafarerRepository.Remove(TimesheetsKey);
            _seafarerRepository.Remove(SeafarerKey);

            _seafarer = null;
            _allRegimes = null;
        }

        public DatedRegime GetRegime(DateTime date)
        {
            if (null == _allRegimes)
            {
                var dataObject = _seafarerRepository.Get(RegimesKey);
                _allRegimes = !string.IsNullOrEmpty(dataObject?.Value) ? JsonConvert.DeserializeObject<List<DatedRegime>>(dataObject.Value) : new List<DatedRegime>();
            }

            // The range is half-open: a regime active from 1 Jan to 1 Feb covers 31 Jan 23:59 but
            // not 1 Feb 00:00. Both ends are read with .Value, so each stored regime needs both
            // dates set. If ranges overlap, the first match in stored order wins; null means no
            // regime covers the date.
            return _allRegimes.FirstOrDefault(r => r.ActiveFrom.Value <= date && r.ActiveTo.Value > date);
        }

        public void SetRegimes(List<DatedRegime> regimes)
        {
            _seafarerRepository.InsertOrUpdate(new SeafarerDataObject
            {
                Key = RegimesKey,
                Value = JsonConvert.SerializeObject(regimes)
            });
            _allRegimes = null;
        }

        public CrewSchedule GetSchedule(DateTime date) 
        {
            // Not cached: each call reads and deserializes the full schedule list.
            var dataObject = _seafarerRepository.Get(SchedulesKey);
            var allSchedules = !string.IsNullOrEmpty(dataObject?.Value) ? JsonConvert.DeserializeObject<List<CrewSchedule>>(dataObject.Value) : new List<CrewSchedule>();
            // A schedule without ActiveTo is open-ended: one starting 1 Mar matches 1 Mar and
            // every later date. ActiveFrom must always be set.
            var schedule = allSchedules.FirstOrDefault(s => s.ActiveFrom.Value <= date && (!s.ActiveTo.HasValue || s.ActiveTo.Value > date));
            return schedule;
        }

        public List<TimelineSegment> GetScheduledSegments(DateTime date)
        {
            // Stays empty when no schedule covers the date or the schedule has no entry for that
            // weekday.
            var segments = new List<TimelineSegment>();
            var schedule = GetSchedule(date);

            if (null != schedule)
            {
                var weekSchedule = schedule.Schedule.FirstOrDefault(s => s.Weekday == date.ToDayOfTheWeek());
                if (null != weekSchedule)
                {
                    segments = TimelineExtension.GetTimelineSegments(date, weekSchedule.WorkTimings, weekSchedule.WorkStates).ToList();
                }
            }

            return segments;
        }

        public void SetSchedules(List<CrewSchedule> schedules)
        {
            _seafarerRepository.InsertOrUpdate(new SeafarerDataObject
            {
                Key = SchedulesKey,
                Value = JsonConvert.SerializeObject(schedules)
            });            
        }

        public List<Timesheet> GetAllTimesheets()
        {
            var dataObject = _seafarerRepository.Get(TimesheetsKey);

            return string.IsNullOrEmpty(dataObject?.Value) 
                ? new List<Timesheet>() 
                : JsonConvert.DeserializeObject<List<Timesheet>>(dataObject.Value);
        }

        public void SetTimesheets(List<Timesheet> timesheets)
        {
            _seafarerRepository.InsertOrUpdate(new SeafarerDataObject
            {
                Key = TimesheetsKey,
                Value = JsonConvert.SerializeObject(timesheets)
            });
        }

        public void UpdateTimesheet(Timesheet timesheet)
        {
            var timesheets = GetAllTimesheets();
            // Entries are matched by StartDate alone.
            var existingTimesheet = timesheets.FirstOrDefault(r => r.StartDate == timesheet.StartDate);
            if (null != existingTimesheet)
            {
                // The match is replaced by a new Timesheet built from the argument's start, end
                // and validation status, then the list is re-sorted by StartDate. With no match,
                // the argument is not added and the list is written back unchanged.
                timesheets.Remove(existingTimesheet);
                timesheets.Add(new Timesheet(timesheet.StartDate, timesheet.EndDate, timesheet.ValidationStatus));
                timesheets = timesheets.OrderBy(r => r.StartDate).ToList();
            }
            
            SetTimesheets(timesheets);
        }
    }
}
