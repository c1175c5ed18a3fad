/*
 * Page navigation and alert dialogs; each navigation call passes its sender object.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace PriteTec.Core.Services
{
    public interface IMessagingService
    {
        void NavigateToPage(object sender, string page);
        void PushModalPage(object sender, string page);
        void PopModalPage(object sender);
        void ReloadCurrentPage(object sender);
        string CurrentPage { get; }

        /// <summary>
        /// This overload returns a bool for the accept or cancel choice; the one below only awaits
        /// dismissal.
        /// </summary>
        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);

        Task DisplayAlert(string title, string message, string cancel);
    }
}
