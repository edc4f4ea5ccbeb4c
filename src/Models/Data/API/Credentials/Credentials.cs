/*
 * Defines live and test authorization header parameters for RestSharp requests using the Basic
 * scheme. Each static Parameter is built once and shared by every use.
 */
using RestSharp;

namespace WelteNor.Models.Data.API.Credentials
{
    public class Live
    {
        const string BasicString = "Basic BASIC_AUTH_PLACEHOLDER";

        public static Parameter AuthorizationParameter
            = new Parameter("authorization", $"{BasicString}", ParameterType.HttpHeader);
    }
    public class Test
    {
        const string BasicString = "Basic BASIC_AUTH_PLACEHOLDER";

        public static Parameter AuthorizationParameter
            = new Parameter("authorization", $"{BasicString}", ParameterType.HttpHeader);
    }
}
