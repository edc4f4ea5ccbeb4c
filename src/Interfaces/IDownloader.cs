/*
 * Contract for downloading a file by URL and reporting success asynchronously.
 */
using System.Threading.Tasks;

namespace WelteNor.Interfaces {
    public interface IDownloader {
        Task<bool> DownloadFile(string url);
    }
}
