// Replaces: the errors the online tree service's client library throws (a server's client).
namespace WebServiceProxies.API3.Exception
{
    /// <summary>The service answered with an error.</summary>
    public class API3ResponseException : System.Exception
    {
        public API3ResponseException(string message) : base(message)
        {
        }

        /// <summary>The service answered with that error answer (null: none).</summary>
        public API3ResponseException(object response) : base("The service answered with an error: " + (response == null ? "no answer" : Newtonsoft.Json.JsonConvert.SerializeObject(response)))
        {
        }
    }

    /// <summary>The service could not be reached.</summary>
    public class RestServiceProviderException : System.Exception
    {
        public RestServiceProviderException(string message) : base(message)
        {
        }

        public RestServiceProviderException(System.Exception inner) : base(inner.Message, inner)
        {
        }

        /// <summary>The request failed with inner; message tells where.</summary>
        public RestServiceProviderException(System.Exception inner, string message) : base(string.IsNullOrEmpty(message) ? inner.Message : message, inner)
        {
        }
    }
}
