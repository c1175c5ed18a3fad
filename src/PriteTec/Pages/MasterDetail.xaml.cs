/*
 * Builds the root menu-and-detail page, starting detail on a TodayPage navigation stack and
 * registering itself as main page. Opening the menu asks the current detail page's binding
 * context, if it is an IClosePage, whether it may close, and hides the menu if it refuses.
 * Realtime messages are forwarded to the update service.
 */
using System;
using System.Threading.Tasks;
using PriteTec.Core;
using PriteTec.Core.Clients;
using PriteTec.Core.Services;
using PriteTec.Core.ViewModels;
using PriteTec.Services;
using Device = Xamarin.Forms.Device;
using MasterDetailPage = Xamarin.Forms.MasterDetailPage;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Page = Xamarin.Forms.Page;

namespace PriteTec.Pages
{
	public partial class MasterDetail
	{
        /// <summary>
        /// Static so the static message handler can reach it; each new MasterDetail replaces it.
        /// </summary>
        private static IUpdateService _updateService;

		public MasterDetail()
		{
			InitializeComponent();

			Detail = new NavigationPage(new TodayPage());

			//Set the root page via the messaging service.
            ((MessagingService)App.LocateInstance<IMessagingService>()).SetMainPage(this);
            IsPresentedChanged += OnIsPresentChanged;
            _updateService = App.LocateInstance<IUpdateService>();
            IRealtimeClient realtimeClient = App.LocateInstance<IRealtimeClient>();
            // Removing first keeps the static handler attached only once when the page is
            // constructed again.
            realtimeClient.MessageReceived -= OnMessageReceived;
            realtimeClient.MessageReceived += OnMessageReceived;
        }

        async void OnIsPresentChanged(object sender, EventArgs args)
        {
            if (!IsPresented)
            {
                return;
            }
            if (!await CurrentPageClosing(sender as MasterDetailPage))
            {
                IsPresented = false;
            }
        }

        private static async Task<bool> CurrentPageClosing(MasterDetailPage masterDetailPage)
        {
            // A binding context that is not an IClosePage counts as closable, so OnClosing is
            // awaited only for pages that implement it.
            return !((masterDetailPage.Detail as NavigationPage).CurrentPage.BindingContext is IClosePage closePage) || await closePage.OnClosing();
        }
        
        private static void OnMessageReceived(string type, object data)
        {
            _updateService.ProcessInboundMessages(type, data);
        }
    }
}
