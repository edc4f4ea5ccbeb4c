/*
 * Contract for scanning a QR code and returning its text asynchronously.
 */
using System.Threading.Tasks;
namespace WelteNor.Interfaces {
    public interface IQrScanningService {
        Task<string> ScanAsync();
    }
}
