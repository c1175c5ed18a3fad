/*
 * Backs a screen where a seafarer picks an onboarding date, vessel and rank and asks the server to
 * join that vessel. Init either shows a notice about a future assignment and stops, or fills the
 * date list, caches every vessel with its ranks, and preselects the vessel and rank from the last
 * finished assignment. Choosing a vessel swaps in that vessel's ranks from the cache. The onboard
 * command asks for confirmation, sends the request, offers one forced retry on error code 4 and
 * records analytics. Refresh navigates to the login page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PriteTec.Api.Mobile.Client.Contracts;
using PriteTec.Core.Commands;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Services;

namespace PriteTec.Core.ViewModels
{
  public class JoinVesselViewModel : BaseViewModelContent
  {
    #region Fields

    private readonly IDateTimeProviderService _dateTimeProviderService;
    private readonly ISeafarerService _seafarerService;
    private readonly ISyncService _syncService;
    private readonly IAppCenterReporterService _appCenterReporterService;
    private readonly IAnalyticsService _analyticsService;
    /// <summary>
    /// Filled by Init and indexed by the SelectedVessel setter; the vessel picker is built from its
    /// keys, so every selectable vessel has an entry.
    /// </summary>
    private readonly Dictionary<Vessel, List<Rank>> _ranksByVessel = new Dictionary<Vessel, List<Rank>>();

    private bool _isUpcomingSeaServiceVisible;
    private string _upcomingSeaServiceText;
    private string _disclaimerText;
    private DateTime _selectedDate;
    private List<Vessel> _vesselsPicker;
    private Vessel _selectedVessel;
    private List<Rank> _ranksPicker;
    private Rank _selectedRank;
    private bool _isOnboardRequestProcessed;
    private ICommand _onboardCommand;
    private ICommand _refreshCommand;

    #endregion

    #region Constructor

    public JoinVesselViewModel(IRealtimeService realtimeService, IMessagingService messagingService, IDateTimeProviderService dateTimeProviderService, ISeafarerService seafarerService, IAnalyticsService analyticsService, ISyncService syncService, IAppCenterReporterService appCenterReporterService) : base(realtimeService, messagingService)
    {
      _dateTimeProviderService = dateTimeProviderService;
      _seafarerService = seafarerService;
      _syncService = syncService;
      _appCenterReporterService = appCenterReporterService;
      _analyticsService = analyticsService;
    }

    #endregion

    #region Methods

    public async Task Init()
    {
      Seafarer seafarer = _seafarerService.GetSeafarer();

      // A seafarer with any assignment that starts after now cannot join here; the early return
      // leaves the date, vessel and rank lists unset.
      SeafarerWorkHistory nextSeaService = seafarer.WorkHistories.FirstOrDefault(wh => wh.ActiveFrom > _dateTimeProviderService.DateNow);
      if (nextSeaService != null)
      {
        UpcomingSeaServiceText = $"Your next Sea Service Assignment is scheduled to start on {nextSeaService.ActiveFrom.DisplayDayMonth()}";
        IsUpcomingSeaServiceVisible = true;

        return;
      }

      IsUpcomingSeaServiceVisible = false;
      DisclaimerText = "Use this section to rejoin a vessel so that you can start to log new hours of work and rest.";

      // An assignment that began before now and ends later than two days ago moves the earliest
      // selectable date to its end.
      SeafarerWorkHistory lastSeaService = seafarer.WorkHistories.FirstOrDefault(wh => wh.ActiveFrom < _dateTimeProviderService.DateNow && wh.ActiveTo > _dateTimeProviderService.DateNow.AddDays(-2));

      DateTime minDateTime = lastSeaService?.ActiveTo ?? _dateTimeProviderService.DateNow.AddDays(-2);
      TimeSpan minOffsetDate = minDateTime - _dateTimeProviderService.DateNow;

      // With no such assignment, minDateTime is two days ago, so the start offset is -2 and the
      // count is 14, giving dates from two days ago to eleven days ahead. If the assignment ends
      // in 3 days, the offsets run from 3 to 11. TimeSpan.Days truncates partial days.
      TimeSpan maxOffsetDate = _dateTimeProviderService.DateNow.AddDays(12) - minDateTime;
      DatesPicker = Enumerable.Range(minOffsetDate.Days, maxOffsetDate.Days).Select(i => _dateTimeProviderService.DateNow.AddDays(i)).ToList();
      OnPropertyChanged(nameof(DatesPicker));
      // Each entry's Date is compared with DateNow itself, so today's entry is picked only when
      // DateNow has no time of day and today is in range; otherwise SelectedDate takes the default
      // DateTime.
      SelectedDate = DatesPicker.FirstOrDefault(d => d.Date == _dateTimeProviderService.DateNow);

      List<Vessel> vesselsList = await _syncService.GetVessels();
      // Ranks are fetched one vessel at a time; a vessel with no Id makes .Value throw, and the
      // exception leaves Init.
      foreach (Vessel vessel in vesselsList)
      {
        List<Rank> ranksList = await _syncService.GetRanks(vessel.Id!.Value);
        _ranksByVessel.Add(vessel, ranksList);
      }

      VesselsPicker = _ranksByVessel.Keys.ToList();

      // LastOrDefault takes the last matching assignment in list order, not the one with the
      // latest end date.
      SeafarerWorkHistory lastSeaServiceHistory = seafarer.WorkHistories.LastOrDefault(wh => wh.ActiveTo <= _dateTimeProviderService.DateNow);
      // Setting SelectedVessel runs its setter, which loads the ranks and picks a rank; with an
      // empty vessel list this sets null and raises the error alert.
      SelectedVessel = VesselsPicker.FirstOrDefault(v => v.Id == lastSeaServiceHistory?.PlaceOfWorkId) ?? VesselsPicker.FirstOrDefault();
    }

    #endregion

    #region Properties

    public bool IsUpcomingSeaServiceVisible
    {
      get => _isUpcomingSeaServiceVisible;
      private set => SetProperty(ref _isUpcomingSeaServiceVisible, value);
    }

    public string UpcomingSeaServiceText
    {
      get => _upcomingSeaServiceText;
      private set => SetProperty(ref _upcomingSeaServiceText, value);
    }

    public string UpcomingSeaServiceDescription => "Please contact your Crew Manager if you need to onboard before that date.";

    public string DisclaimerText
    {
      get => _disclaimerText;
      private set => SetProperty(ref _disclaimerText, value);
    }

    public string DatePickerText => "Onboarding Date:";

    public List<DateTime> DatesPicker { get; private set; }

    public DateTime SelectedDate
    {
      get => _selectedDate;
      set => SetProperty(ref _selectedDate, value);
    }

    public string VesselText => "Vessel:";

    public List<Vessel> VesselsPicker
    {
      get => _vesselsPicker;
      set => SetProperty(ref _vesselsPicker, value);
    }

    public Vessel SelectedVessel
    {
      get => _selectedVessel;
      set
      {
        SetProperty(ref _selectedVessel, value);

        // Ranks come from the cache that Init fills; the rank matching the last finished
        // assignment is preferred, otherwise the vessel's first rank is used.
        if (_selectedVessel?.Id != null)
        {
          RanksPicker = _ranksByVessel[_selectedVessel];

          SeafarerWorkHistory lastSeaService = _seafarerService.GetSeafarer().WorkHistories.LastOrDefault(wh => wh.ActiveTo <= _dateTimeProviderService.DateNow);
          SelectedRank = RanksPicker.FirstOrDefault(v => v.Id == lastSeaService?.RankId) ?? RanksPicker.FirstOrDefault();
        }

        // The alert is not awaited, so the setter returns while the alert is shown.
        if (_selectedVessel?.Id == null || SelectedRank == null)
          _messagingService.DisplayAlert("Join Vessel Error", "There has been an error processing your onboard request. Make sure you are online and try again or contact support if the error persists.", "Close");
      }
    }

    public string RankText => "Rank:";

    public List<Rank> RanksPicker
    {
      get => _ranksPicker;
      set => SetProperty(ref _ranksPicker, value);
    }

    public Rank SelectedRank
    {
      get => _selectedRank;
      set => SetProperty(ref _selectedRank, value);
    }

    public string OnboardButtonText => "Join Vessel";

    public string OnboardRequestProcessedText1 => "Your onboarding request is currently being processed. You should receive a confrimation message shortly.";
    public string OnboardRequestProcessedText2 => "Click on Refresh if you have not received a confirmation after a few seconds.";
    public string RefreshButtonText => "Refresh";

    public bool IsOnboardRequestProcessed
    {
      get => _isOnboardRequestProcessed;
      private set => SetProperty(ref _isOnboardRequestProcessed, value);
    }

    public ICommand OnboardCommand => _onboardCommand ??= new AnonymousCommand(async () => await OnOnboardCommand());

    public async Task OnOnboardCommand(bool isRetry = false)
    {
      try
      {
        string message = $"You will join the {SelectedVessel.Name} as a {SelectedRank.Name} from {SelectedDate.DisplayDayMonthYear()}?";
        // The retry path skips this confirmation because the user already agreed in the code-4
        // prompt.
        if (!isRetry && !await _messagingService.DisplayAlert("Join Vessel Request", message, "Join Vessel", "Cancel"))
          return;

        // A null SelectedVessel, SelectedRank or Id throws here or in the message above, and the
        // catch then shows the generic alert.
        MobileApiResponse response = await _syncService.RequestOnboard(SelectedDate, SelectedVessel.Id!.Value, SelectedRank.Id!.Value, false, isRetry);
        if (response.IsSuccess)
        {
          IsOnboardRequestProcessed = true;
        }
        else
        {
          // Error code 4 on a first attempt offers to force the join by calling this method again
          // with isRetry set; a failure on that retry only shows its message, so at most one retry
          // happens.
          if (!isRetry && response.ErrorCode == 4)
          {
            string errorMessage = response.ErrorMessage + " Do you want to join the vessel anyway?";
            if (await _messagingService.DisplayAlert("Join Vessel Error", errorMessage, "Join Vessel", "Cancel")) await OnOnboardCommand(true);
          }
          else
          {
            await _messagingService.DisplayAlert("Join Vessel Error", response.ErrorMessage, "Close");
          }
        }

        // This runs for each attempt, so a forced retry records two analytics events, the inner
        // one first.
        _analyticsService.JoinVessel(response.IsSuccess, SelectedVessel?.Name, SelectedRank?.Name);
      }
      catch (Exception e)
      {
        var additionalInfo = new List<string>
        {
          SelectedDate.ToString()
        };

        _appCenterReporterService.ReportException(e, additionalInfo);

        await _messagingService.DisplayAlert("Join Vessel Error", "There has been an error processing your onboard request. Make sure you are online and try again or contact support if the error persists.", "Close");
      }
    }

    public ICommand RefreshCommand => _refreshCommand ??= new AnonymousCommand(OnRefreshCommand);

    public void OnRefreshCommand()
    {
      _messagingService.NavigateToPage(this, "Login");
    }

    #endregion
  }
}
