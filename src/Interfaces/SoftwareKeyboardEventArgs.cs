/*
 * Empty event data sent with keyboard height change notifications.
 */
using System;

namespace WelteNor.Interfaces
{
    public class SoftwareKeyboardEventArgs : EventArgs
    {
    }
}
