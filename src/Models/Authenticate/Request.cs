/*
 * Runs one blocking RestSharp call to sign in. The chosen connection supplies the base URL, the
 * authorization parameter and the timeout, while the path and method of the Authenticate endpoint
 * come from shared constants.
 */
using RestSharp;
using System;
using WelteNor.Models.Data.API;

namespace WelteNor.Models.Authenticate
{
    /// <summary>
    /// Signs a user in. Takes the connection the login page chose, and sends the credentials as
    /// the JSON body.
    /// </summary>
    public class Request
    {
        private readonly ApiConnection apiConnection;

        public string Username { get; set; }

        public string Password { get; set; }

        public Request(string username, string password, ApiConnection apiConnection)
        {
            Username = username;
            Password = password;
            this.apiConnection = apiConnection;
        }

        public IRestResponse Send()
        {
            try
            {
                var client = new RestClient(apiConnection.BaseURL);
                var request = new RestRequest(ApiConnection.Authenticate.URL, ApiConnection.Authenticate.Method);
                request.Parameters.Add(apiConnection.AuthorizationParameter);
                request.RequestFormat = DataFormat.Json;
                // The request object itself is the JSON body, so its public Username and Password
                // go out as fields.
                request.AddJsonBody(this);
                request.Timeout = apiConnection.Timeout;
                return client.Execute(request);
            }
            catch (Exception)
            {
                // Any exception while building or sending turns into null, so callers must treat
                // null as no response.
                return null;
            }
        }
    }
}
