/*
 * An exception whose message is "Trace: " followed by the origin, with an optional inner exception
 * kept.
 */
using System;

namespace PriteTec.Core.Exceptions
{
    public class TracingException : Exception
    {
        public TracingException(string origin) : base($"Trace: {origin}")
        {
        }

        public TracingException(string origin, Exception inner) : base($"Trace: {origin}", inner)
        {
        }
    }
}
