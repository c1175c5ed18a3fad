/*
 * Immutable description of one scheduled notification: its id, the DateTime it is scheduled for,
 * its title and its body, all set by the constructor.
 */
using PriteTec.Core.Models.Constants;
using System;

namespace PriteTec.Core.Models.DataModels
{
    public class Notification
    {
        public int Id { get; private set; }

        public DateTime ScheduledOn { get; private set; }

        public string Title { get; private set; }

        public string Body { get; private set; }

        public Notification(int id, DateTime scheduledOn, string title, string body)
        {
            Id = id;
            ScheduledOn = scheduledOn;
            Title = title;
            Body = body;
        }
    }
}
