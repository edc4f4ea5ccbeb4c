/*
 * Contract that reports software keyboard visibility and raises an event when the keyboard height
 * changes.
 */
using System; 

namespace WelteNor.Interfaces
{
    public interface ISoftwareKeyboardService
    {
        event EventHandler<SoftwareKeyboardEventArgs> KeyboardHeightChanged;
        bool IsKeyboardVisible { get; }
    }
}
