/*
 * Exception for crashes raised on purpose, with the usual three constructors and a fixed message
 * for the parameterless one.
 */
using System;
namespace Capture.Mobile.Exceptions
{
    public class DeliberateCrashException : Exception
    {
        public DeliberateCrashException() : base("Deliberate crash created")
        {
        }

        public DeliberateCrashException(string message) : base(message)
        {
        }

        public DeliberateCrashException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
