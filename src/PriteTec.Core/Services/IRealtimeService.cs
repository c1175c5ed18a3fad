/*
 * Realtime sync contract: connection state, a last-sync time and publishing of outbound messages.
 * Queued messages can be listed or deleted one at a time or all together.
 */
using PriteTec.Core.Models.DataModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PriteTec.Core.Services;

/// <summary>
/// Both delegates take no arguments, so subscribers must query the service for the new state.
/// </summary>
public delegate void ConnectionChangedDelegate();
public delegate void OutboundMessagesSentDelegate();

public interface IRealtimeService
{
    event ConnectionChangedDelegate ConnectionChanged;
    event OutboundMessagesSentDelegate OutboundMessagesSent;
    bool HasInternetConnection { get; }
    bool HasRealtimeConnection { get; }
    /// <summary>
    /// Nullable, so a last sync time may be absent.
    /// </summary>
    DateTimeOffset? LastSyncedOn { get; }
    void ResetLastSyncOn();
    Task Start();
    Task PublishOnStart();
    void Publish(OutboundMessage message);
    void ManualPublish();
    PublishStatus PublishStatus { get; }
    List<OutboundMessage> GetOutboundMessages();
    void DeleteOutboundMessage(OutboundMessage message);
    void DeleteAllOutboundMessages();
}
