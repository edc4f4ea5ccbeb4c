namespace WelteNor
{
    public static class AppConstants
    {
        public static class Settings
        {
            /// <summary>
            /// Key in Application.Current.Properties; the login page stores the camera permission under it.
            /// </summary>
            public const string CameraButtonEnabled = "cameraButtonEnabled";
        }
    }
}
