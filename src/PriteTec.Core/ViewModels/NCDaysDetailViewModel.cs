/*
 * Builds a calendar of the current month and shows the NCs recorded on a tapped day. Init fills
 * Days with 42 cells, six weeks starting on Monday, and colours each cell as blank, future, a day
 * with NCs, or a day without any. It looks the days up in timelines fetched once, from the first
 * of the month to today. Today and Timelines are cached on first read, so every cell and every
 * later tap uses the same date and data. TapCalendarDayCommand indexes into Days, so Init must run
 * before any tap; the command then fills NCTitle and NCList and raises their change notifications
 * itself.
 */
using PriteTec.Api.Mobile.Client.Contracts;
using PriteTec.Core.Commands;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Services;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Input;

namespace PriteTec.Core.ViewModels
{
    public class NCDaysDetailViewModel : BaseViewModelModal
    {
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly ITimelineService _timelineService;
        private readonly ISeafarerService _seafarerService;
        /// <summary>
        /// Backing field for Today, filled on first read.
        /// </summary>
        private DateTime? _today;
        private List<Timeline> _timelines;

        public List<ListControlItem> NCList { get; set; } = new List<ListControlItem>();

        public NCDaysDetailViewModel(IMessagingService messagingService, IDateTimeProviderService dateTimeProviderService, ITimelineService timelineService, ISeafarerService seafarerService) : base(messagingService)
        {
            _dateTimeProviderService = dateTimeProviderService;
            _timelineService = timelineService;
            _seafarerService = seafarerService;
        }

        private DateTime Today
        {
            get
            {
                // The provider is asked only once; later reads return the cached date, so a
                // session that crosses midnight keeps the first day it saw.
                return _today ?? (_today = _dateTimeProviderService.DateNow).Value;
            }
        }

        private List<Timeline> Timelines
        {
            get
            {
                // Loaded once, covering the 1st of the month up to Today. Init expects an entry
                // for every day from the 1st to Today, since First throws when no element matches.
                return _timelines ?? (_timelines = _timelineService.GetTimelines(new DateTime(Today.Year, Today.Month, 1), Today));
            }
        }

        public void Init(Dictionary<string, Color> colors, double pageHeight)
        {
            // Keeps 400 units of the page for the calendar and header; there is no lower bound, so
            // a page shorter than 400 gives a negative request.
            NCDetailsHeightRequest = pageHeight - 400;

            // DayOfWeek counts from Sunday as 0, so subtracting 1 makes Monday 0 and gives Sunday
            // -1, which is then moved to 6. Example: a month starting on Wednesday gives 3 - 1 = 2
            // leading blank cells.
            var offset = ((int)new DateTime(Today.Year, Today.Month, 1).DayOfWeek - 1);
            if (offset < 0) offset = 6;
            var totalDays = DateTime.DaysInMonth(Today.Year, Today.Month);
            // 42 cells cover any month with up to 6 leading blanks. Continuing the Wednesday
            // example, the range starts at -1, so cells 0 and 1 hold -1 and 0 and become blank Day
            // 0 cells, and cell 2 is day 1.
            Days = Enumerable.Range(-offset + 1, 42).Select(day =>
            {
                var result = new DisplayDay
                {
                    Day = day < 1 || day > totalDays ? 0 : day,
                    Color = colors["White"]
                };
                // Blank cells keep Day 0, white colour and null NCs.
                if (result.Day > 0)
                {
                    // Days after today are greyed and are never looked up in Timelines, because
                    // the timelines stop at Today.
                    if (result.Day > Today.Day)
                    {
                        result.Color = colors["LightGray"];
                    }
                    else if (Timelines.First(t => t.Date.Day == day).NCs.Any())
                    {
                        // The NC list is kept on the cell so a tap can show it without fetching
                        // again.
                        result.Color = colors["Red"];
                        result.NCs = Timelines.First(t => t.Date.Day == day).NCs;
                    }
                    else
                    {
                        // Days up to today without NCs.
                        result.Color = colors["Blue"];
                    }
                }
                return result;
            }).ToList();
        }

        private List<DisplayDay> _days;
        public List<DisplayDay> Days
        {
            get { return _days; }
            set { SetProperty(ref _days, value); }
        }

        double _ncDetailsHeightRequest;
        public double NCDetailsHeightRequest
        {
            get { return _ncDetailsHeightRequest; }
            private set { SetProperty(ref _ncDetailsHeightRequest, value); }
        }

        public string DisplayTitle
        {
            get
            {
                // Reads the provider directly rather than the cached Today.
                return $"NC days for {_dateTimeProviderService.DateNow.ToString("MMMM yyyy")}";
            }
        }

        /// <summary>
        /// Plain setter; the tap command raises its change notification.
        /// </summary>
        public string NCTitle { get; set; }

        private ICommand _tapCalendarDayCommand;
        public ICommand TapCalendarDayCommand
        {
            get
            {
                // Created once and cached. dayIndex is the cell position 0 to 41 in Days, not the
                // day of the month; blank cells have null NCs and take the else branch.
                return _tapCalendarDayCommand ?? (_tapCalendarDayCommand = new AnonymousCommand<int>(dayIndex => {
                    var day = Days[dayIndex];
                    if (day.NCs != null && day.NCs.Count > 0)
                    {
                        var date = new DateTime(Today.Year, Today.Month, day.Day);
                        // The regime is fetched for the tapped date because each NC description
                        // depends on it.
                        var regime = _seafarerService.GetRegime(date);
                        NCTitle = date.DisplayFullDayMonthYear();
                        // Each NC becomes a red label with its description as the title and its
                        // time range as the subtitle.
                        NCList = day.NCs.Select(nc => ListControlItem.CreateSubtitledLabel(nc.Description(regime), BuildNCTime(nc), "Red")).ToList();
                    }
                    else
                    {
                        NCTitle = "";
                        NCList = new List<ListControlItem>();
                    }
                    // Notifications are raised by hand because NCTitle and NCList have plain
                    // setters.
                    OnPropertyChanged("NCTitle");
                    OnPropertyChanged("NCList");
                }));
            }
        }

        private string BuildNCTime(NC nc)
        {
            // Gives the start and end times joined by " - ", each formatted with ToDisplayTime.
            return nc.StartDateTime.ToDisplayTime() + " - " + nc.EndDateTime.ToDisplayTime();
        }
    }
}
