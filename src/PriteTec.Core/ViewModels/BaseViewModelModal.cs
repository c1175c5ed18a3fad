using MvvmHelpers;
using PriteTec.Core.Commands;
using PriteTec.Core.Services;
using System.Windows.Input;

namespace PriteTec.Core.ViewModels
{
    /// <summary>
    /// Base view model. Inherit from this class to show a navigation bar.
    /// </summary>
    public class BaseViewModelModal : BaseViewModel
    {
        /// <summary>
        /// Stored without a null check. In this class it is used only by the back command.
        /// </summary>
        protected internal readonly IMessagingService _messagingService;

        /// <summary>
        /// Gets a value indicating whether the back button is visible.
        /// </summary>
        public virtual bool BackButtonVisible { get; } = true;

        /// <summary>
        /// Gets or sets a value indicating the text of the back button.
        /// </summary>
        public virtual string BackButtonText { get; } = "Back";

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseViewModelModal"/> class.
        /// </summary>
        /// <param name="messagingService">Messaging service.</param>
        public BaseViewModelModal(
            IMessagingService messagingService)
        {
            _messagingService = messagingService;
        }

        /// <summary>
        /// Back command.
        /// </summary>
        protected ICommand _backCommand;

        /// <summary>
        /// Gets the back command.
        /// </summary>
        public virtual ICommand BackCommand =>
            _backCommand ??
            (_backCommand = new AnonymousCommand(
                () =>
                {
                    // Pops the modal page that belongs to this view model. Subclasses can assign
                    // _backCommand before its first read, or override BackCommand, to replace this
                    // behaviour.
                    _messagingService.PopModalPage(this);
                }));
    }
}
