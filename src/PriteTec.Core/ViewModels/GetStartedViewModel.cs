/*
 * Drives an onboarding carousel: it supplies eight slides, tracks the shown position, and on skip
 * sends analytics and then navigates away. Slide image paths get a platform prefix that the
 * constructor fixes. Every Position set bumps a pages-viewed counter, and reaching the last slide
 * swaps the button caption. SkipCommand reports that counter with the app version before leaving
 * for the "Default" page.
 */
using System.Collections.Generic;
using System.Windows.Input;
using PriteTec.Core.Commands;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Services;
using Xamarin.Essentials;

namespace PriteTec.Core.ViewModels
{
  public class GetStartedViewModel : MvvmHelpers.BaseViewModel
  {
    private readonly IMessagingService _messagingService;
    private readonly IAnalyticsService _analyticsService;
    private readonly IPackageService _packageService;

    /// <summary>
    /// Folder prefix for slide images on platforms other than Android; on Android the bare file
    /// names are used.
    /// </summary>
    private const string _iosDirectory = "GetStarted/";
    private const string _easyHourLogging = "easy_hour_logging.png";
    private const string _todayScreen = "today_screen.png";
    private const string _liveComplianceTracking = "live_compliance_tracking.png";
    private const string _notification = "notification.png";
    private const string _editHistoricalHours = "edit_historical_hours.png";
    private const string _useTheDashboard = "use_the_dashboard.png";
    private const string _generateTimesheets = "generate_timesheets.png";
    private const string _helpScreen = "help_screen.png";

    private readonly string _imageResourceDirectory;

    /// <summary>
    /// Counts Position assignments, not distinct slides: the constructor's Position = 0 already
    /// makes it 1, and each move back and forth adds one more.
    /// </summary>
    private int _pagesViewed;
    private int _position;
    ICommand _skipCommand;
    private string _skipText = "SKIP";

    public GetStartedViewModel(IMessagingService messagingService,
      IPackageService packageService,
      IAnalyticsService analyticsService)
    {
      _messagingService = messagingService;
      _packageService = packageService;
      _analyticsService = analyticsService;

      // This must be set before any CarouselViews read, because every Image is built from it; on
      // iOS the second slide's image is "GetStarted/today_screen.png", and on Android it is
      // "today_screen.png".
      _imageResourceDirectory = DeviceInfo.Platform == DevicePlatform.Android
        ? ""
        : _iosDirectory;
      Position = 0;
    }

    public string PageTitle => "GET STARTED";

    /// <summary>
    /// A new list is built on every get, so Position's check against Count creates all eight slides
    /// each time; with eight slides the last index is 7.
    /// </summary>
    public List<Carousel> CarouselViews =>
      new List<Carousel>
      {
        new Carousel
        {
          Title = "Welcome to ISF Watchkeeper 4!",
          Description = "Easy Hour Logging",
          Image = _imageResourceDirectory + _easyHourLogging
        },
        new Carousel
        {
          Title = "Today Screen",
          Description = "Log your hours for today as you work. See your current compliance status in real time",
          Image = _imageResourceDirectory + _todayScreen
        },
        new Carousel
        {
          Title = "Today Screen",
          Description = "Live compliance tracking lets you know how long you can work for, or how long you need to rest!",
          Image = _imageResourceDirectory + _liveComplianceTracking
        },
        new Carousel
        {
          Title = "Alerts",
          Description = "Look out for notifications on your device!",
          Image = _imageResourceDirectory + _notification
        },
        new Carousel
        {
          Title = "Time Entry Screen",
          Description = "Edit your historical hours. If you need to change previous days, no problem. Easily edit hours by tapping the vertically scrollable timebar.",
          Image = _imageResourceDirectory + _editHistoricalHours
        },
        new Carousel
        {
          Title = "Dashboard Screen",
          Description = "Use the Dashboard to check your hours and compliance status over the last 2 weeks",
          Image = _imageResourceDirectory + _useTheDashboard
        },
        new Carousel
        {
          Title = "Timesheets Screen",
          Description = "Generate and View your timesheets on your phone. Electronically sign your timesheets",
          Image = _imageResourceDirectory + _generateTimesheets
        },
        new Carousel
        {
          Title = "Where To Find Help",
          Description = "Explore our Help guide from the main menu",
          Image = _imageResourceDirectory + _helpScreen
        }
      };

    public int Position
    {
      get => _position;
      set
      {
        SetProperty(ref _position, value);
        // With eight slides this fires at Position 7; nothing in this class sets the caption back
        // to SKIP when the user moves to an earlier slide.
        if (_position == CarouselViews.Count - 1)
        {
          SkipText = "START USING ISF WATCHKEEPER 4";
        }

        // Incremented even when the value equals the current position, since SetProperty's result
        // is ignored.
        _pagesViewed++;
      }
    }

    public string SkipText
    {
      get => _skipText;
      set => SetProperty(ref _skipText, value);
    }

    /// <summary>
    /// Created on first read and reused; analytics is sent before navigation and carries the count
    /// accumulated up to the skip.
    /// </summary>
    public ICommand SkipCommand => _skipCommand ??= new AnonymousCommand(() =>
    {
      _analyticsService.GetStarted(_packageService.AppVersion, _pagesViewed);
      _messagingService.NavigateToPage(this, "Default");
    });

    public string SkipActionAutomationId => "SkipAction";
  }
}
