/*
 * Defines its own exception type, which catch clauses can match apart from other exceptions.
 */
using System;

namespace WelteNor.ViewModels.WarehouseContentPages.PullBulk
{
    public class KitCompleteException : Exception 
    {
        public KitCompleteException() { }
        public KitCompleteException(string message) : base(message) { }
        /// <summary>
        /// Wraps an underlying exception as InnerException.
        /// </summary>
        public KitCompleteException(string message, Exception inner) : base(message, inner) { }
    }
}
