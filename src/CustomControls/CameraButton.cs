/*
 * Enables or disables a button from a saved app setting when the button is built. SetIsEnabled can
 * be called again to pick up a changed setting.
 */
using Xamarin.Forms;

namespace WelteNor.CustomControls
{
    public class CameraButton : Button
    {
        public CameraButton()
        {
            this.SetIsEnabled();

        }

        public void SetIsEnabled()
        {
            //check property
            bool? CameraSetting = Application.Current.Properties[AppConstants.Settings.CameraButtonEnabled] as bool?;

            if (CameraSetting ?? true)
                this.IsEnabled = true;
            else
                this.IsEnabled = false;
        }
    }
}
