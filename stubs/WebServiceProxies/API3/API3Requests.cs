// Replaces: the requests and answers of the online tree service's client library (a server's
// client). Each request answers itself from the stand-in store (OnlineTreeService).
using System.Collections.Generic;
using Sync.ATM3.Model;

namespace WebServiceProxies.API3
{
    /// <summary>Where a request goes: answers it.</summary>
    public interface IServiceEndpoint<TRequest, TResponse>
    {
        TResponse Answer(TRequest request);
    }

    public class ApiError
    {
        public int Code { get; set; }
        public string Message { get; set; }
    }

    /// <summary>An answer of the service: Errors (none: it worked) and ErrorCode (0: it worked).</summary>
    public class ApiResponse : JsonItem
    {
        public List<ApiError> Errors { get; set; }
        public int ErrorCode { get; set; }

        public void Fail(string message)
        {
            ErrorCode = 500;
            (Errors = Errors ?? new List<ApiError>()).Add(new ApiError { Code = 500, Message = message });
        }
    }

    /// <summary>The answer for one kind of record of a container: the new Gids by the temporary ones, and new attribute IDs.</summary>
    public class ContainerPartResponse : ApiResponse
    {
        public Dictionary<string, Gid> GidMap { get; set; } = new Dictionary<string, Gid>();
        public Dictionary<string, string> AttributeIdMap { get; set; } = new Dictionary<string, string>();
    }

    public class API3CreateTreeRequest : JsonItem, IServiceEndpoint<API3CreateTreeRequest, CreateTreeResponse>
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsPublic { get; set; }

        public CreateTreeResponse Answer(API3CreateTreeRequest request) => OnlineTreeService.CreateTree(request);
    }

    public class CreateTreeResponse : ApiResponse
    {
        public long TreeId { get; set; }
        public Gid TreeGid { get; set; }
    }

    /// <summary>Adds or changes the records of a container in a tree (the tree is named by the records' Gids).</summary>
    public class API3UpdateContainerRequest : JsonItem, IServiceEndpoint<API3UpdateContainerRequest, UpdateContainerResponse>
    {
        public Container Container { get; set; }

        /// <summary>The request may be sent again when the service does not answer.</summary>
        public bool UpdateContainerCanBeRetry { get; set; }

        public UpdateContainerResponse Answer(API3UpdateContainerRequest request) => OnlineTreeService.UpdateContainer(request.Container);
    }

    public class UpdateContainerResponse : ContainerPartResponse
    {
        public ContainerPartResponse AddMediaResponse { get; set; }
        public ContainerPartResponse AddCitationRepositoriesResponse { get; set; }
        public ContainerPartResponse AddCitationSourcesResponse { get; set; }
        public ContainerPartResponse AddCitationsResponse { get; set; }
        public ContainerPartResponse UpdatePersonsResponse { get; set; }
        public ContainerPartResponse UpdateTreesResponse { get; set; }
    }

    /// <summary>Adds people (with their names) to a tree.</summary>
    public class API3CreatePersonsRequest : JsonItem, IServiceEndpoint<API3CreatePersonsRequest, AddPersonsResponse>
    {
        public long TreeId { get; set; }
        public List<TreePerson> Persons { get; set; } = new List<TreePerson>();

        public AddPersonsResponse Answer(API3CreatePersonsRequest request) => OnlineTreeService.CreatePersons(request);
    }

    public class AddPersonsResponse : ContainerPartResponse
    {
    }

    public class API3DeletePersonsRequest : JsonItem, IServiceEndpoint<API3DeletePersonsRequest, DeletePersonsResponse>
    {
        public List<MemberTreePersonGid> PersonGids { get; set; } = new List<MemberTreePersonGid>();

        public DeletePersonsResponse Answer(API3DeletePersonsRequest request) => OnlineTreeService.DeletePersons(request);
    }

    public class DeletePersonsResponse : ApiResponse
    {
    }

    public class ListPersonOptions
    {
        public bool IncludeLiving { get; set; }

        /// <summary>Only people whose given name starts with this.</summary>
        public string GivenName { get; set; }
    }

    public class ListPersonsRequest : JsonItem
    {
        public Gid TreeGid { get; set; }
        public ListPersonOptions Options { get; set; }
        public string Page { get; set; }
        public string Rows { get; set; }
    }

    /// <summary>Lists the people of a tree, a page at a time.</summary>
    public class API3ListPersonsRequest : ListPersonsRequest, IServiceEndpoint<ListPersonsRequest, ListPersonsResponse>
    {
        public ListPersonsResponse Answer(ListPersonsRequest request) => OnlineTreeService.ListPersons(request);
    }

    public class ListPersonsResponse : ApiResponse
    {
        public Container Container { get; set; }
    }

    public class API3DeleteTreesRequest : JsonItem, IServiceEndpoint<API3DeleteTreesRequest, DeleteTreesResponse>
    {
        public List<long> TreeIds { get; set; } = new List<long>();

        public DeleteTreesResponse Answer(API3DeleteTreesRequest request) => OnlineTreeService.DeleteTrees(request);
    }

    public class DeleteTreesResponse : ApiResponse
    {
    }

    /// <summary>Links media to people, with the part of the picture that shows each.</summary>
    public class API3CreateMediaTagsRequest : JsonItem, IServiceEndpoint<API3CreateMediaTagsRequest, CreateMediaTagsResponse>
    {
        public List<MediaTag> Tags { get; set; } = new List<MediaTag>();

        public CreateMediaTagsResponse Answer(API3CreateMediaTagsRequest request) => OnlineTreeService.CreateMediaTags(request);
    }

    public class CreateMediaTagsResponse : ApiResponse
    {
    }
}
