/*
 * Contract for a realtime messaging connection. Start opens it, Publish sends and reports through
 * PublishResult, and incoming messages arrive through MessageReceived as a type and a payload.
 * Connection changes raise RealtimeConnectionChanged, and History replays earlier messages.
 */
using System;
using System.Threading.Tasks;
using PriteTec.Core.Models.DataModels;

namespace PriteTec.Core.Clients
{
    public interface IRealtimeClient
    {
        #region Events

        event PublishResultDelegate PublishResult;

        event MessageReceivedDelegate MessageReceived;

        event RealtimeConnectionChangedDelegate RealtimeConnectionChanged;

        #endregion Events

        #region Properties

        bool HasRealtimeConnection { get; }

        bool HasStarted { get; }

        #endregion Properties

        #region Methods

        void Start(string accessToken, Uri ablyAuthUri, string authenticationId, DateTimeOffset start);

        void Publish(OutboundMessage message);
        Task WaitOnPublishOnStart();
        Task History();

        #endregion Methods
    }

    public delegate void MessageReceivedDelegate(string type, object data);

    /// <summary>
    /// The error argument is IO.Ably.ErrorInfo, so listeners depend on that library type.
    /// </summary>
    public delegate void PublishResultDelegate(bool success, IO.Ably.ErrorInfo errorInfo, OutboundMessage message);

    public delegate Task RealtimeConnectionChangedDelegate();
}
