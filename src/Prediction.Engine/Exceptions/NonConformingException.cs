using System;
 

namespace Prediction.Engine.Exceptions
{
    /// <summary>
    /// Custom exception breaking out of processing as soon as non-conformance is detected. Minimises continuing unnecessary calculations.
    /// </summary>
    public class NonConformingException : Exception
    {
    }
}
