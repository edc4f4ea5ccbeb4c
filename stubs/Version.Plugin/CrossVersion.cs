// Stand-in for Version.Plugin's CrossVersion (package Xam.Plugin.Version, not served here).
// It hands on to Xamarin.Essentials.AppInfo.VersionString, which gives the same versionName.
namespace Version.Plugin
{
    public interface IVersion
    {
        string Version { get; }
    }

    public static class CrossVersion
    {
        public static IVersion Current { get; } = new VersionImplementation();

        class VersionImplementation : IVersion
        {
            public string Version => Xamarin.Essentials.AppInfo.VersionString;
        }
    }
}
