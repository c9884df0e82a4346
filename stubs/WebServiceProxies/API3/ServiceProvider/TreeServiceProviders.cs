// Replaces: the request senders of the online tree service's client library (a server's client);
// they answer from the stand-in store.
using Sync.ATM3.Model;
using WebServiceProxies.API3.Exception;

namespace WebServiceProxies.API3.ServiceProvider
{
    /// <summary>Sends a request (to the endpoint) for the signed-in user; IsDownloadInformation lets it be sent once more when the service does not answer.</summary>
    public class BaseServiceProvider<TRequest, TResponse>
    {
        private readonly IServiceEndpoint<TRequest, TResponse> _endpoint;

        public BaseServiceProvider(TRequest request, IServiceEndpoint<TRequest, TResponse> endpoint)
        {
            Request = request;
            _endpoint = endpoint;
        }

        protected TRequest Request { get; set; }

        public bool IsDownloadInformation { get; set; }

        public TResponse SendRequest()
        {
            if (!FTMSecurity.IsLoggedIn)
                throw new RestServiceProviderException("Not signed in to the online tree service.");
            try
            {
                return _endpoint.Answer(Request);
            }
            catch (RestServiceProviderException) when (IsDownloadInformation)
            {
                return _endpoint.Answer(Request);
            }
        }
    }

    public class CreateTreeServiceProvider : BaseServiceProvider<API3CreateTreeRequest, CreateTreeResponse>
    {
        public CreateTreeServiceProvider(API3CreateTreeRequest request) : base(request, request)
        {
        }
    }

    public class UpdateContainerProvider : BaseServiceProvider<API3UpdateContainerRequest, UpdateContainerResponse>
    {
        public UpdateContainerProvider(API3UpdateContainerRequest request) : base(request, request)
        {
        }
    }

    /// <summary>Changes people: an UpdateContainerProvider for the request set later.</summary>
    public class UpdatePersonsServiceProvider : BaseServiceProvider<API3UpdateContainerRequest, UpdateContainerResponse>
    {
        public UpdatePersonsServiceProvider() : base(null, new API3UpdateContainerRequest())
        {
        }

        public API3UpdateContainerRequest PersonsRequest
        {
            get => Request;
            set => Request = value;
        }
    }

    public class CreatePersonsServiceProvider : BaseServiceProvider<API3CreatePersonsRequest, AddPersonsResponse>
    {
        public CreatePersonsServiceProvider() : base(null, new API3CreatePersonsRequest())
        {
        }

        public API3CreatePersonsRequest PersonsRequest
        {
            get => Request;
            set => Request = value;
        }
    }

    public class DeletePersonsServiceProvider : BaseServiceProvider<API3DeletePersonsRequest, DeletePersonsResponse>
    {
        public DeletePersonsServiceProvider() : base(null, new API3DeletePersonsRequest())
        {
        }

        public API3DeletePersonsRequest PersonsRequest
        {
            get => Request;
            set => Request = value;
        }
    }

    public class DeleteTreesServiceProvider : BaseServiceProvider<API3DeleteTreesRequest, DeleteTreesResponse>
    {
        public DeleteTreesServiceProvider(long[] treeIds) : base(new API3DeleteTreesRequest { TreeIds = new System.Collections.Generic.List<long>(treeIds) }, new API3DeleteTreesRequest())
        {
        }
    }

    public class CreateMediaTagsServiceProvider : BaseServiceProvider<API3CreateMediaTagsRequest, CreateMediaTagsResponse>
    {
        public CreateMediaTagsServiceProvider(API3CreateMediaTagsRequest request) : base(request, request)
        {
        }
    }
}
