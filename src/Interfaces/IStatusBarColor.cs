/*
 * Contract for changing the status bar colour from a string.
 */
namespace WelteNor.Interfaces
{
    public interface IStatusBarColor
    {
        void ChangeStatusColor(string color);
        
    }
}
