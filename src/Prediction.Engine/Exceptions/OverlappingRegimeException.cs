using System;
 

namespace Prediction.Engine.Exceptions
{
    /// <summary>
    /// Exception class to distinguish custom exception when regimes are defined without continuous date range.
    /// </summary>
    public class OverlappingRegimeException : Exception
    {
        /// <summary>
        /// The only constructor, so every instance must carry a message.
        /// </summary>
        public OverlappingRegimeException(string message) : base(message) {}
    }
}
