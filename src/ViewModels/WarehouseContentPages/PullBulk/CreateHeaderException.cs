/*
 * Declares a separate exception type so a catch block can single out this failure.
 */
using System;

namespace WelteNor.ViewModels.WarehouseContentPages.PullBulk
{
    public class CreateHeaderException : Exception
    { 
        public CreateHeaderException() { }
        public CreateHeaderException(string message) : base(message) { }
        /// <summary>
        /// Keeps the causing exception available through InnerException.
        /// </summary>
        public CreateHeaderException(string message, Exception inner) : base(message, inner) { }
    }
}
