// Stand-in for the ably.io realtime client (IO.Ably): channels are in-process publish/subscribe with history,
// shared by every AblyRealtime of the process. The token is fetched from AuthUrl with AuthHeaders; a refused
// token leaves the connection Failed. A state change reaches the first handler even when it came before the handler
// was attached (over the network it comes later). What a client publishes is also handed, with its token, to the
// backend that consumes the channel: POST /channels/{name}/messages on the host of AuthUrl.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IO.Ably.Realtime;
using Newtonsoft.Json.Linq;

namespace IO.Ably
{
    public class ClientOptions
    {
        public Dictionary<string, string> AuthHeaders { get; set; } = new Dictionary<string, string>();

        public Uri AuthUrl { get; set; }

        public bool EchoMessages { get; set; } = true;
    }

    public class ErrorInfo
    {
        public string Message { get; set; }

        public Exception InnerException { get; set; }
    }

    public class Result
    {
        public ErrorInfo Error { get; set; }

        public bool IsFailure => Error != null;
    }

    public class Message
    {
        public Message(string name = null, object data = null)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; set; }

        public object Data { get; set; }

        public string ClientId { get; set; }

        public DateTimeOffset? Timestamp { get; set; }
    }

    public class PaginatedRequestParams
    {
        public DateTimeOffset? Start { get; set; }
    }

    public class PaginatedResult<T>
    {
        public List<T> Items { get; set; } = new List<T>();

        /// <summary>
        /// Always false here, and Next gives an empty page; the real client pages long histories
        /// and sets HasNext while more remain.
        /// </summary>
        public bool HasNext => false;

        public PaginatedResult<T> Next() => new PaginatedResult<T>();
    }

    public class AblyRealtime
    {
        internal static readonly HttpClient _http = new HttpClient();

        public AblyRealtime(ClientOptions options)
        {
            Options = options;
            Connection = new Connection();
            Channels = new RealtimeChannels(this);
            Connected = ConnectAsync();
            Sending = Connected;
        }

        public ClientOptions Options { get; }

        public Connection Connection { get; }

        public RealtimeChannels Channels { get; }

        internal Task Connected { get; }

        // Closed for good: its channels deliver nothing more.
        public void Close() => Connection.SetState(ConnectionState.Closed);

        // The publishes in order, each after the one before (and after the connection is settled).
        internal Task Sending { get; set; }

        internal string Token { get; private set; }

        private async Task ConnectAsync()
        {
            await Task.Yield();
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Get, Options.AuthUrl);
                foreach (var header in Options.AuthHeaders ?? new Dictionary<string, string>())
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                using (var response = await _http.SendAsync(request))
                {
                    var token = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode || string.IsNullOrWhiteSpace(token))
                    {
                        Connection.ErrorReason = new ErrorInfo { Message = $"Token request refused: {(int)response.StatusCode}" };
                        Connection.SetState(ConnectionState.Failed);
                        return;
                    }
                    Token = (string)JObject.Parse(token)["token"];
                }
                Connection.SetState(ConnectionState.Connected);
            }
            catch (Exception exception)
            {
                Connection.ErrorReason = new ErrorInfo { Message = exception.Message, InnerException = exception };
                // The stub stays Disconnected from here on; the real client keeps retrying the
                // connection by itself and later moves to Suspended.
                Connection.SetState(ConnectionState.Disconnected);
            }
        }
    }
}

namespace IO.Ably.Realtime
{
    /// <summary>
    /// No Initialized or Closing state here, unlike the real enum; Close goes straight to Closed.
    /// </summary>
    public enum ConnectionState { Connecting, Connected, Disconnected, Suspended, Closed, Failed }

    /// <summary>
    /// Carries only the new state; the real change also gives the previous state and the reason.
    /// </summary>
    public class ConnectionStateChange
    {
        public ConnectionStateChange(ConnectionState current) => Current = current;

        public ConnectionState Current { get; }
    }

    public class Connection
    {
        private readonly List<Action<ConnectionStateChange>> _handlers = new List<Action<ConnectionStateChange>>();

        private ConnectionStateChange _unseen;

        public ConnectionState State { get; private set; } = ConnectionState.Connecting;

        public ErrorInfo ErrorReason { get; internal set; }

        public void On(Action<ConnectionStateChange> handler)
        {
            ConnectionStateChange unseen;
            lock (_handlers)
            {
                _handlers.Add(handler);
                (unseen, _unseen) = (_unseen, null);
            }
            if (unseen != null) handler(unseen);
        }

        internal void SetState(ConnectionState state)
        {
            if (State == ConnectionState.Closed) return;
            State = state;
            var change = new ConnectionStateChange(state);
            Action<ConnectionStateChange>[] handlers;
            lock (_handlers)
            {
                handlers = _handlers.ToArray();
                if (handlers.Length == 0) _unseen = change;
            }
            foreach (var handler in handlers) handler(change);
        }
    }

