using System.Collections.Generic;

namespace WelteNor.Models.Authenticate
{
    public class ResponseContainer
    {
        public List<Response> Data { get; set; }
    }

    /// <summary>
    /// The signed-in user, stored under "loginResponse"; the pages read Username.
    /// </summary>
    public class Response
    {
        public string Username { get; set; }

        public bool LoggedIn { get; set; }

        public List<SecurityGroup> SecurityGroups { get; set; }
    }

    public class SecurityGroup
    {
        public string Name { get; set; }
    }
}
