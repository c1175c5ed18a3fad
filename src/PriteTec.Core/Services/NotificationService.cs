using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PriteTec.Core.Clients;
using PriteTec.Core.Helpers;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using PriteTec.Core.Repositories;
using PriteTec.Core.Repositories.DataObjects;

namespace PriteTec.Core.Services
{
	/// <summary>
	/// NotificationService is responsible for computing of important notifications
	/// </summary>
	public class NotificationService : INotificationService
	{
		/// <summary>
		/// Offsets in minutes, applied to the scheduled times below.
		/// </summary>
		private const int _notificationPossibleNC = 15;              // 15 minutes before a possible NC
		private const int _notificationStartOfSegment = 15;            // 15 minutes before a scheduled work segment start
		private const int _notificationEndOfSegmentAuto = 5;		 // 5 minutes after a scheduled work segment end

		private readonly IDateTimeProviderService _dateTimeProviderService;
		private readonly IAppCenterReporterService _appCenterReporterService;
		private readonly INotificationClient _notificationClient;
		private readonly ISettingsService _settingsService;
		private readonly ISeafarerService _seafarerService;
		private readonly IRepository<AppDataDataObject> _appDataRepository;

		private bool _canNotify;

		public NotificationService(IDateTimeProviderService dateTimeProviderService, ISettingsService settingsService,
			ISeafarerService seafarerService, IAppCenterReporterService appCenterReporterService,
			INotificationClient notificationClient, IRepository<AppDataDataObject> appDataRepository)
		{
			_dateTimeProviderService = dateTimeProviderService;
			_settingsService = settingsService;
			_seafarerService = seafarerService;
			_appCenterReporterService = appCenterReporterService;
			_notificationClient = notificationClient;
			_appDataRepository = appDataRepository;

			// A missing or unparsable stored value counts as true. Only a value that parses as
			// false, in any case, disables notifications.
			_canNotify = !bool.TryParse(_appDataRepository.Get(AppDataDataObject.CanNotifyKey)?.Value, out bool canNotify) || canNotify;
		}

		/// <summary>
		/// Gets or set whether the application can push notifications
		/// </summary>
		public bool CanNotify
		{
			get => _canNotify;
			set
			{
				// Persisting and rescheduling happen only when the value actually changes.
				if (_canNotify != value)
				{
					// set preference
					_canNotify = value;
					_appDataRepository.InsertOrUpdate(new AppDataDataObject {Key = AppDataDataObject.CanNotifyKey, Value = value.ToString()});

					// renotify
					RefreshNotifications();
				}
			}
		}

		/// <summary>
		/// From the latest timeline, it computes the important notifications
		/// </summary>
		/// <param name="timelines">List of timelines to compute from</param>
		/// <param name="openSegment">Timeline's open segment</param>
		/// <param name="calculatedPossibleNC">Timeline's estimated possible NC time</param>
		public void RecalculateNotifications(List<Timeline> timelines, OpenSegment openSegment, DateTime? calculatedPossibleNC)
		{
			try
			{
				// Ids restart at 1 on every calculation, so the previously scheduled ones must be
				// cancelled first.
				RemoveAllNotifications();

				//Compute notifications and save
				var notifications = CalculateNotifications(timelines, openSegment, calculatedPossibleNC);
				_appDataRepository.InsertOrUpdate(new AppDataDataObject
				{
					Key = AppDataDataObject.NotificationsKey, Value = JsonConvert.SerializeObject(notifications)
				});

				// Saved before showing, so RefreshNotifications and RemoveAllNotifications can
				// later cancel these exact ids.
				ShowNotifications(notifications);
			}
			catch (Exception ex)
			{
				_appCenterReporterService.ReportException(ex);
				// After a failure nothing should stay scheduled. A failure during that cleanup is
				// only reported.
				try
				{
					RemoveAllNotifications();
				}
				catch (Exception ex2)
				{
					_appCenterReporterService.ReportException(ex2);
				}
			}
		}

		/// <summary>
		/// Refreshes all notifications
		/// </summary>
		public void RefreshNotifications()
		{
			try
			{
				// The stored list is shown again unchanged, with no recalculation. When CanNotify
				// is false this only cancels, which is how turning the setting off removes pending
				// notifications.
				var notifications = GetAllNotifications();
				CancelNotifications(notifications);
				ShowNotifications(notifications);
			}
			catch (Exception ex)
			{
				_appCenterReporterService.ReportException(ex);
				try
				{
					RemoveAllNotifications();
				}
				catch (Exception ex2)
				{
					_appCenterReporterService.ReportException(ex2);
				}
			}
		}

