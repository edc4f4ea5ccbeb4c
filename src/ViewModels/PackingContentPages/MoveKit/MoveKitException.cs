/*
 * Declares an exception type for kit-moving code, with the same constructor forms as the base
 * Exception.
 */
using System;

namespace WelteNor.ViewModels.PackingContentPages.MoveKit
{
    public class MoveKitException : Exception
    {
        public MoveKitException()
        {
        }

        public MoveKitException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Wraps the underlying cause as InnerException.
        /// </summary>
        public MoveKitException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
