/*
 * Forwards showing and cancelling local notifications to the cross-platform local notifications
 * plugin. The caller's id is passed through unchanged, so a later Cancel with the same id targets
 * the notification that Show scheduled.
 */
using PriteTec.Core.Models.DataModels;
using System;

namespace PriteTec.Core.Clients
{
    public class CrossLocalNotificationsClient : INotificationClient
    {
        public void Show(string title, string body, int id, DateTime scheduledOn)
        {
            Plugin.LocalNotifications.CrossLocalNotifications.Current.Show(title, body, id, scheduledOn);
        }

        public void Cancel(int id)
        {
            Plugin.LocalNotifications.CrossLocalNotifications.Current.Cancel(id);
        }
    }
}
