/*
 * Backs an error screen. Init shows the given message, or a generic prompt to log in again when it
 * is null or empty. The two commands, created once and cached, navigate through the messaging
 * service to the page registered as Logout or Login.
 */
using System.Windows.Input;
using MvvmHelpers;
using PriteTec.Core.Commands;
using PriteTec.Core.Services;

namespace PriteTec.Core.ViewModels
{
    /// <summary>
    /// Keeps its own messaging service field and passes nothing to the base constructor.
    /// </summary>
    public class ErrorViewModel : BaseViewModel
    {
        readonly IMessagingService _messagingService;

        public ErrorViewModel(IMessagingService messagingService)
        {
            _messagingService = messagingService;
        }

        string _errorMessage;
        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public void Init(string errorMessage)
        {
            ErrorMessage = !string.IsNullOrEmpty(errorMessage) ? errorMessage : "Looks like we're having some trouble, please login again.";
        }

        public string LogoutLabel => "Logout";

        ICommand _logoutCommand;
        public ICommand LogoutCommand => _logoutCommand ?? (_logoutCommand = new AnonymousCommand(() => _messagingService.NavigateToPage(this, "Logout")));

        public string CloseLabel => "Close";

        ICommand _closeCommand;
        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new AnonymousCommand(() => _messagingService.NavigateToPage(this, "Login")));
    }
}
