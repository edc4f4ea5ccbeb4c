/*
 * Contract for installing an application package from a given URL.
 */
namespace WelteNor.Interfaces
{
    public interface IApkInstaller
    {
        void InstallPackageAndroidQAndAbove(string url);
    }
}
