/*
 * Writes TimeSpan values to JSON as constant-format "c" strings and reads them back with
 * TimeSpan.Parse.
 */
using Newtonsoft.Json;
using System;

namespace PriteTec.Common.Converters
{
    public class TimeSpanConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(TimeSpan);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The "c" format adds days only when they are nonzero, e.g. 90 minutes is written
            // "01:30:00".
            writer.WriteValue(((TimeSpan)value).ToString("c"));
        }

        public override object ReadJson(JsonReader reader, Type type, object value, JsonSerializer serializer)
        {
            return TimeSpan.Parse(reader.Value.ToString());
        }
    }
}
