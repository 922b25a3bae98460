/*
 * Wraps the API calls for provider instances: creation, image upload, fetch by id and update, each
 * on a fresh named authenticated client from the factory. Apart from the fetch, every method
 * returns the raw HttpResponseMessage, so checking the status and disposing the response falls to
 * the caller.
 */
using BaseRazorClassLibrary.Models;
using BaseRazorClassLibrary.Requests.Providers.Commands;
using Generic.RazorClassLibrary.Models;
using System.Net.Http.Json;
using BaseRazorClassLibrary.Routes;

namespace Generic.RazorClassLibrary.Services
{
    public class GenericProviderService : IGenericProviderService
    {
        private readonly IHttpClientFactory _clientFactory;

        public GenericProviderService(IHttpClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
        }

        public async Task<HttpResponseMessage> SubmitInstanceCreation(CreateProviderInstanceCommand command, CancellationToken cancellationToken)
        {
            var httpClient = _clientFactory.CreateClient("CloudCockpitAPIAuthenticatedClient");
            var requestUrl = "/v1/Providers/CreateInstance";
            return await httpClient.PostAsJsonAsync(requestUrl, command, cancellationToken);
        }

        public async Task<HttpResponseMessage> UploadProviderInstanceImage(ImageFile file, CancellationToken cancellationToken)
        {
            var httpClient = _clientFactory.CreateClient("CloudCockpitAPIAuthenticatedClient");
            var requestUrl = "/v1/Providers/UploadProviderInstanceImage";

            using var multipartContent = new MultipartFormDataContent();
            var streamContent = new StreamContent(file.File.OpenReadStream(file.File.Size), Convert.ToInt32(file.File.Size));
            streamContent.Headers.Add("Content-Type", file.File.ContentType);
            multipartContent.Add(streamContent, "imageFile", file.Name);

            // The multipart content is disposed only when the method ends, after the awaited send
            // has finished with the stream.
            return await httpClient.PostAsync(requestUrl, multipartContent, cancellationToken);
        }

        public async Task<ProviderInstanceViewModel?> GetProviderInstanceById(Guid providerInstanceId, CancellationToken cancellationToken)
        {
            var httpClient = _clientFactory.CreateClient("CloudCockpitAPIAuthenticatedClient");
            var requestUrl = ProvidersEndpoints.GetProviderInstance(providerInstanceId);
            // GetFromJsonAsync throws HttpRequestException on a non-success status. It returns
            // null only when the body is the JSON literal null.
            return await httpClient.GetFromJsonAsync<ProviderInstanceViewModel>(requestUrl, cancellationToken);
        }

        public async Task<HttpResponseMessage> UpdateProviderInstance(ProviderInstanceViewModel providerInstance, CancellationToken cancellationToken)
        {
            var httpClient = _clientFactory.CreateClient("CloudCockpitAPIAuthenticatedClient");
            // The URL is built from providerInstance.Id, so Id must hold the target instance; the
            // whole model, Id included, travels as the PUT body.
            var requestUrl = ProviderInstancesEndpoints.ProviderInstance(providerInstance.Id);
            return await httpClient.PutAsJsonAsync(requestUrl, providerInstance, cancellationToken);
        }
    }
}
