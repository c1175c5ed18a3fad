/*
 * Backs the depart-vessel screen. Init reads the seafarer's current work history and either shows
 * a notice that sea service ends within two days or builds the list of departure dates and
 * preselects a date and reason. The departure command asks for confirmation and sends an offboard
 * or a departure request through the sync service, depending on the reason. On success it sets a
 * flag that switches the view to a "being processed" state. Error code 4 on a first attempt offers
 * a forced retry, which re-enters the same method with isRetry set. Init must run first so
 * SelectedDate and SelectedReason hold values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using PriteTec.Core.Commands;
using PriteTec.Core.Helpers;
using PriteTec.Core.Services;
using PriteTec.Api.Mobile.Client.Contracts;

namespace PriteTec.Core.ViewModels
{
    public class DepartVesselViewModel : BaseViewModelContent
    {
        readonly IDateTimeProviderService _dateTimeProviderService;
        readonly ISeafarerService _seafarerService;
        readonly ISyncService _syncService;
        readonly IAppCenterReporterService _appCenterReporterService;
        readonly IAnalyticsService _analyticsService;

        /// <summary>
        /// realtimeService and messagingService go to the base class; the _messagingService used
        /// below is the inherited field.
        /// </summary>
        public DepartVesselViewModel(
            IRealtimeService realtimeService,
            IMessagingService messagingService,
            IDateTimeProviderService dateTimeProviderService,
            ISeafarerService seafarerService,
            IAnalyticsService analyticsService,
            ISyncService syncService,
            IAppCenterReporterService appCenterReporterService
        ) : base(realtimeService, messagingService)
        {
            _dateTimeProviderService = dateTimeProviderService;
            _seafarerService = seafarerService;
            _syncService = syncService;
            _appCenterReporterService = appCenterReporterService;
            _analyticsService = analyticsService;
        }

        /// <summary>
        /// Set only in Init: true shows the end-of-service notice, false shows the date and reason
        /// form.
        /// </summary>
        bool _isUpcomingEndOfSeaServiceVisible;
        public bool IsUpcomingEndOfSeaServiceVisible
        {
            get => _isUpcomingEndOfSeaServiceVisible;
            private set => SetProperty(ref _isUpcomingEndOfSeaServiceVisible, value);
        }

        string _upcomingEndOfSeaServiceText;
        public string UpcomingEndOfSeaServiceText
        {
            get => _upcomingEndOfSeaServiceText;
            private set => SetProperty(ref _upcomingEndOfSeaServiceText, value);
        }

        string _upcomingEndOfSeaServiceDescription;
        public string UpcomingEndOfSeaServiceDescription
        {
            get => _upcomingEndOfSeaServiceDescription;
            private set => SetProperty(ref _upcomingEndOfSeaServiceDescription, value);
        }

        string _disclaimerText;
        public string DisclaimerText
        {
            get => _disclaimerText;
            private set => SetProperty(ref _disclaimerText, value);
        }

        public string DepartureDateText => "Departure Date:";

        public List<DateTime> DatesPicker { get; private set; }

        DateTime _selectedDate;
        public DateTime SelectedDate
        {
            get => _selectedDate;
            set => SetProperty(ref _selectedDate, value);
        }

        public string DepartureReasonText => "Reason:";

        /// <summary>
        /// Builds a new list on every read. Reasons are matched by exact text in OnDepartureCommand
        /// and GetDepartureWorkHistoryState, so renaming an entry here changes routing there.
        /// </summary>
        public List<string> ReasonsPicker => new List<string>{
            "Leaving the Vessel",
            "Training",
            "Off Pay",
            "On Leave",
            "Secondment",
            "Sick",
            "Other"
        };

        string _selectedReason;
        public string SelectedReason
        {
            get => _selectedReason;
            set => SetProperty(ref _selectedReason, value);
        }

        public string DepartureButtonText => "Depart Vessel";


        public string DepartureRequestProcessedText1 => "Your departure request is currently being processed. You should receive a confrimation message shortly.";

        public string DepartureRequestProcessedText2 => "Click on Refresh if you have not received a confirmation after a few seconds.";
        public string RefreshButtonText => "Refresh";

        /// <summary>
        /// Only a successful response sets this to true; nothing in this class resets it.
        /// </summary>
        bool _isDepartureRequestProcessed;
        public bool IsDepartureRequestProcessed
        {
            get => _isDepartureRequestProcessed;
            private set => SetProperty(ref _isDepartureRequestProcessed, value);
        }

        ICommand _departureCommand;
        /// <summary>
        /// Created on first access and cached, so the view always binds the same instance.
        /// </summary>
        public ICommand DepartureCommand => _departureCommand ?? (_departureCommand = new AnonymousCommand(async () => await OnDepartureCommand()));

        /// <summary>
        /// isRetry skips the confirmation dialog, is forwarded to the sync service, and blocks a
        /// second error-4 prompt, so recursion goes at most one level deep.
        /// </summary>
        public async Task OnDepartureCommand(bool isRetry = false)
        {
            try
            {
                var message = $"You will be leaving the vessel from {SelectedDate.DisplayDayMonthYear()}?";
                var departureConfirmed = isRetry || await _messagingService.DisplayAlert("Departure Request", message, "Depart", "Cancel");

                if (!departureConfirmed) return;

                // "Leaving the Vessel" is sent as an offboard request; every other reason becomes
                // a departure request carrying the mapped work history state.
                var response = SelectedReason == "Leaving the Vessel"
                    ? await _syncService.RequestOffboard(SelectedDate, isRetry)
                    : await _syncService.RequestDeparture(SelectedDate, GetDepartureWorkHistoryState(), isRetry);

                if (response.IsSuccess)
                    IsDepartureRequestProcessed = true;
                else
                {
                    // Error code 4 on the first attempt lets the user force the departure. A
                    // forced retry that fails again falls through to the plain Close alert.
                    if (!isRetry && response.ErrorCode == 4)
                    {
                        var errorMessage = $"{response.ErrorMessage} Do you want to depart the vessel anyway?";
                        var isDepartureConfirmed = await _messagingService.DisplayAlert("Departure Error", errorMessage, "Depart", "Cancel");
                        if (isDepartureConfirmed) await OnDepartureCommand(isRetry: true);
                    }
                    else
                        await _messagingService.DisplayAlert("Departure Error", response.ErrorMessage, "Close");
                }

                // Runs after any alerts, and not at all if the user cancels the first dialog. A
                // confirmed retry logs once inside the nested call, then again here with the
                // first, failed response.
                _analyticsService.DepartVessel(response.IsSuccess, SelectedReason);
            }
            catch (Exception ex)
            {
                // Only the selected date is attached as context to the reported exception.
                var properties = new List<string> { SelectedDate.ToString() };
                _appCenterReporterService.ReportException(ex, properties);

                await _messagingService.DisplayAlert("Departure Error", "There has been an error processing your departure request. Make sure you are online and try again or contact support if the error persists.", "Close");
            }
        }

        ICommand _refreshCommand;
        public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new AnonymousCommand(() => OnRefreshCommand()));

        public void OnRefreshCommand()
        {
            _messagingService.NavigateToPage(this, "Login");
        }

        public void Init()
        {
            var seafarer = _seafarerService.GetSeafarer();

            // The sea service is the work history with ActiveFrom <= today < ActiveTo.
            var seaService = seafarer.WorkHistories.FirstOrDefault(wh => wh.ActiveFrom <= _dateTimeProviderService.DateNow && wh.ActiveTo > _dateTimeProviderService.DateNow);

            // Example: today is the 10th and ActiveTo is the 12th, so only the notice is shown and
            // no date list is built.
            if (seaService?.ActiveTo <= _dateTimeProviderService.DateNow.AddDays(2))
            {
                IsUpcomingEndOfSeaServiceVisible = true;
                UpcomingEndOfSeaServiceText = $"Your Sea Service Assignment is scheduled to finish on {seaService.ActiveTo.DisplayDayMonth()}";
                UpcomingEndOfSeaServiceDescription = "Please contact your Crew Manager if you need to depart before that date.";
            }
            else
            {
                IsUpcomingEndOfSeaServiceVisible = false;
                DisclaimerText = "To depart the vessel, please enter the departure date below. Please note, you will be able to edit entries before this date but you won't be able to log hours after this date until you rejoin a vessel.";

                var activeWorkHistory = seafarer.ActiveWorkHistory(_dateTimeProviderService.DateNow);
                // Earliest selectable date, traced with today as the 10th. ActiveFrom 10 gives 11;
                // ActiveFrom 8 gives 9; ActiveFrom 9 gives 9; ActiveFrom 5 gives 8.
                var startFrom = activeWorkHistory.ActiveFrom == _dateTimeProviderService.DateNow ? _dateTimeProviderService.DateNow.AddDays(1)
                                : activeWorkHistory.ActiveFrom == _dateTimeProviderService.DateNow.AddDays(-2) ? activeWorkHistory.ActiveFrom.AddDays(1)
                                : activeWorkHistory.ActiveFrom > _dateTimeProviderService.DateNow.AddDays(-2) ? activeWorkHistory.ActiveFrom
                                : _dateTimeProviderService.DateNow.AddDays(-2);
                // The offset from today can be negative; startFrom on the 8th gives -2.
                var startFromDays = (startFrom - _dateTimeProviderService.DateNow).Days;
                // The range ends, exclusively, at the earlier of ActiveTo and today + 7. Example:
                // today 10, startFrom 8, ActiveTo 20 gives end 17 and 9 days, so offsets -2..6
                // give dates 8 to 16.
                var daysRange = (seaService.ActiveTo < _dateTimeProviderService.DateNow.AddDays(7) ? seaService.ActiveTo : _dateTimeProviderService.DateNow.AddDays(7)) - startFrom;
                DatesPicker = Enumerable.Range(startFromDays, daysRange.Days).Select(i => _dateTimeProviderService.DateNow.AddDays(i)).ToList();
                // DatesPicker's setter does not raise change notifications, so the view is told
                // here.
                OnPropertyChanged(nameof(DatesPicker));
                // Today is preferred when it is in the list; otherwise the earliest date is
                // chosen, or default(DateTime) if the list is empty.
                SelectedDate = DatesPicker.Any(d => d.Date == _dateTimeProviderService.DateNow) ? DatesPicker.FirstOrDefault(d => d.Date == _dateTimeProviderService.DateNow) : DatesPicker.FirstOrDefault();

                // Preselects the first reason, "Leaving the Vessel".
                SelectedReason = ReasonsPicker.First();
            }
        }

        /// <summary>
        /// Only called for reasons other than "Leaving the Vessel"; any text not listed maps to
        /// Other.
        /// </summary>
        DepartureWorkHistoryState GetDepartureWorkHistoryState()
        {
            return SelectedReason switch
            {
                "Training" => DepartureWorkHistoryState.Training,
                "Off Pay" => DepartureWorkHistoryState.OffPay,
                "On Leave" => DepartureWorkHistoryState.OnLeave,
                "Secondment" => DepartureWorkHistoryState.Secondment,
                "Sick" => DepartureWorkHistoryState.Sick,
                _ => DepartureWorkHistoryState.Other
            };
        }
    }
}
