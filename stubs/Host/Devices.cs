// Part of stubs/Host, the stand-in for the Android host: the device services the app gets from
// DependencyService, one small class each.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using WelteNor.Interfaces;

namespace WelteNor.Host
{
    /// <summary>Bar colours have no screen here: the change is printed.</summary>
    class StatusBarColor : IStatusBarColor
    {
        public void ChangeStatusColor(string color) => Driver.Note($"(status bar colour {color})");
    }

    class NavigationBarColor : INavigationBarColor
    {
        public void ChangeNavigationColor(string color) => Driver.Note($"(navigation bar colour {color})");
    }

    /// <summary>Returns the text of the last `scan` command once; "" (a cancelled scan) when none.</summary>
    public class QrScanningService : IQrScanningService
    {
        public string Next { get; set; }

        public Task<string> ScanAsync()
        {
            var result = Next ?? "";
            Next = null;
            return Task.FromResult(result);
        }
    }

    /// <summary>The on-screen keyboard's shown or hidden state.</summary>
    public class Keyboard : ISoftwareKeyboardService, IVirtualKeyboard
    {
        public event EventHandler<SoftwareKeyboardEventArgs> KeyboardHeightChanged;

        public bool IsKeyboardVisible { get; private set; }

        public void ShowKeyboard() => Set(true);

        public void HideKeyboard() => Set(false);

        void Set(bool visible)
        {
            IsKeyboardVisible = visible;
            KeyboardHeightChanged?.Invoke(this, new SoftwareKeyboardEventArgs());
            Driver.Note(visible ? "(keyboard shown)" : "(keyboard hidden)");
        }
    }

    /// <summary>Downloads the URL into the host's download folder; true when the file is saved.</summary>
    public class Downloader : IDownloader
    {
        static readonly HttpClient http = new() { Timeout = TimeSpan.FromSeconds(30) };

        public static string Folder => Path.Combine(Path.GetTempPath(), "weltenor-host-downloads");

        public async Task<bool> DownloadFile(string url)
        {
            try
            {
                var bytes = await http.GetByteArrayAsync(url);
                Directory.CreateDirectory(Folder);
                var file = Path.Combine(Folder, Path.GetFileName(new Uri(url).LocalPath));
                await File.WriteAllBytesAsync(file, bytes);
                Driver.Note($"(downloaded {url} to {file}, {bytes.Length} bytes)");
                return true;
            }
            catch (Exception e)
            {
                Driver.Note($"(download of {url} failed: {e.Message})");
                return false;
            }
        }
    }

    /// <summary>Nothing can be installed here: the file it would install is printed and kept.</summary>
    public class ApkInstaller : IApkInstaller
    {
        public string Installed { get; private set; }

        public void InstallPackageAndroidQAndAbove(string url)
        {
            Installed = url;
            Driver.Note($"(installer: would install {url})");
        }
    }
}
