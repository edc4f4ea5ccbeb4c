using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace WelteNor
{
    public static class Helper
    {
        /// <summary>
        /// Short vibration as feedback for a tapped button or tile; never throws, so a device
        /// without a vibrator still runs the tap.
        /// </summary>
        public static Task VibrateButtonClick(object view)
        {
            try
            {
                Vibration.Vibrate();
            }
            catch (Exception)
            {
            }
            return Task.CompletedTask;
        }
    }
}
