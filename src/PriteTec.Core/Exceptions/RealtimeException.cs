/*
 * Exception with a fixed message for realtime channel failures; it carries no inner exception.
 */
using System;

namespace PriteTec.Core.Exceptions
{
    public class RealtimeException : Exception
    {
        public RealtimeException() : base("External Issue Report: Realtime Channel")
        {
        }
    }
}
