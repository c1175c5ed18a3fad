/*
 * Sends outbound messages through the realtime client and keeps any that cannot be sent in a
 * persistent outbound queue, ordered by timestamp and deduplicated by type and hash. Connection
 * events from both the connectivity and realtime clients go to OnConnectionChanged, which either
 * starts the realtime client or fetches history and drains the queue. A drain sends one message at
 * a time: PublishAll marks the shared PublishStatus as busy, PublishNext sends the oldest queued
 * message, and OnPublishAllResult removes it and calls PublishNext again, with the PublishResult
 * event carrying each result back. Automatic sending stays off until PublishOnStart has run. The
 * last successful sync time is saved in the app-data repository, and failures are reported with
 * their details as attachments.
 */
using IO.Ably;
using Newtonsoft.Json;
using PriteTec.Core.Clients;
using PriteTec.Core.Exceptions;
using PriteTec.Core.Helpers.Repository;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Repositories;
using PriteTec.Core.Repositories.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PriteTec.Core.Services
{
    public class RealtimeService : IRealtimeService
    {
        private readonly IAccountService _accountService;

        private readonly IPackageService _packageService;

        private readonly IDateTimeProviderService _dateTimeProviderService;

        private readonly IAppCenterReporterService _appCenterReporterService;

        private readonly IRealtimeClient _realtimeClient;

        private readonly IConnectivityClient _connectivityClient;

        private readonly IRepository<AppDataDataObject> _appDataRepository;

        private readonly IRepository<OutboundMessageDataObject> _outboundMessageRepository;

        /// <summary>
        /// Set by Start and passed to the realtime client as its identity.
        /// </summary>
        private string _authenticationId;

        private readonly Uri _ablyAuthUri;

        /// <summary>
        /// Construction time in UTC, handed to the realtime client on every Start.
        /// </summary>
        private readonly DateTimeOffset _start;

        /// <summary>
        /// False until PublishOnStart finishes; while false, Publish only queues messages and
        /// automatic drains are skipped.
        /// </summary>
        private bool _canAutoPublishMessages;

        /// <summary>
        /// Time of the most recent message sent during a drain, used as the sync time when a later
        /// message in the drain fails.
        /// </summary>
        private DateTimeOffset? _lastPublishAllSuccess;

        /// <summary>
        /// IsPublishing stops a second drain from starting while one is still in progress.
        /// </summary>
        public PublishStatus PublishStatus { get; private set; } = new PublishStatus
        {
            IsPublishing = false
        };

        public event ConnectionChangedDelegate ConnectionChanged;

        public event OutboundMessagesSentDelegate OutboundMessagesSent;

        public event MessageReceivedDelegate MessageReceived;

        public RealtimeService(
            IAccountService accountService,
            IPackageService packageService,
            IDateTimeProviderService dateTimeProviderService,
            IAppCenterReporterService appCenterReporterService,
            IRealtimeClient realtimeClient,
            IConnectivityClient connectivityClient,
            IRepository<AppDataDataObject> appDataRepository,
            IRepository<OutboundMessageDataObject> outboundMessageRepository)
        {
            _accountService = accountService;

            _packageService = packageService;

            _dateTimeProviderService = dateTimeProviderService;

            _appCenterReporterService = appCenterReporterService;

            _realtimeClient = realtimeClient;

            _connectivityClient = connectivityClient;

            _appDataRepository = appDataRepository;

            _outboundMessageRepository = outboundMessageRepository;

            // The Uri constructor throws unless AblyAuthUrl is an absolute URL, so the package
            // config must already be loaded.
            _ablyAuthUri = new Uri(_packageService.AblyAuthUrl);

            // Restores the persisted sync time; a missing or unparseable value leaves LastSyncedOn
            // null.
            if (DateTimeOffset.TryParse(_appDataRepository.Get(AppDataDataObject.LastSyncOnKey)?.Value, out var value))
            {
                LastSyncedOn = value;
            }

            _start = _dateTimeProviderService.UtcNow;

            _connectivityClient.InternetConnectionChanged -= OnConnectionChanged; // Unsubscribe first since the singleton service is created and then added as a provider
            _connectivityClient.InternetConnectionChanged += OnConnectionChanged;

            _realtimeClient.RealtimeConnectionChanged -= OnConnectionChanged; // Unsubscribe first since the singleton service is created and then added as a provider
            _realtimeClient.RealtimeConnectionChanged += OnConnectionChanged;
        }

        public bool HasInternetConnection => _connectivityClient.HasInternetConnection;

        public bool HasRealtimeConnection => _realtimeClient.HasRealtimeConnection;

        public DateTimeOffset? LastSyncedOn { get; private set; }

        protected void UpdateLastSyncOn(DateTimeOffset? value = null)
        {
            // Uses the current UTC time when no value is given.
            LastSyncedOn = value ?? _dateTimeProviderService.UtcNow;

            _appDataRepository.InsertOrUpdate(new AppDataDataObject
            {
                Key = AppDataDataObject.LastSyncOnKey,
                Value = LastSyncedOn?.ToString()
            });
        }

        public void ResetLastSyncOn()
        {
            LastSyncedOn = null;

            // Stores a null value, so the constructor's TryParse fails on the next run and
            // LastSyncedOn starts as null.
            _appDataRepository.InsertOrUpdate(new AppDataDataObject
                {
                    Key = AppDataDataObject.LastSyncOnKey,
                    Value = LastSyncedOn?.ToString()
                }
            );
        }

        public async Task Start()
        {
            try
            {
                // The client is started only when both the authentication id and the access token
                // are non-empty; any exception is reported and not rethrown.
                _authenticationId = await _accountService.GetAuthenticationId();

                var accessToken = await _accountService.GetAccessToken();

                if (!string.IsNullOrEmpty(_authenticationId) && !string.IsNullOrEmpty(accessToken))
                {
                    _realtimeClient.Start(
                        accessToken,
                        _ablyAuthUri,
                        _authenticationId,
                        _start
                    );
                }
            }
            catch (Exception exception)
            {
                ReportRealtimeException(nameof(Start), exception);
            }
        }

        public async Task PublishOnStart()
        {
            try
            {
                // With an empty queue there is nothing to flush, so automatic sending is enabled
                // at once.
                if (_outboundMessageRepository.Count() <= 0)
                {
                    _canAutoPublishMessages = true;

                    return;
                }

                // Makes up to five passes, each either starting a drain or waiting on the client;
                // for example, if no connection ever arrives, it waits five times and then enables
                // automatic sending anyway.
                var realtimeRetryCount = 5;

                while (!_canAutoPublishMessages && realtimeRetryCount > 0)
                {
                    if (_realtimeClient.HasStarted && HasRealtimeConnection)
                    {
                        // The flag must be set before PublishAll(true), which returns early while
                        // it is false; it also ends the loop after this pass.
                        _canAutoPublishMessages = true;

                        PublishAll(true);
                    }
                    else
                    {
                        await _realtimeClient.WaitOnPublishOnStart();
                    }

                    realtimeRetryCount--;
                }

                // Set on every path so that later publishes are not queued forever.
                _canAutoPublishMessages = true;
            }
            catch (Exception exception)
            {
                ReportRealtimeException(nameof(PublishOnStart), exception);
            }
        }

        public void Publish(OutboundMessage message)
        {
            try
            {
                // If any condition is unmet the message is queued, and listeners are still
                // notified so they can refresh the pending count.
                if (!HasInternetConnection ||
                    !_realtimeClient.HasStarted ||
                    !HasRealtimeConnection ||
                    !_canAutoPublishMessages)
                {
                    EnqueueOutboundMessage(message);

                    OutboundMessagesSent?.Invoke();

                    return;
                }

                // A message is sent directly only when the queue is empty; otherwise it joins the
                // queue behind older messages and a drain starts, which keeps the send order.
                if (_outboundMessageRepository.Count() <= 0)
                {
                    _realtimeClient.PublishResult -= OnPublishResult; // Unsubscribe first since the singleton service is created and then added as a provider
                    _realtimeClient.PublishResult += OnPublishResult;

                    _realtimeClient.Publish(message);
                }
                else
                {
                    EnqueueOutboundMessage(message);

                    PublishAll(true);
                }
            }
            catch (Exception exception)
            {
                ReportRealtimeException(nameof(Publish), exception);
            }
        }

        /// <summary>
        /// Handles the result of a single direct publish: success updates the sync time, and
        /// failure queues the message for a later drain and reports the error details. The handler
        /// then removes itself, so each subscription handles one result.
        /// </summary>
        public void OnPublishResult(bool success, ErrorInfo error, OutboundMessage message)
        {
            if (success)
            {
                UpdateLastSyncOn();

                OutboundMessagesSent?.Invoke();
            }
            else
            {
                EnqueueOutboundMessage(message);

                var attachments = new List<string>
                {
                    error?.Message,
                    error?.InnerException?.ToString(),
                    $"Now: {_dateTimeProviderService.Now}",
                    $"Failed Message: {(message != null ? JsonConvert.SerializeObject(message) : "")}", 
                    $"Remaining Messages: {_outboundMessageRepository.Count()}"
                };

                ReportException(nameof(OnPublishResult), attachments);
            }

            _realtimeClient.PublishResult -= OnPublishResult;
        }

        public void ManualPublish()
        {
            try
            {
                PublishAll(false);
            }
            catch (Exception exception)
            {
                ReportRealtimeException(nameof(ManualPublish), exception);
            }
        }

        public List<OutboundMessage> GetOutboundMessages()
        {
            // Ascending timestamp order makes PublishNext always take the oldest message first.
            return _outboundMessageRepository.GetAll().Select(m => m.ToRealtimeMessage()).OrderBy(x => x.TStamp).ToList();
        }

        public void DeleteOutboundMessage(OutboundMessage message)
        {
            _outboundMessageRepository.Remove(message.ToOutboundMessageDataObjectKey());
        }

        public void DeleteAllOutboundMessages()
        {
            _outboundMessageRepository.RemoveAll();
        }

        /// <summary>
        /// ManualPublish passes false and so skips only the automatic-sending gate; the connection
        /// and busy checks still apply.
        /// </summary>
        private void PublishAll(bool isAutoPublish)
        {
            if (!HasInternetConnection ||
                PublishStatus.IsPublishing ||
                !_realtimeClient.HasStarted ||
                !HasRealtimeConnection ||
                isAutoPublish && !_canAutoPublishMessages)
            {
                return;
            }

            PublishStatus.IsPublishing = true;

            // Records the queue size at the start of the drain for progress display.
            PublishStatus.TotalNumOfMessagesPublishing = _outboundMessageRepository.Count();

            PublishNext();
        }

        private void PublishNext()
        {
            // Removing the handler first keeps at most one subscription, because removing a
            // handler that is not subscribed does nothing.
            _realtimeClient.PublishResult -= OnPublishAllResult;

            var message = GetOutboundMessages().FirstOrDefault();

            if (message != null)
            {
                _realtimeClient.PublishResult += OnPublishAllResult;

                _realtimeClient.Publish(message);
            }
            else
            {
                // An empty queue ends the drain, so the sync time is updated and the busy state is
                // cleared.
                UpdateLastSyncOn();

                PublishStatus.IsPublishing = false;

                PublishStatus.TotalNumOfMessagesPublishing = 0;

                OutboundMessagesSent?.Invoke();
            }
        }

        public void OnPublishAllResult(bool success, ErrorInfo error, OutboundMessage message)
        {
            if (success)
            {
                // Removes the sent message from the queue and chains to the next one; the drain
                // continues by recursing through the PublishResult event.
                _outboundMessageRepository.Remove(message.ToOutboundMessageDataObjectKey());

                OutboundMessagesSent?.Invoke();

                _lastPublishAllSuccess = _dateTimeProviderService.UtcNow;

                PublishNext();
            }
            else
            {
                // A message that fails twice in a drain is dropped: the first failure marks it and
                // queues it again with its original timestamp, and the second failure removes it.
                // Any failure stops the current drain.
                if (message.PublishHasFailed)
                {
                    _outboundMessageRepository.Remove(message.ToOutboundMessageDataObjectKey());
                }
                else
                {
                    message.PublishHasFailed = true;

                    EnqueueOutboundMessage(message);
                }

                PublishStatus.IsPublishing = false;

                PublishStatus.TotalNumOfMessagesPublishing = 0;

                // Records the time of the last actual success rather than now, because the failed
                // message was not delivered.
                if (_lastPublishAllSuccess.HasValue)
                {
                    UpdateLastSyncOn(_lastPublishAllSuccess);
                }

                OutboundMessagesSent?.Invoke();

                var attachments = new List<string>
                {
                    error?.Message,
                    error?.InnerException?.ToString(),
                    $"Now: {_dateTimeProviderService.Now}",
                    $"Failed Message: {(message != null ? JsonConvert.SerializeObject(message) : "")}", 
                    $"Remaining Messages: {_outboundMessageRepository.Count()}"
                };

                ReportException(nameof(OnPublishAllResult), attachments);
            }
        }

        /// <summary>
        /// With internet but no started client, it starts the client; with both connections, it
        /// fetches history and then drains the queue. ConnectionChanged is raised even after a
        /// reported exception.
        /// </summary>
        public async Task OnConnectionChanged()
        {
            try
            {
                if (HasInternetConnection && !_realtimeClient.HasStarted)
                {
                    await Start();
                }
                else if (HasInternetConnection && HasRealtimeConnection)
                {
                    await _realtimeClient.History();

                    PublishAll(true);
                }
            }
            catch (Exception exception)
            {
                ReportRealtimeException(nameof(OnConnectionChanged), exception);
            }

            ConnectionChanged?.Invoke();
        }

        private void EnqueueOutboundMessage(OutboundMessage message)
        {
            // Removes any queued messages with the same Type and the same non-empty Hash, so the
            // newest copy replaces older ones; messages with an empty hash are never deduplicated.
            var existingMessages = _outboundMessageRepository.GetAll().Select(m => m.ToRealtimeMessage()).Where(m => m.Type == message.Type && !string.IsNullOrEmpty(m.Hash) && m.Hash == message.Hash).ToList();

            foreach (var existingMessage in existingMessages)
            {
                _outboundMessageRepository.Remove(existingMessage.ToOutboundMessageDataObjectKey());
            }

            // Only a default timestamp is filled in, so a message queued again keeps its place in
            // the send order.
            if (message.TStamp == default(DateTimeOffset))
            {
                message.TStamp = _dateTimeProviderService.UtcNow;
            }

            _outboundMessageRepository.InsertOrUpdate(message.ToDataObject());
        }

        private void ReportRealtimeException(string origin, Exception exception, object additionalData = null)
        {
            // Entries may be null when the exception or its inner exception is missing.
            var attachments = new List<string>()
            {
                exception?.Message,
                exception?.StackTrace,
                exception?.InnerException?.ToString()
            };

            if (additionalData != null)
            {
                attachments.Add(JsonConvert.SerializeObject(additionalData));
            }

            ReportException(origin, attachments);
        }

        private void ReportException(string origin, List<string> attachments)
        {
            var properties = new Dictionary<string, string>
            {
                {"Origin", origin}
            };

            // The reported exception has no message of its own; the details travel in the
            // attachments and the Origin property.
            _appCenterReporterService.ReportException(new RealtimeException(), attachments, properties);
        }
    }
}
