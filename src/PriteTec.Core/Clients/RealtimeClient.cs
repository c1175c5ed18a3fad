/*
 * Connects to an Ably realtime channel named from the authentication id and turns its traffic into
 * this class's events. Start replaces any earlier AblyRealtime instance and registers a
 * connection-state handler. That handler subscribes OnMessageReceived when the connection comes up
 * and unsubscribes when it drops, flipping HasRealtimeConnection and raising
 * RealtimeConnectionChanged each time. Incoming messages, live or replayed by History, pass one
 * client-id filter and reach MessageReceived on the main thread. Start must run first, because
 * Publish, Connect and History all use the channel field it sets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using IO.Ably;
using IO.Ably.Realtime;
using PriteTec.Core.Models.DataModels;
using Xamarin.Essentials;

namespace PriteTec.Core.Clients
{
    public class RealtimeClient : IRealtimeClient
    {
        #region Attributes

        /// <summary>
        /// Both fields stay null until the first Start and are replaced by each later one.
        /// </summary>
        private AblyRealtime _ablyRealtime;
        private IRealtimeChannel _realtimeChannel;
        /// <summary>
        /// The lower bound History passes to the history query; it is set by every Start that is
        /// not skipped.
        /// </summary>
        private DateTimeOffset _start;
        /// <summary>
        /// Set for the whole of Start so a nested or overlapping call returns at once. It is
        /// cleared in finally even if setup throws.
        /// </summary>
        private bool _isStarting;

        #endregion Attributes

        #region Events

        public event PublishResultDelegate PublishResult;
        public event MessageReceivedDelegate MessageReceived;
        public event RealtimeConnectionChangedDelegate RealtimeConnectionChanged;

        #endregion Events

        #region Properties

        /// <summary>
        /// Written by the state handler in Connect, whose guards read it to avoid subscribing twice
        /// or reporting the same drop twice.
        /// </summary>
        public bool HasRealtimeConnection { get; set; }

        /// <summary>
        /// True once any Start has set both fields; it says nothing about the current connection
        /// state.
        /// </summary>
        public bool HasStarted => _ablyRealtime != null && _realtimeChannel != null;

        /// <summary>
        /// Reads the connection's live state rather than a state-change argument. Closed, Failed,
        /// Disconnected and Suspended count as down, while states such as Connecting do not.
        /// </summary>
        private bool IsDisconnected => _ablyRealtime.Connection.State == ConnectionState.Closed || _ablyRealtime.Connection.State == ConnectionState.Failed || _ablyRealtime.Connection.State == ConnectionState.Disconnected || _ablyRealtime.Connection.State == ConnectionState.Suspended;

        #endregion Properties

        #region Methods

        public void Start(string accessToken, Uri ablyAuthUri, string authenticationId, DateTimeOffset start)
        {
            if (_isStarting)
            {
                return;
            }

            _isStarting = true;

            _start = start;
            try
            {
                // The token goes into the Authorization header the library sends to AuthUrl when
                // it requests credentials. EchoMessages false stops this connection's own
                // publishes from coming back to it.
                var accessString = "Bearer " + accessToken;
                var options = new ClientOptions
                {
                    AuthHeaders = new Dictionary<string, string> { { "Authorization", accessString } },
                    AuthUrl = ablyAuthUri,
                    EchoMessages = false
                };
                // Closes the previous instance before replacing it, so repeated Start calls do not
                // leave an older connection open.
                _ablyRealtime?.Close();
                _ablyRealtime = new AblyRealtime(options);
                // The fixed prefix plus authenticationId gives each id its own channel.
                var channelName = "Persist:" + authenticationId;
                _realtimeChannel = _ablyRealtime.Channels.Get(channelName);
                // Clears any message handlers; the only subscription is added by the Connected
                // branch in Connect.
                _realtimeChannel.Unsubscribe();
                // Connect only registers the state handler; it does not open the connection
                // itself.
                Connect();
            }
            finally
            {
                _isStarting = false;
            }

        }

        /// <summary>
        /// Sends the outbound message's Type and Data as an Ably message and reports the outcome
        /// through PublishResult, passing the original message back so listeners can tell which
        /// send finished. Exceptions thrown while publishing, such as a null channel before Start,
        /// become a failed result with the exception in ErrorInfo.InnerException instead of
        /// propagating.
        /// </summary>
        public void Publish([NotNull] OutboundMessage realtimeMessage)
        {
            try
            {
                var message = new Message(realtimeMessage.Type, realtimeMessage.Data);
                _realtimeChannel.Publish(message, (success, error) => PublishResult?.Invoke(success, error, realtimeMessage));
            }
            catch (Exception ex)
            {
                PublishResult?.Invoke(false, new ErrorInfo { InnerException = ex }, realtimeMessage);
            }
        }

        /// <summary>
        /// Only waits a fixed 500 ms; it does not observe any publish.
        /// </summary>
        public async Task WaitOnPublishOnStart()
        {
            await Task.Delay(500);
        }

        /// <summary>
        /// A null message fails the ClientId check and is dropped, as is any message from another
        /// client id. Accepted messages are queued to the main thread, so MessageReceived runs
        /// after this returns, with the message Name as its type.
        /// </summary>
        private void OnMessageReceived([NotNull] Message message)
        {
            if (message?.ClientId != "pritetec-api-client")
            {
                return;
            }
            MainThread.BeginInvokeOnMainThread(() => MessageReceived?.Invoke(message.Name, message.Data));
        }

        private void Connect()
        {
            // Example sequence: Connected with the flag false subscribes and sets it true; a later
            // Disconnected with the flag true unsubscribes and sets it false; the next Connected
            // subscribes again. The flag checks stop repeated Connected events from subscribing
            // twice.
            _ablyRealtime.Connection
                         .On(args =>
                         {
                             try
                             {
                                 if (IsDisconnected && HasRealtimeConnection)
                                 {
                                     _realtimeChannel.Unsubscribe();
                                     HasRealtimeConnection = false;

                                     RealtimeConnectionChanged?.Invoke();
                                 }

                                 if (args.Current == ConnectionState.Connected && HasRealtimeConnection == false)
                                 {
                                     _realtimeChannel.Subscribe(OnMessageReceived);
                                     HasRealtimeConnection = true;

                                     // The returned Task is not awaited, so only exceptions a
                                     // handler throws before its first await reach the catch
                                     // below.
                                     RealtimeConnectionChanged?.Invoke();
                                 }
                             }
                             catch
                             {
                                 //we want to ensure that reconnection logic takes over in this case, so disconnect at the realtime layer
                                 _realtimeChannel.Unsubscribe();
                                 // The catch does not raise RealtimeConnectionChanged, so
                                 // listeners are not told about this drop.
                                 HasRealtimeConnection = false;
                             }
                         });
        }

        /// <summary>
        /// Replays channel history from _start through OnMessageReceived. If attaching fails, it
        /// returns without replaying anything.
        /// </summary>
        public async Task History()
        {
            //waiting for the response, so that when the history comes back we are attached
            var attachResult = await _realtimeChannel.AttachAsync();
            if (attachResult.IsFailure)
            {
                return;
            }

            //filtering the query so that it does not get anything older than the given start
            var historyRequest = new PaginatedRequestParams { Start = _start };
            var result = await _realtimeChannel.HistoryAsync(historyRequest);

            // Each page is filtered on the client id, and OnMessageReceived checks it again.
            var messages = result.Items.Where(i => i?.ClientId == "pritetec-api-client").ToList();
            // Pages are walked until HasNext is false, so every matching message is collected
            // before any is delivered, in the order the query returned them.
            while (result.HasNext)
            {
                result = result.Next();
                messages.AddRange(result.Items.Where(i => i?.ClientId == "pritetec-api-client"));
            }

            foreach (var message in messages)
            {
                OnMessageReceived(message);
            }
        }

        #endregion Methods
    }
}
