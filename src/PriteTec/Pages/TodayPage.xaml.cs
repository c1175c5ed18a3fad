/*
 * Shows the today view, bound to a view model from the app's locator. Each appearance loads it
 * with resource colours, swaps the loading view for the content and, if a segment is open by then,
 * starts a once-a-second refresh.
 */
using System;
using System.Collections.Generic;
using PriteTec.Core.ViewModels;
using PriteTec.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriteTec.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TodayPage : ContentPage
    {
        private readonly TodayViewModel _vm;
        private object _timerToken;

        public TodayPage()
        {
            InitializeComponent();

            LoadedContentView.IsVisible = false;
            LoadingContentView.IsVisible = true;

            _vm = App.LocateInstance<TodayViewModel>();

            BindingContext = _vm;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Keys are what the view model receives; Blue and LightGray read the DarkBlue and
            // Gray200 resources.
            var colors = new Dictionary<string, System.Drawing.Color>
            {
                { "Red", ResourcesManager.GetColorValue("Red") },
                { "Green", ResourcesManager.GetColorValue("Green") },
                { "Orange", ResourcesManager.GetColorValue("Orange") },
                { "Blue", ResourcesManager.GetColorValue("DarkBlue") },
                { "LightGray", ResourcesManager.GetColorValue("Gray200") }
            };

            await _vm.Init(colors);

            LoadedContentView.IsVisible = true;
            LoadingContentView.IsVisible = false;

            // The running time and the live compliance check tick once a second while the page is shown.
            if (_vm.OpenSegment != null)
            {
                // A fresh object per appearance marks which timer is current; OnDisappearing
                // clears it and a later appearance replaces it.
                var token = _timerToken = new object();
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    // Returning false ends the Device timer, so a stale timer stops at its next
                    // tick.
                    if (token != _timerToken)
                        return false;
                    _ = _vm.RefreshAnimation();
                    return true;
                });
            }
        }

        protected override void OnDisappearing()
        {
            _timerToken = null;
            base.OnDisappearing();
        }
    }
}
