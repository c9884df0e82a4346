// Replaces: the errors the online tree service's client library throws (a server's client).
namespace WebServiceProxies.API3.Exception
{
    /// <summary>The service answered with an error.</summary>
    public class API3ResponseException : System.Exception
    {
        public API3ResponseException(string message) : base(message)
        {
        }
    }

    /// <summary>The service could not be reached.</summary>
    public class RestServiceProviderException : System.Exception
    {
        public RestServiceProviderException(string message) : base(message)
        {
        }

        /// <summary>The request failed with inner; message tells where.</summary>
        public RestServiceProviderException(System.Exception inner, string message) : base(string.IsNullOrEmpty(message) ? inner.Message : message, inner)
        {
        }
    }
}
