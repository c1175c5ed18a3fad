/*
 * Builds a dashboard of work, rest and non-conformity figures for today from stored timelines, and
 * produces the current month's PDF timesheet on request. Every figure is relative to _today, which
 * the constructor reads once. Init loads the timelines from the first day of the previous month to
 * the last day of the current month. If today has no valid timeline, the dashboard is marked
 * unavailable and no figure is set. Otherwise a compliance rest check gives the health totals, and
 * the loaded timelines give the monthly counts and the run of consecutive non-compliant days. The
 * bar chart list is queried again on each read and spans the 14 days before today up to today.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PriteTec.Core.Commands;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.Services;

namespace PriteTec.Core.ViewModels
{
    public class DashboardViewModel : BaseViewModelContent
    {
        private readonly IDateTimeProviderService _dateTimeProviderService;
        private readonly IPackageService _packageService;
        private readonly IActiveReportsService _reportsService;
        private readonly IFileService _fileService;
        private readonly ISeafarerService _seafarerService;
        private readonly ITimelineService _timelineService;
        private readonly IComplianceService _complianceService;
        private readonly IAppCenterReporterService _appCenterReporterService;
        /// <summary>
        /// Fixed at construction, so every figure, title and file name uses this date for the whole
        /// life of the view model.
        /// </summary>
        private readonly DateTime _today;

        // Health
        private string _displayTotalWorkPast24h;
        private string _displayTotalRestPast24h;
        private ComplianceState _ncsPast24h;
        private string _ncsAlertSignPast24h;
        private string _ncsTextPast24h;
        private string _displayTotalWorkLast7d;
        private string _displayTotalRestLast7d;
        private ComplianceState _ncsLast7d;
        private string _ncsAlertSignLast7d;
        private string _ncsTextLast7d;
        /// <summary>
        /// Starts true and also serves as the flag that no PDF generation is running.
        /// </summary>
        private bool _isCurrentMonthsPdfButtonVisible = true;

        // NC Days
        private int _ncsThisCalendarMonthValue;
        private int _ncsDaysTotalValue;
        private int _ncsConsecutiveNCDaysValue;
        private bool _isLargeNCsAlertSignVisible;
        private ICommand _largeNCsAlertSignCommand;
        private ICommand _currentMonthsPdfCommand;
        private bool _isDashboardAvailable;

        public DashboardViewModel(IRealtimeService realtimeService,
            IMessagingService messagingService,
            ITimelineService timelineService,
            IDateTimeProviderService dateTimeProviderService,
            IPackageService packageService,
            IActiveReportsService activeReportsService,
            IFileService fileService,
            ISeafarerService seafarerService,
            IComplianceService complianceService,
            IAppCenterReporterService appCenterReporterService)
            : base(realtimeService, messagingService)
        {
            _dateTimeProviderService = dateTimeProviderService;
            _packageService = packageService;
            _reportsService = activeReportsService;
            _fileService = fileService;
            _seafarerService = seafarerService;
            _timelineService = timelineService;
            _complianceService = complianceService;
            _appCenterReporterService = appCenterReporterService;
            _today = _dateTimeProviderService.DateNow;
        }

        public void Init()
        {
            int daysInMonth = DateTime.DaysInMonth(_today.Year, _today.Month);

            // Taking the year and month from AddMonths(-1) handles January by moving to December
            // of the previous year.
            DateTime firstDayOfPreviousMonth =
                new DateTime(_today.AddMonths(-1).Year, _today.AddMonths(-1).Month, 1);

            DateTime lastDayOfCurrentMonth =
                new DateTime(_today.Year, _today.Month, daysInMonth);

            List<Timeline> timelines =
                _timelineService.GetTimelines(firstDayOfPreviousMonth, lastDayOfCurrentMonth);

            // Today's timeline must both exist and pass validation. In any other case control
            // falls through to the unavailable branch.
            Timeline todayTimeline =
                timelines.FirstOrDefault(t => t.Date == _today && t.ValidationStatus.IsValid());

            if (todayTimeline is { })
            {
                // These are the seven days from seven days before today through yesterday. Today
                // is excluded here because RestCheck receives it separately.
                List<Timeline> lastSevenDays =
                    timelines.Where(t => _today.AddDays(-7) <= t.Date && _today.AddDays(-1) >= t.Date)
                        .ToList();

                RestCheckResults restCheckResults =
                    _complianceService.RestCheck(todayTimeline, lastSevenDays);
                
                // Health - Past 24 Hours
                double totalHours = Math.Truncate(restCheckResults.WorkCheck24h);
                // Whole hours are truncated and the fraction is turned into rounded minutes, so
                // 7.75 hours shows as 7h 45m.
                DisplayTotalWorkPast24h =
                    $"{totalHours}h {Math.Round((restCheckResults.WorkCheck24h - totalHours) * DateTimeProviderService.MinutesInAnHour)}m";

                double totalRestHours = Math.Truncate(restCheckResults.RestCheck24h);
                DisplayTotalRestPast24h =
                    $"{totalRestHours}h {Math.Round((restCheckResults.RestCheck24h - totalRestHours) * DateTimeProviderService.MinutesInAnHour)}m";

                // The past 24 hours are non-compliant when today has any NC, or when yesterday's
                // timeline has an NC that ended within one day of Now. The ?. with == true treats
                // a missing yesterday as having no such NC.
                NCsPast24h = todayTimeline.NCs.Any() || timelines.FirstOrDefault(t => t.Date == _today.AddDays(-1))?
                                                            .NCs.Any(x => x.EndDateTime >= _dateTimeProviderService.Now.AddDays(-1)) == true
                    ? ComplianceState.NonCompliant
                    : ComplianceState.Compliant;

                // Health - Last 7 Days
                totalHours = Math.Truncate(restCheckResults.WorkCheck7d);
                // Applies the same hours-and-minutes split as the 24-hour figures to the seven-day
                // work and rest totals.
                DisplayTotalWorkLast7d = $"{totalHours}h {Math.Round((restCheckResults.WorkCheck7d - totalHours) * DateTimeProviderService.MinutesInAnHour)}m";

                totalRestHours = Math.Truncate(restCheckResults.RestCheck7d);
                DisplayTotalRestLast7d = $"{totalRestHours}h {Math.Round((restCheckResults.RestCheck7d - totalRestHours) * DateTimeProviderService.MinutesInAnHour)}m";

                // Only the seven prior days decide this state. The month count that follows keeps
                // NCs from valid timelines dated up to today in today's month, and counts each
                // distinct pair of occurrence time and type once.
                NCsLast7d = lastSevenDays.SelectMany(t => t.NCs).Any()
                    ? ComplianceState.NonCompliant
                    : ComplianceState.Compliant;

                // NCD - This calendar month
                NCsThisCalendarMonthValue = timelines
                    .Where(t => t.ValidationStatus.IsValid() && t.Date <= _today && t.Date.Month == _today.Month)
                    .SelectMany(t => t.NCs)
                    .Select(t => new {t.OccurredOn, t.NonConformityType})
                    .Distinct()
                    .Count();

                // This query is deferred, so it runs again on each Count and Any call below.
                // Comparing only the month number is enough here and in the month count, because
                // the loaded range spans just two consecutive months, whose numbers always differ.
                IEnumerable<Timeline> nonCompliantDays = timelines
                    .Where(t => t.ValidationStatus.IsValid() && t.Date <= _today && t.NCs?.Any() == true);

                // NCD - NC days total
                NCsDaysTotalValue = nonCompliantDays.Count(t => t.Date.Month == _today.Month);

                // NCD - Consecutive NC days
                int consecutiveDays = 0;
                // The run is counted only when today itself has NCs; otherwise it stays zero.
                if (todayTimeline.NCs.Any())
                {
                    // Walks back from today and stops at the first day without a valid
                    // non-compliant timeline, or after 60 days. Days before the loaded range have
                    // no timeline, so the run also ends there. For example, NCs today and
                    // yesterday but not two days ago give 2.
                    for (int i = 0; i < 60; i++)
                    {
                        DateTime day = _today.AddDays(-i);
                        if (nonCompliantDays.Any(d => d.Date == day) == false)
                            break;
                        consecutiveDays++;
                    }
                }

                NCsConsecutiveNCDaysValue = consecutiveDays;

                // The large alert sign shows when either monthly count is above zero.
                IsLargeNCsAlertSignVisible = NCsThisCalendarMonthValue > 0 || NCsDaysTotalValue > 0;
                IsDashboardAvailable = true;
                // Returning here keeps the unavailable assignment below from overriding the
                // available flag.
                return;
            }

            IsDashboardAvailable = false;
        }

        public string WorkTitle => "Work";

        public string RestTitle => "Rest";

        public string NCsAlertSign => "\uF06A";

        // Health - Past 24 Hours

        public string Past24hTitle => "Past 24 hours";

        public string DisplayTotalWorkPast24h
        {
            get => _displayTotalWorkPast24h;
            private set => SetProperty(ref _displayTotalWorkPast24h, value);
        }

        public string DisplayTotalRestPast24h
        {
            get => _displayTotalRestPast24h;
            private set => SetProperty(ref _displayTotalRestPast24h, value);
        }

        public ComplianceState NCsPast24h
        {
            get => _ncsPast24h;
            private set
            {
                // Setting the state also sets the icon and sentence shown with it, so callers only
                // need to set this property.
                SetProperty(ref _ncsPast24h, value);
                NCsAlertSignPast24h = _ncsPast24h == ComplianceState.NonCompliant
                    ? "\uF06A"
                    : "\uF00C";

                NCsTextPast24h = _ncsPast24h == ComplianceState.NonCompliant
                    ? "Non-conformities in the past 24 hours"
                    : "No NC in the past 24 hours";
            }
        }

        public string NCsAlertSignPast24h
        {
            get => _ncsAlertSignPast24h;
            private set => SetProperty(ref _ncsAlertSignPast24h, value);
        }

        public string NCsTextPast24h
        {
            get => _ncsTextPast24h;
            private set => SetProperty(ref _ncsTextPast24h, value);
        }

        // Health - Last 7 Days

        public string Last7dTitle => "7 days";

        public string DisplayTotalWorkLast7d
        {
            get => _displayTotalWorkLast7d;
            private set => SetProperty(ref _displayTotalWorkLast7d, value);
        }

        public string DisplayTotalRestLast7d
        {
            get => _displayTotalRestLast7d;
            private set => SetProperty(ref _displayTotalRestLast7d, value);
        }

        public ComplianceState NCsLast7d
        {
            get => _ncsLast7d;
            private set
            {
                // Works the same way as NCsPast24h, for the seven-day state.
                SetProperty(ref _ncsLast7d, value);
                NCsAlertSignLast7d = _ncsLast7d == ComplianceState.NonCompliant
                    ? "\uF06A"
                    : "\uF00C";

                NCsTextLast7d = _ncsLast7d == ComplianceState.NonCompliant
                    ? "Non-conformities in the past 7 days"
                    : "No NC in the past 7 days";
            }
        }

        public string NCsAlertSignLast7d
        {
            get => _ncsAlertSignLast7d;
            private set => SetProperty(ref _ncsAlertSignLast7d, value);
        }

        public string NCsTextLast7d
        {
            get => _ncsTextLast7d;
            private set => SetProperty(ref _ncsTextLast7d, value);
        }

        // NC Days

        public string CurrentMonthTitle => $"{_today:MMMMM yyyy}";

        public int NCsThisCalendarMonthValue
        {
            get => _ncsThisCalendarMonthValue;
            private set => SetProperty(ref _ncsThisCalendarMonthValue, value);
        }

        public string NCsThisCalendarMonthLabel => "NCs this month";

        public int NCsDaysTotalValue
        {
            get => _ncsDaysTotalValue;
            private set => SetProperty(ref _ncsDaysTotalValue, value);
        }

        public string NCsDaysTotalLabel => "NCs days total";

        public int NCsConsecutiveNCDaysValue
        {
            get => _ncsConsecutiveNCDaysValue;
            private set => SetProperty(ref _ncsConsecutiveNCDaysValue, value);
        }

        public string NCsConsecutiveNCDaysLabel => "Consecutive NC days";

        public bool IsLargeNCsAlertSignVisible
        {
            get => _isLargeNCsAlertSignVisible;
            private set => SetProperty(ref _isLargeNCsAlertSignVisible, value);
        }

        public ICommand LargeNCsAlertSignCommand =>
            _largeNCsAlertSignCommand ??= new AnonymousCommand(() =>
            {
                // Opens the monthly NC detail as a modal page identified by this title, with this
                // view model passed along.
                _messagingService.PushModalPage(this, "NC Days Calendar Month Detail");
            });

        // Download Monthly PDF

        public string CurrentMonthsPdfButtonText =>
            $"Download {_today:MMMM}'s PDF Timesheet";

        public ICommand CurrentMonthsPdfCommand =>
            _currentMonthsPdfCommand ??= new AnonymousCommand(async () => { await OnCurrentMonthsPdf(); });

        public bool IsCurrentMonthsPdfButtonVisible
        {
            get => _isCurrentMonthsPdfButtonVisible;
            private set => SetProperty(ref _isCurrentMonthsPdfButtonVisible, value);
        }

        public bool CanGenerateReport =>
            _realtimeService.HasInternetConnection && _realtimeService.GetOutboundMessages().Any() == false
                                                   && IsCurrentMonthsPdfButtonVisible;

        public bool IsDashboardAvailable
        {
            get => _isDashboardAvailable;
            private set => SetProperty(ref _isDashboardAvailable, value);
        }

        public string DashboardNotAvailableText =>
            "Dashboard panel is only available during active Sea Service Assigment periods";

        private async Task OnCurrentMonthsPdf()
        {
            // Hiding the button acts as a busy flag, so a second tap during generation returns at
            // once.
            if (IsCurrentMonthsPdfButtonVisible == false)
            {
                return;
            }

            IsCurrentMonthsPdfButtonVisible = false;

            try
            {
                // The file name is the full month name followed by the four-digit year, and the
                // file is placed in the package's timesheets folder.
                string presentationPdfName = $"{_today:MMMMyyyy}.pdf";
                string reportPath = Path.Combine(_packageService.TimesheetsPath, presentationPdfName);
                // Takes the first timesheet whose start date falls in the current month and year.
                Timesheet currentMonthTimesheet = _seafarerService.GetAllTimesheets().FirstOrDefault(x => x.StartDate.Month == _today.Month && x.StartDate.Year == _today.Year);
                // Rendering returns a document id, which is used to download the bytes. The bytes
                // are then saved to the path and opened in the default app, in that order.
                string documentId = await _reportsService.RenderReport(currentMonthTimesheet);
                byte[] binary = await _reportsService.DownloadReport(documentId);
                await _reportsService.SaveReport(binary, reportPath, true);
                _fileService.OpenFileInDefaultApp(reportPath);
            }
            catch (Exception e)
            {
                // Any exception from these steps is reported and shown as an alert instead of
                // escaping the command.
                _appCenterReporterService.ReportException(e);
                await _messagingService.DisplayAlert("Error", "Error Generating Timesheet. Please contact support", "Close");
            }

            // Runs after both success and a handled failure, so the button is shown again either
            // way.
            IsCurrentMonthsPdfButtonVisible = true;
        }

        // Compliance Hours

        public List<BarChartTimeline> BarChartTimelines =>
            _timelineService.GetTimelines(_today.AddDays(-14), _today).Select(x => new BarChartTimeline(x, _dateTimeProviderService.Now)).ToList();
    }
}