		/// <summary>
		/// Ids are 1-based in insertion order. Two segments, each with a start and an end nudge,
		/// give ids 1 to 4, and a possible-NC nudge then gets 5.
		/// </summary>
		private List<Notification> CalculateNotifications(List<Timeline> timelines, OpenSegment openSegment, DateTime? calculatedPossibleNC)
		{
			var notifications = new List<Notification>();
			
			// get timeline to calculate
			if (_settingsService.LoggingMode == "Manual")
			{
				// In Manual mode the nudges follow the scheduled segments instead of the recorded
				// hours.
				timelines = timelines.Select(t => Timeline.Create(t.Date, _seafarerService.GetScheduledSegments(t.Date)))
					.ToList();
			}

			// to notify from
			var notifyFrom = _dateTimeProviderService.Now > openSegment.StartOnToday
				? _dateTimeProviderService.Now
				: openSegment.StartOnToday;

			// [**1. Work Nudges]
			foreach (var x in TimelineExtension.GetValidatedRecordedSegments(timelines.SelectMany(t => t.WorkSegments)
				.Where(x => x.EndDateTime > notifyFrom).ToList())
				.OrderBy(x => x.StartDateTime))
			{
				// [**1.1 starting nudge "ScheduledWorkStartingAt"] 15 minutes before normal work segment start

				// Context Data
				if (x.StartDateTime > notifyFrom)
				{
					// The backslash escapes the colon so it stays literal whatever the culture's
					// time separator is.
					var title = string.Format("{0} {1:HH\\:mm}", "Scheduled Work starting at", x.StartDateTime);
					var body = "Open Nautora Watchkeeper 4 to update your hours";

					// A segment starting at 08:00 is nudged at 07:45.
					var notificationScheduledOn = x.StartDateTime.AddMinutes(-_notificationStartOfSegment);
					int notificationId = notifications.Count() + 1;

					// add notification
					notifications.Add(new Notification(notificationId, scheduledOn: notificationScheduledOn, title: title, body: body));
				}

				// [**1.2 ending nudge "ScheduledWorkEndedAt"] 5 minutes after normal work segment end
				if (x.EndDateTime < timelines.Last().Date.AddDays(1))
				{
					// Context Data
					var title = string.Format("{0} {1:HH\\:mm}", "Scheduled Work ended at", x.EndDateTime);
					// The end nudge is added only for segments ending before the day after the
					// last timeline.
					var body = "Open Nautora Watchkeeper 4 to update your hours";

					// A segment ending at 12:00 is nudged at 12:05.
					var notificationScheduledOn = x.EndDateTime.AddMinutes(_notificationEndOfSegmentAuto);
					int notificationId = notifications.Count() + 1;

					// add notification
					notifications.Add(new Notification(notificationId, scheduledOn: notificationScheduledOn, title: title, body: body));
				}
			}

			// [**2. Possible NC Nudge]
			if (!timelines.First(t => t.Date == _dateTimeProviderService.DateNow).NCs.Any(nc =>
				nc.StartDateTime <= _dateTimeProviderService.Now && nc.EndDateTime >= _dateTimeProviderService.Now) &&
				openSegment.WorkType == WorkType.Work && calculatedPossibleNC < openSegment.End)
			{
				// Context Data
				var title = string.Format("Possible NC at {0}", calculatedPossibleNC.Value.ToString("HH\\:mm"));
				// Reached only when no NC covers "now", the open segment is Work, and
				// calculatedPossibleNC is set and before the segment end; a null value fails the
				// comparison. First throws when there is no timeline for today, and the caller
				// then removes every notification.
				var body = "Consider resting and register your hours in Nautora Watchkeeper 4";

				// A possible NC at 14:30 is nudged at 14:15.
				var notificationScheduledOn = calculatedPossibleNC.Value.AddMinutes(-_notificationPossibleNC);
				int notificationId = notifications.Count() + 1;

				// add notification
				notifications.Add(new Notification(notificationId, scheduledOn: notificationScheduledOn, title: title, body: body));
			}

			return notifications;
		}

		/// <summary>
		/// Get all notifications that are computed
		/// </summary>
		public List<Notification> GetAllNotifications()
		{
			// A missing or empty stored value yields an empty list.
			var notificationsData = _appDataRepository.Get(AppDataDataObject.NotificationsKey);
			var notifications = new List<Notification>();
			if (!string.IsNullOrEmpty(notificationsData?.Value))
			{
				notifications = JsonConvert.DeserializeObject<List<Notification>>(notificationsData.Value);
			}

			return notifications;
		}

		/// <summary>
		/// Remove all notifications
		/// </summary>
		public void RemoveAllNotifications()
		{
			var notifications = GetAllNotifications();
			CancelNotifications(notifications);
			// The stored ids are the only record of what was scheduled, so they are cancelled
			// before the key is removed.
			_appDataRepository.Remove(key: AppDataDataObject.NotificationsKey);
		}

		private void ShowNotifications(List<Notification> notifications)
		{
			// Only when app preference is eneabled and setting of the personal device notification is on
			if (CanNotify)
			{
				foreach (var notification in notifications)
				{
					_notificationClient.Show(notification.Title, notification.Body, notification.Id, notification.ScheduledOn);
				}
			}
		}

		private void CancelNotifications(List<Notification> notifications)
		{
			foreach (var notification in notifications)
			{
				_notificationClient.Cancel(notification.Id);
			}
		}
	}
}
