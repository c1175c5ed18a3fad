/*
 * Builds the upcoming-events list by sorting all notifications by scheduled time and grouping them
 * under one header per display date. GroupedUpcomingEventsModel is one such group: the
 * notifications of a single day plus its date label. Init must run before the view reads the
 * items, because it creates the list and raises the change notices itself.
 */
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Services;
using System.Collections.Generic;
using System.Linq;

namespace PriteTec.Core.ViewModels
{
    public class GroupedUpcomingEventsModel : System.Collections.ObjectModel.ObservableCollection<Notification>
    {
        public string Date { get; set; }
    }

    public class UpcomingEventsViewModel : BaseViewModelModal
    {
        private readonly INotificationService _notificationService;


        public UpcomingEventsViewModel(
            IMessagingService messagingService,
            INotificationService notificationService) : base(messagingService)
        {
            _notificationService = notificationService;
        }

        public List<GroupedUpcomingEventsModel> UpcomingEventsItems { get; private set; }
        public bool IsUpcomingEventsListEmpty { get; set; }
        public string UpcomingEventsListEmptyMessage => "No upcoming events.";

        public void Init()
        {
            List<Notification> notifications = _notificationService.GetAllNotifications();
            UpcomingEventsItems = new List<GroupedUpcomingEventsModel>();
            // When notifications are disabled the list stays empty even if notifications exist,
            // and the empty flag is set.
            if (_notificationService.CanNotify && notifications.Any())
            {
                foreach (Notification notification in notifications.OrderBy(n => n.ScheduledOn))
                {
                    // Groups are matched by their formatted date string. Sorting first keeps both
                    // the groups and the items within each group in time order.
                    var existingGroup = UpcomingEventsItems
                        .FirstOrDefault(x => x.Date == notification.ScheduledOn.Date.DisplayFullDayMonth());

                    if (existingGroup != null)
                    {
                        existingGroup.Add(notification);
                        continue;
                    }

                    var group = new GroupedUpcomingEventsModel()
                    {
                        Date = notification.ScheduledOn.Date.DisplayFullDayMonth()
                    };
                    group.Add(notification);
                    UpcomingEventsItems.Add(group);
                }
            }
            else
            {
                IsUpcomingEventsListEmpty = true;
            }

            // UpcomingEventsItems has a plain private setter, so the view only learns of the new
            // list through these explicit notices.
            OnPropertyChanged(nameof(UpcomingEventsItems));
            OnPropertyChanged(nameof(IsUpcomingEventsListEmpty));
        }
    }
}
