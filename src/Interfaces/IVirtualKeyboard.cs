/*
 * Contract for showing and hiding the on-screen keyboard on demand.
 */
namespace WelteNor.Interfaces
{
    public interface IVirtualKeyboard
    {
        void ShowKeyboard();
        void HideKeyboard();
    }
}
