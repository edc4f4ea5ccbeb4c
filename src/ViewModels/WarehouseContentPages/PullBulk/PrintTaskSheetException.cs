/*
 * Provides a distinct exception type that handlers can catch apart from general exceptions.
 */
using System;

namespace WelteNor.ViewModels.WarehouseContentPages.PullBulk
{
    public class PrintTaskSheetException : Exception 
    {
        public PrintTaskSheetException() { }
        public PrintTaskSheetException(string message) : base(message) { }
        /// <summary>
        /// Preserves the original exception as InnerException for diagnosis.
        /// </summary>
        public PrintTaskSheetException(string message, Exception inner) : base(message, inner) { }
    }
}
