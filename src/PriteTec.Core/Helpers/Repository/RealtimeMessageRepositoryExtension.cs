/*
 * Converts outbound messages to and from storage rows. The whole message is stored as JSON in
 * Value, and the key is the message timestamp in Unix milliseconds. Two messages with the same
 * millisecond therefore share a key, and an insert-or-replace keeps only the later one.
 */
using Newtonsoft.Json;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Repositories.DataObjects;

namespace PriteTec.Core.Helpers.Repository
{
    public static class RealtimeMessageRepositoryExtension
    {
        public static OutboundMessageDataObject ToDataObject(this OutboundMessage message)
        {
            return new OutboundMessageDataObject
            {
                Key = message.ToOutboundMessageDataObjectKey(),
                Value = JsonConvert.SerializeObject(message)
            };
        }

        public static OutboundMessage ToRealtimeMessage(this OutboundMessageDataObject dataObject)
        {
            return JsonConvert.DeserializeObject<OutboundMessage>(dataObject.Value);
        }

        /// <summary>
        /// For example, a TStamp one second after the Unix epoch gives the key "1000".
        /// </summary>
        public static string ToOutboundMessageDataObjectKey(this OutboundMessage message) => message.TStamp.ToUnixTimeMilliseconds().ToString();
    }
}
