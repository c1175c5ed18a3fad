/*
 * Exception carrying only a message; GetActiveRegime throws it when no regime covers a date.
 */
using System;

namespace Compliance.Engine.Exceptions
{
    public class OverlappingRegimeException : Exception
    {
        public OverlappingRegimeException(string message) : base(message)
        {

        }
    }
}
