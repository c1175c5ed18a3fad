/*
 * Holds a received message's type, data payload and timestamp, all set once by the constructor and
 * read-only afterwards.
 */
using System;

namespace PriteTec.Core.Models.DataModels
{
    public class InboundMessage
    {
        public string Type { get; private set; }

        public object Data { get; private set; }

        public DateTimeOffset TStamp { get; private set; }

        public InboundMessage(string type, object data, DateTimeOffset tStamp)
        {
            Type = type;
            Data = data;
            TStamp = tStamp;
        }
    }
}
