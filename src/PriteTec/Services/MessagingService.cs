/*
 * Keeps track of the current page and asks the UI to switch pages by sending a "Show Page" message
 * through MessagingCenter, logging each navigation and modal push to analytics. A modal push
 * remembers the page it covers so that a pop can restore it. Alerts are shown on the page passed
 * to SetMainPage, which has to be set before either DisplayAlert overload is called.
 */
using Xamarin.Forms;
using System.Threading.Tasks;
using PriteTec.Core.Services;

namespace PriteTec.Services
{
    public class MessagingService : IMessagingService
    {
        readonly IAnalyticsService _analyticsService;
        Page _mainPage;
        string _previousPage;

        public string CurrentPage { get; private set; }

        public MessagingService(IAnalyticsService analyticsService)
        {
            _analyticsService = analyticsService;
        }

        public void NavigateToPage(object sender, string page)
        {
            // Choosing the page already shown sends no message; it only closes the master-detail
            // menu.
            if (CurrentPage == page)
            {
                if (Application.Current.MainPage is MasterDetailPage)
                {
                    (Application.Current.MainPage as MasterDetailPage).IsPresented = false;
                }
                return;
            }
            else
            {
                // "Default" is recorded as "Today", but analytics and the message still get
                // "Default".
                CurrentPage = page == "Default" ? "Today" : page;

                _analyticsService.PageLoad(page);

                MessagingCenter.Send(sender, "Show Page", page);
            }
        }

        public void PushModalPage(object sender, string page)
        {
            // Only one previous page is kept, so a second push overwrites it.
            _previousPage = CurrentPage;
            CurrentPage = page;

            _analyticsService.PageLoad(page);

            MessagingCenter.Send(sender, "Show Page", page);
        }

        public void PopModalPage(object sender)
        {
            CurrentPage = _previousPage;
            // A pop sends a fixed "Show Previous Page" request instead of a page name, and it logs
            // nothing to analytics.
            MessagingCenter.Send(sender, "Show Page", "Show Previous Page");
        }

        public void ReloadCurrentPage(object sender)
        {
            // CurrentPage stays null until the first navigation, so nothing is sent before then.
            if (!string.IsNullOrEmpty(CurrentPage))
            {
                MessagingCenter.Send(sender, "Show Page", CurrentPage);
            }
        }

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return _mainPage.DisplayAlert(title, message, accept, cancel);
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return _mainPage.DisplayAlert(title, message, cancel);
        }
        public void SetMainPage(Page masterDetail)
        {
            _mainPage = masterDetail;
        }
    }
}
