// Stand-in for the device half of Xamarin.Essentials: the package's netstandard build only throws
// off a device. stubs/Host and the tests run the app with this assembly instead. It holds only
// what the app and the other stand-ins call. Values come from settings (environment variables) or
// from the app itself, never fixed answers:
//   WELTENOR_MANUFACTURER   DeviceInfo.Manufacturer (default "Host")
//   WELTENOR_PERMISSION     answer to every permission check and request (default Granted)
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4
    }

    public static class DeviceInfo
    {
        public static string Manufacturer => Environment.GetEnvironmentVariable("WELTENOR_MANUFACTURER") ?? "Host";
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(Answer);

            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(Answer);

            static PermissionStatus Answer =>
                Enum.TryParse(Environment.GetEnvironmentVariable("WELTENOR_PERMISSION"), true, out PermissionStatus status)
                    ? status : PermissionStatus.Granted;
        }

        public class Camera : BasePermission { }

        public class StorageWrite : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().RequestAsync();
    }

    /// <summary>
    /// The app's version is its assembly's version: Major.Minor.Build is the version name, Revision
    /// the build number (Android's versionCode).
    /// </summary>
    public static class AppInfo
    {
        public static string VersionString => AppVersion.ToString(3);

        internal static Version AppVersion
        {
            get
            {
                // The running Xamarin.Forms application, found without referencing Xamarin.Forms.
                var application = Type.GetType("Xamarin.Forms.Application, Xamarin.Forms.Core")
                    ?.GetProperty("Current")?.GetValue(null);
                return (application?.GetType().Assembly ?? Assembly.GetEntryAssembly()).GetName().Version;
            }
        }
    }

    public static class VersionTracking
    {
        public static string CurrentBuild => AppInfo.AppVersion.Revision.ToString();
    }

    public static class Vibration
    {
        /// <summary>
        /// There is no vibrator here: the call returns at once.
        /// </summary>
        public static void Vibrate() { }
    }
}
