/*
 * Declares an exception type for kitting code, offering the three standard Exception constructor
 * forms.
 */
using System;

namespace WelteNor.ViewModels.PackingContentPages.Kitting
{
    public class KitCompleteException : Exception
    {
        public KitCompleteException()
        {
        }

        public KitCompleteException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception available as InnerException.
        /// </summary>
        public KitCompleteException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
