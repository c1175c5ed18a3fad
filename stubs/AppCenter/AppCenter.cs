// Stand-in for Microsoft.AppCenter Analytics and Crashes: events and errors are written to the console.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var props = properties == null ? "" : string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
            Console.WriteLine($"AppCenter event: {name} {props}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog
    {
        public string FileName { get; private set; }

        public string Text { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) =>
            new ErrorAttachmentLog { Text = text, FileName = fileName };
    }

    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            // Nothing is sent to any service, and no AppCenter.Start call is needed before errors
            // are printed, unlike the SDK.
            Console.WriteLine($"AppCenter error: {exception.GetType().Name}: {exception.Message}");
            foreach (var property in properties ?? new Dictionary<string, string>())
                Console.WriteLine($"  {property.Key}={property.Value}");
            foreach (var attachment in attachments ?? new ErrorAttachmentLog[0])
                Console.WriteLine($"  attachment {attachment.FileName}: {attachment.Text}");
        }
    }
}
