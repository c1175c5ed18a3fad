/*
 * A message queued for publishing, with its type, data, optional hash, timestamp and a
 * failed-publish flag. JsonProperty lets the private setters be filled from JSON.
 */
using Newtonsoft.Json;
using System;

namespace PriteTec.Core.Models.DataModels
{
    public class OutboundMessage
    {
        [JsonProperty]
        public string Type { get; private set; }

        [JsonProperty]
        public object Data { get; private set; }

        public DateTimeOffset TStamp { get; set; }

        public bool PublishHasFailed { get; set; }
        
        [JsonProperty]
        public string Hash { get; set; }

        public OutboundMessage(string type, object data, string hashValue = null)
        {
            Type = type;
            Data = data;
            // An empty hash is stored as null.
            Hash = string.IsNullOrEmpty(hashValue) ? null : hashValue;
        }
    }
}