    public interface IRealtimeChannel
    {
        void Subscribe(Action<Message> handler);

        void Unsubscribe();

        void Publish(Message message, Action<bool, ErrorInfo> callback = null);

        Task<Result> AttachAsync();

        Task<PaginatedResult<Message>> HistoryAsync(PaginatedRequestParams query);
    }

    public class RealtimeChannels
    {
        private readonly AblyRealtime _client;

        private readonly Dictionary<string, RealtimeChannel> _channels = new Dictionary<string, RealtimeChannel>();

        internal RealtimeChannels(AblyRealtime client) => _client = client;

        public IRealtimeChannel Get(string name)
        {
            lock (_channels)
            {
                if (!_channels.TryGetValue(name, out var channel))
                    _channels[name] = channel = new RealtimeChannel(_client, name);
                return channel;
            }
        }
    }

    internal class RealtimeChannel : IRealtimeChannel
    {
        // One store per channel name for the whole process: what every client attached to the name shares.
        private static readonly Dictionary<string, ChannelStore> _stores = new Dictionary<string, ChannelStore>();

        private readonly AblyRealtime _client;

        private readonly string _name;

        private readonly ChannelStore _store;

        private readonly List<Action<Message>> _handlers = new List<Action<Message>>();

        public RealtimeChannel(AblyRealtime client, string name)
        {
            _client = client;
            _name = name;
            lock (_stores)
            {
                if (!_stores.TryGetValue(name, out _store))
                    _stores[name] = _store = new ChannelStore();
            }
            lock (_store) _store.Channels.Add(this);
        }

        public void Subscribe(Action<Message> handler)
        {
            lock (_handlers) _handlers.Add(handler);
        }

        public void Unsubscribe()
        {
            lock (_handlers) _handlers.Clear();
        }

        public void Publish(Message message, Action<bool, ErrorInfo> callback = null)
        {
            // Queued until the connection is settled, as the real client does.
            lock (_client) _client.Sending = _client.Sending.ContinueWith(_ => Send(message, callback)).Unwrap();
        }

        private async Task Send(Message message, Action<bool, ErrorInfo> callback)
        {
            // Here a publish fails at once unless Connected; the real client, with its default
            // queueing, holds messages while Connecting or Disconnected and sends them on
            // reconnect.
            if (_client.Connection.State != ConnectionState.Connected)
            {
                callback?.Invoke(false, _client.Connection.ErrorReason ?? new ErrorInfo { Message = $"Connection is {_client.Connection.State}" });
                return;
            }

            // As on the wire: data other than text travels as JSON.
            var sent = new Message(message.Name, message.Data is string || message.Data == null ? message.Data : JToken.FromObject(message.Data))
            {
                ClientId = message.ClientId,
                Timestamp = DateTimeOffset.UtcNow
            };
            RealtimeChannel[] receivers;
            lock (_store)
            {
                _store.History.Add(sent);
                receivers = _store.Channels.Where(c => c._client != _client || _client.Options.EchoMessages).ToArray();
            }
            foreach (var receiver in receivers)
                receiver.Deliver(sent);

            // The channel has the message; what the consuming backend makes of it does not change that.
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(_client.Options.AuthUrl, "/channels/" + Uri.EscapeDataString(_name) + "/messages"))
            {
                Content = new StringContent(new JObject { ["name"] = sent.Name, ["data"] = sent.Data as JToken ?? (string)sent.Data, ["clientId"] = sent.ClientId }.ToString(), System.Text.Encoding.UTF8, "application/json")
            };
            request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + _client.Token);
            try { (await AblyRealtime._http.SendAsync(request)).Dispose(); }
            catch (HttpRequestException) { }
            callback?.Invoke(true, null);
        }

        private void Deliver(Message message)
        {
            if (_client.Connection.State != ConnectionState.Connected) return;
            Action<Message>[] handlers;
            lock (_handlers) handlers = _handlers.ToArray();
            foreach (var handler in handlers) handler(message);
        }

        public async Task<Result> AttachAsync()
        {
            await _client.Connected;
            return _client.Connection.State == ConnectionState.Connected
                ? new Result()
                : new Result { Error = _client.Connection.ErrorReason ?? new ErrorInfo { Message = $"Connection is {_client.Connection.State}" } };
        }

        public Task<PaginatedResult<Message>> HistoryAsync(PaginatedRequestParams query)
        {
            lock (_store)
            {
                // All of history in one page, oldest first; the real history call returns newest
                // first by default and in pages.
                var items = _store.History.Where(m => query?.Start == null || m.Timestamp >= query.Start).ToList();
                return Task.FromResult(new PaginatedResult<Message> { Items = items });
            }
        }

        private class ChannelStore
        {
            public List<Message> History { get; } = new List<Message>();

            public List<RealtimeChannel> Channels { get; } = new List<RealtimeChannel>();
        }
    }
}
