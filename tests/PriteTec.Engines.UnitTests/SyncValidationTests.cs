/*
 * Validates sync payload types through their ValidateAsync rules and through the MustBeUnique and
 * IsUnique extensions. Session and Update build a fresh valid HourRecordUpdate on each call. A
 * test can then change one property or repeat one entry and check that the change alone makes
 * validation fail. Small local validators apply the two extensions to a list of dates and to one
 * property of plain objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using PriteTec.Common;
using PriteTec.Common.Extensions;
using PriteTec.Sync.Model.Common;
using PriteTec.Sync.Model.Payloads;
using Xunit;

namespace PriteTec.Engines.UnitTests;

// Payloads built as PriteTec.Core's SyncService builds them before it publishes them.
public class SyncValidationTests
{
    static readonly DateTime Day = new(2024, 3, 6, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// One session keyed by OccurredOn, with work from 08:00 to 17:00 and an unpaid 12:00-13:00
    /// state inside it.
    /// </summary>
    static AlteredSession Session(DateTime day) => new()
    {
        OccurredOn = day,
        Modified = day.AddHours(18),
        WorkTimings = new List<WorkTiming> { new() { StartTime = TimeSpan.FromHours(8), EndTime = TimeSpan.FromHours(17) } },
        WorkStates = new List<WorkState> { new() { StartTime = TimeSpan.FromHours(12), EndTime = TimeSpan.FromHours(13), State = TimingState.Unpaid } }
    };

    /// <summary>
    /// Sets a device id and one MinTotalRest24 entry for Day alongside the given sessions.
    /// </summary>
    static HourRecordUpdate Update(params AlteredSession[] sessions) => new()
    {
        DeviceId = "device-1",
        AlteredSessions = sessions,
        NonConformities = new List<NonComplianceInfo>
        {
            new()
            {
                TestDate = Day, Modified = Day.AddHours(18),
                NonConformities = new List<NonConformity>
                {
                    new() { NonConformityType = NonConformityType.MinTotalRest24, Description = "Less than 10h total rest in 24h period", OccurredOn = Day, StartDateTime = Day.AddHours(8), EndDateTime = Day.AddHours(17) }
                }
            }
        }
    };

    [Fact]
    public async Task HourRecordUpdate_IsValid_OnlyWithOneSessionPerDayAndADevice()
    {
        Assert.True((await Update(Session(Day), Session(Day.AddDays(1))).ValidateAsync()).IsValid);

        // Two sessions with the same OccurredOn break the uniqueness rule.
        var duplicate = await Update(Session(Day), Session(Day)).ValidateAsync();
        Assert.Contains(duplicate.Errors, e => e.ErrorMessage.Contains("OccurredOn must be unique"));

        var noDevice = Update(Session(Day));
        // A null device id fails on a property whose name ends in DeviceId.
        noDevice.DeviceId = null;
        Assert.Contains((await noDevice.ValidateAsync()).Errors, e => e.PropertyName.EndsWith("DeviceId"));
    }

    [Fact]
    public async Task CrewSchedule_RefusesTwoSchedulesForOneWeekday()
    {
        // A new Monday entry on each call, so adding a second one repeats the weekday.
        WeekSchedule Monday() => new() { Weekday = DayOfTheWeek.Monday, WorkTimings = new List<WorkTiming>() };
        var schedule = new CrewSchedule { DeviceId = "device-1", Id = 1, WorkHistoryId = 2, ActiveFrom = Day, Schedule = new List<WeekSchedule> { Monday() } };
        Assert.True((await schedule.ValidateAsync()).IsValid);

        schedule.Schedule.Add(Monday());
        Assert.Contains((await schedule.ValidateAsync()).Errors, e => e.ErrorMessage.Contains("Weekday must be unique"));
    }

    class DatesValidator : AbstractValidator<HourRecordDelete>
    {
        /// <summary>
        /// Applies MustBeUnique to the date list itself as an enumerable.
        /// </summary>
        public DatesValidator() => RuleFor(x => x.AlteredSessionDates.AsEnumerable()).MustBeUnique();
    }

    [Fact]
    public void MustBeUnique_CatchesARepeatedValue()
    {
        var delete = new HourRecordDelete { AlteredSessionDates = new List<DateTime> { Day, Day.AddDays(1) } };
        Assert.True(new DatesValidator().Validate(delete).IsValid);

        delete.AlteredSessionDates.Add(Day);
        Assert.False(new DatesValidator().Validate(delete).IsValid);
    }

    class Tag { public string Text { get; set; } }

    class TagsValidator : AbstractValidator<List<Tag>>
    {
        /// <summary>
        /// IsUnique compares the named property, Text, across the list.
        /// </summary>
        public TagsValidator() => RuleFor(tags => tags.AsEnumerable()).IsUnique(nameof(Tag.Text));
    }

    [Fact]
    public void IsUnique_TakesAnEmptyValueAsAValue()
    {
        // One null Text and one set Text count as distinct values.
        var tags = new List<Tag> { new(), new() { Text = "Bunkering" } };
        Assert.True(new TagsValidator().Validate(tags).IsValid);

        // A second null Text counts as a repeat of the first.
        tags.Add(new Tag());
        Assert.False(new TagsValidator().Validate(tags).IsValid);
    }

    [Fact]
    public async Task Delete_payloads_require_a_device()
    {
        // Neither delete payload sets DeviceId.
        var hours = new HourRecordDelete { AlteredSessionDates = new List<DateTime> { Day }, NonConformityDates = new List<DateTime>() };
        var comments = new DailyCommentsDelete { DailyCommentsDates = new List<DateTime> { Day } };

        Assert.Contains((await hours.ValidateAsync()).Errors, e => e.PropertyName.EndsWith("DeviceId"));
        Assert.Contains((await comments.ValidateAsync()).Errors, e => e.PropertyName.EndsWith("DeviceId"));

        hours.DeviceId = comments.DeviceId = "device-1";
        Assert.True((await hours.ValidateAsync()).IsValid && (await comments.ValidateAsync()).IsValid);
    }

    // Slip: KillSwitch was built with a plain PayloadValidator, so its AffectedDeviceId rule never ran.
    [Fact]
    public async Task KillSwitch_RequiresTheAffectedDevice()
    {
        // An AffectedDeviceId of a single space is refused.
        var killSwitch = new KillSwitch { DeviceId = "device-1", AffectedDeviceId = " " };
        Assert.Contains((await killSwitch.ValidateAsync()).Errors, e => e.PropertyName == nameof(KillSwitch.AffectedDeviceId));

        killSwitch.AffectedDeviceId = "device-2";
        Assert.True((await killSwitch.ValidateAsync()).IsValid);
    }
}
