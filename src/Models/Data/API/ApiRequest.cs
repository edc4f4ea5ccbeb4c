/*
 * Gives every request the ApiConnection stored under "apiConnection", read once when the request
 * object is constructed.
 */
using Xamarin.Forms;

namespace WelteNor.Models.Data.API
{
    public class ApiRequest
    {
        /// <summary>
        /// The as cast gives null if the stored value is not an ApiConnection.
        /// </summary>
        public ApiConnection ApiConnection = Application.Current.Properties["apiConnection"] as ApiConnection;
    }
}
