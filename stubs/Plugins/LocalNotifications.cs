// Stand-in for the local-notifications plugin (Plugin.LocalNotifications): keeps what is scheduled and prints it.
using System;
using System.Collections.Concurrent;

namespace Plugin.LocalNotifications
{
    public class ScheduledNotification
    {
        public string Title { get; set; }

        public string Body { get; set; }

        public DateTime NotifyTime { get; set; }
    }

    public class LocalNotificationsImplementation
    {
        public ConcurrentDictionary<int, ScheduledNotification> Scheduled { get; } = new ConcurrentDictionary<int, ScheduledNotification>();

        public void Show(string title, string body, int id, DateTime notifyTime)
        {
            Scheduled[id] = new ScheduledNotification { Title = title, Body = body, NotifyTime = notifyTime };
            Console.WriteLine($"Notification {id} at {notifyTime:u}: {title} - {body}");
        }

        public void Cancel(int id)
        {
            if (Scheduled.TryRemove(id, out _))
                Console.WriteLine($"Notification {id} cancelled");
        }
    }

    public static class CrossLocalNotifications
    {
        public static LocalNotificationsImplementation Current { get; } = new LocalNotificationsImplementation();
    }
}
