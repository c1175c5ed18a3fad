/*
 * Builds ready-made key/value data objects for the app's local store. Each public method is
 * independent and fills a data object's Key from a constant on SeafarerService or
 * AppDataDataObject. Its Value is either JSON from JsonConvert or plain text. MockTimelineSegments
 * is the exception: it builds its object through Timeline.ToDataObject. Every date window here
 * runs three months either side of the current UTC time, so results differ from call to call. The
 * class keeps no state between calls, and CreateWeekScheduleForDay is the only helper the other
 * methods share.
 */
using System;
using System.Collections.Generic;
using PriteTec.Core.Helpers.Repository;
using Newtonsoft.Json;
using PriteTec.Api.Mobile.Client.Contracts;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Repositories.DataObjects;
using PriteTec.Core.Services;
using PriteTec.Core.Models.Enums;

namespace PriteTec.Core.Automation
{
    public class DbObjectsMocker
    {
        /// <summary>
        /// Wraps a Seafarer built from one Crew with a single WorkHistory, serialized to JSON,
        /// under SeafarerService.SeafarerKey.
        /// </summary>
        public SeafarerDataObject MockCurrentCrew()
        {
            // PlaceOfWorkId 22 in the work history below is the same id the daily WorkTiming
            // entries use, so change both together to keep them pointing at one place of work.
            var crew = new Seafarer("joe.bloggs", new Crew
            {
                Id = 123,
                FirstName = "Joe",
                LastName = "Bloggs",
                EmailAddress = "Joe@Bloggs.com",
                WorkspaceId = 10,
                WorkHistories = new List<WorkHistory> { new WorkHistory
                {
                    // DateTime.UtcNow is read separately for ActiveFrom and ActiveTo, giving a
                    // window from three months before to three months after the call. AddMonths
                    // clamps to a month's last day, so a call on the 31st can start the window on
                    // the 30th or earlier.
                    ActiveFrom = DateTime.UtcNow.AddMonths(-3),
                    ActiveTo = DateTime.UtcNow.AddMonths(3),
                    PlaceOfWorkId = 22,
                    RankId = 1
                } }
            });

            // Value holds the whole Seafarer as one JSON string, so a reader has to deserialize it
            // back to Seafarer.
            var dataObject = new SeafarerDataObject
            {
                Key = SeafarerService.SeafarerKey,
                Value = JsonConvert.SerializeObject(crew)
            };
            return dataObject;
        }

        /// <summary>
        /// Returns a JSON array holding one CrewSchedule, stored under
        /// SeafarerService.SchedulesKey, with one WeekSchedule for each day from Monday to Sunday.
        /// </summary>
        public SeafarerDataObject MockCrewSchedules()
        {
            var schedules = new List<CrewSchedule> { new CrewSchedule
            {
                // Covers the same three-months-either-side span as the crew's work history.
                ActiveFrom = DateTime.UtcNow.AddMonths(-3),
                ActiveTo = DateTime.UtcNow.AddMonths(3),
                Id = 1,
                NwkHoursMayVary = false,
                Watchkeeper = true,
                Schedule = new List<WeekSchedule>
                    {
                        CreateWeekScheduleForDay(DayOfTheWeek.Monday),
                        CreateWeekScheduleForDay(DayOfTheWeek.Tuesday),
                        CreateWeekScheduleForDay(DayOfTheWeek.Wednesday),
                        CreateWeekScheduleForDay(DayOfTheWeek.Thursday),
                        CreateWeekScheduleForDay(DayOfTheWeek.Friday),
                        CreateWeekScheduleForDay(DayOfTheWeek.Saturday),
                        CreateWeekScheduleForDay(DayOfTheWeek.Sunday)
                    }
                }};

            var dataObject = new SeafarerDataObject
            {
                Key = SeafarerService.SchedulesKey,
                Value = JsonConvert.SerializeObject(schedules)
            };
            return dataObject;
        }

        /// <summary>
        /// Builds a fresh WeekSchedule on every call, so no two days share list instances. Each day
        /// gets one 08:00 to 17:00 WorkTiming and one matching WorkState marked as work.
        /// </summary>
        private WeekSchedule CreateWeekScheduleForDay(DayOfTheWeek dayOfTheWeek)
        {
            return (new WeekSchedule
            {
                Weekday = dayOfTheWeek,
                WorkTimings = new List<WorkTiming>
                            {
                                new WorkTiming
                                {
                                    // Hours is set by hand, not derived: 17:00 minus 08:00 is 9.
                                    // Editing either TimeSpan means changing Hours to match, both
                                    // here and in the WorkState below.
                                    StartTime = new TimeSpan(8, 0, 0),
                                    EndTime = new TimeSpan(17, 0, 0),
                                    Hours = 9,
                                    PlaceOfWorkId = 22
                                }
                            },
                WorkStates = new List<WorkState>
                            {
                                new WorkState
                                {
                                    StartTime = new TimeSpan(8, 0, 0),
                                    EndTime = new TimeSpan(17, 0, 0),
                                    State = TimingState.Work,
                                    Hours = 9
                                }
                            }
            });
        }

        /// <summary>
        /// Stores the enum member's name, SameVersionAsInstalled, as text. Renaming that member
        /// changes the stored value, and reading it back needs Enum.Parse or similar.
        /// </summary>
        public AppDataDataObject MockAppPackageStatus()
        {
            var dataObject = new AppDataDataObject
            {
                Key = AppDataDataObject.AppPackageStatusKey,
                Value = AppPackageStatus.SameVersionAsInstalled.ToString()
            };
            return dataObject;
        }

