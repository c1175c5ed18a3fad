/*
 * Drives a two-page introduction carousel with a skip button. Moving between pages sets Position,
 * which counts each assignment and swaps the skip label on the last page. The skip command reports
 * the app version and that count to analytics, then navigates to the "Default" page. Image paths
 * get a folder prefix on every platform except Android.
 */
using PriteTec.Core.Commands;
using PriteTec.Core.Models.DisplayModels;
using PriteTec.Core.Services;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Essentials;

namespace PriteTec.Core.ViewModels
{
    public class WhatIsNewViewModel : MvvmHelpers.BaseViewModel
    {
        private readonly IMessagingService _messagingService;
        private readonly IAnalyticsService _analyticsService;
        private readonly IPackageService _packageService;
        private ICommand _skipCommand;

        private const string _iosDirectory = "WhatIsNew/";
        private const string _joinVessel = "join_vessel.png";
        private const string _departVessel = "depart_vessel.png";
        private readonly string _imageResourceDirectory;

        private string _skipText = "SKIP";
        private int _pagesViewed;
        private int _position;

        public WhatIsNewViewModel(
            IMessagingService messagingService,
            IPackageService packageService,
            IAnalyticsService analyticsService)
        {
            _messagingService = messagingService;
            _packageService = packageService;
            _analyticsService = analyticsService;
            Position = 0;
            // Android gets a bare file name, while every other platform gets the "WhatIsNew/"
            // prefix.
            _imageResourceDirectory = DeviceInfo.Platform == DevicePlatform.Android ? "" : _iosDirectory;
        }

        public string PageTitle => "WHAT'S NEW?";

        /// <summary>
        /// The property is expression-bodied, so each read builds a new list, always with the same
        /// two pages in the same order.
        /// </summary>
        public List<Carousel> CarouselViews => new List<Carousel>()
        {
            new Carousel()
            {
                Title = "Depart Vessel",
                Description = "Use this interface if you need to depart the vessel and finish your active sea service at any time.",
                Image = _imageResourceDirectory + _departVessel
            },
            new Carousel()
            {
                Title = "Join Vessel",
                Description = "Use this interface to join the vessel at any time when offboard.",
                Image = _imageResourceDirectory + _joinVessel
            }
        };

        public int Position
        {
            get => _position;
            set
            {
                SetProperty(ref _position, value);
                // With two pages the last index is 1. Once it is reached the label stays changed,
                // since nothing sets it back.
                if (_position == CarouselViews.Count - 1)
                {
                    SkipText = "START USING DALDELOR WATCHKEEPER 4";
                }
                // Counts every assignment, including the constructor's Position = 0, so the value
                // reported to analytics is the number of position changes rather than the number
                // of distinct pages seen.
                _pagesViewed++;
            }
        }

        public string SkipText
        {
            get => _skipText;
            set => SetProperty(ref _skipText, value);
        }

        public ICommand SkipCommand => _skipCommand ??= new AnonymousCommand(() =>
        {
            _analyticsService.WhatIsNew(_packageService.AppVersion, _pagesViewed);
            _messagingService.NavigateToPage(this, "Default");
        });
    }
}
