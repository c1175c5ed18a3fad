/*
 * Exception with a fixed message for identity failures; it carries no inner exception.
 */
using System;

namespace PriteTec.Core.Exceptions
{
    public class IdentityException : Exception
    {
        public IdentityException() : base("External Issue Report: Identity")
        {
        }
    }
}