        /// <summary>
        /// LoggingMode is a class of string constants, so ToString returns "Auto" unchanged.
        /// </summary>
        public AppDataDataObject MockLoggingMode()
        {
            var dataObject = new AppDataDataObject
            {
                Key = AppDataDataObject.LoggingModeKey,
                Value = Models.Enums.LoggingMode.Auto.ToString()
            };
            return dataObject;
        }

        /// <summary>
        /// The value is kept as the string "30"; readers have to parse it into a number.
        /// </summary>
        public AppDataDataObject MockHourInterval()
        {
            var dataObject = new AppDataDataObject
            {
                Key = AppDataDataObject.HourIntervalKey,
                Value = "30"
            };
            return dataObject;
        }

        /// <summary>
        /// bool.ToString gives "False" with a capital F, which bool.Parse reads back.
        /// </summary>
        public AppDataDataObject MockCanNotify()
        {
            var dataObject = new AppDataDataObject
            {
                Key = AppDataDataObject.CanNotifyKey,
                Value = false.ToString()
            };
            return dataObject;
        }

        /// <summary>
        /// DateTimeOffset.ToString uses the current culture's format, so the stored text must be
        /// parsed under the same culture to round-trip.
        /// </summary>
        public AppDataDataObject MockLastSyncOn()
        {
            var dataObject = new AppDataDataObject
            {
                Key = AppDataDataObject.LastSyncOnKey,
                Value = DateTimeOffset.UtcNow.ToString()
            };
            return dataObject;
        }
        /// <summary>
        /// Serializes a fixed AppInfo to JSON under AppDataDataObject.AppInfoKey. Numeric-looking
        /// fields such as DeviceId and DeviceOSVersion stay strings.
        /// </summary>
        public AppDataDataObject MockAppInfo()
        {
            var appInfo = new AppInfo
            {
                AppCode = 1,
                AppName = "com.norrevex.pritetec",
                AppVersion = "1.0",
                DeviceId = "123",
                DeviceModelName = "Galaxy",
                DeviceModelNo = "1",
                DeviceOSVersion = "28",
                NetworkProvider = "EE",
                PriteTecApiUrl = "https://mobile-api-staging.pritetec.example\\",
                PriteTecAuthUrl = "https://auth-staging.pritetec.example\\",
            };


            var dataObject = new AppDataDataObject
            {
                Key = AppDataDataObject.AppInfoKey,
                Value = JsonConvert.SerializeObject(appInfo)
            };
            return dataObject;
        }
        /// <summary>
        /// Returns a JSON array with one DatedRegime, active three months either side of now, under
        /// SeafarerService.RegimesKey.
        /// </summary>
        public SeafarerDataObject MockRegimes()
        {
            var regimes = new List<DatedRegime>
            {
                new DatedRegime
                {
                    // TestConfiguration below is itself a JSON string, so SerializeObject writes
                    // it as an escaped string value rather than a nested object. A reader has to
                    // deserialize the outer list and then parse that string again.
                    ActiveFrom = DateTime.UtcNow.AddMonths(-3),
                    ActiveTo = DateTime.UtcNow.AddMonths(3),
                    Regime = new Regime
                    {
                        Description = "IMO STCW 2010 Convention (Regulation VIII/1) concerning minimum rest hours",
                        TestBasis = TestBasis.STCW,
                        TestConfiguration =
                            "{\"minTotalRestInSevenDays\":77.00,\"minTotalRestInTwentyFourHours\":10.00,\"minContRestInTwentyFourHours\":6.00,\"checkOpa90\":false,\"opa90MaxWorkInTwentyFourHours\":15.00,\"opa90MaxWorkInSeventyTwoHours\":36.00,\"checkZenlelinException\":true,\"zenlelinExceptionMinRest\":10.00}",
                        Basis = RegimeBasis.Rest,
                        Global = true,
                        Id = 3,
                        IsNew = false,
                        LastUpdated = DateTime.UtcNow.AddMonths(-3),
                        Name = "IMO STCW 2010"
                    }
                }
            };

            var dataObject = new SeafarerDataObject
            {
                Key = SeafarerService.RegimesKey,
                Value = JsonConvert.SerializeObject(regimes)
            };
            return dataObject;
        }
        /// <summary>
        /// Builds a Timeline for the current UTC time with an empty segment list, null for the two
        /// middle arguments and status NotSignedOff, then converts it with ToDataObject.
        /// </summary>
        public TimelineDataObject MockTimelineSegments()
        {
            var timelineSegments = new List<TimelineSegment>();
            var timeline = Timeline.Create(DateTime.UtcNow, timelineSegments, null, null, ValidationStatus.NotSignedOff);
            // Each of the three timestamps takes its own UtcNow reading, so they can differ by a
            // few ticks. A UTC-kind DateTime gives each an offset of zero.
            timeline.TimeEntryLastUpdated = new DateTimeOffset(DateTime.UtcNow);
            timeline.NCsLastUpdated = new DateTimeOffset(DateTime.UtcNow);
            timeline.DailyCommentLastUpdated = new DateTimeOffset(DateTime.UtcNow);
            return timeline.ToDataObject();
        }
    }
}
