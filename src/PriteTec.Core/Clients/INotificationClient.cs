/*
 * Schedules a notification under an integer id and cancels it by that id, so a caller must keep
 * the id to cancel.
 */
using System;

namespace PriteTec.Core.Clients
{
    public interface INotificationClient
    {
        #region Methods

        void Show(string title, string body, int id, DateTime scheduledOn);
        void Cancel(int id);

        #endregion Methods
    }
}
