/*
 * Downloads an update from a given URL once storage write permission is granted. It asks for the
 * permission only if it is not already granted. It then hands the URL to the IDownloader resolved
 * through DependencyService. Every exception, including a denied permission, turns into a false
 * result.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using WelteNor.Interfaces;

namespace WelteNor.ViewModels
{
    public class UpdateViewModel : BaseViewModel
    {
        public async Task<bool> DownloadUpdate(string url)
        {
            try
            {
                IsBusy = true;
                var checkStoragePermission = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

                if (checkStoragePermission != PermissionStatus.Granted)
                {
                    //try to request
                    checkStoragePermission = await Permissions.RequestAsync<Permissions.StorageWrite>();
                }

                if (checkStoragePermission != PermissionStatus.Granted)
                {
                    // Thrown so that the catch below turns a denied permission into a false
                    // result, like any other failure.
                    throw new Exception("Cannot download update without storage write permissions");
                }

                return await DependencyService.Get<IDownloader>().DownloadFile(url);

            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Runs on success, on failure and on denial, so IsBusy never stays set.
                IsBusy = false;
            }
            
        }
    }
}
