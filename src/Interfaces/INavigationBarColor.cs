/*
 * Contract for changing the navigation bar colour from a string.
 */
namespace WelteNor.Interfaces
{
    public interface INavigationBarColor
    {
        void ChangeNavigationColor(string color);

    }
}
