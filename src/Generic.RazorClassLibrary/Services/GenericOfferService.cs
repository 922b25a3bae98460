/*
 * Sends offer creation, update and image upload requests to the API through the named
 * authenticated HttpClient. Creation hands the raw response back to the caller. Update and upload
 * check the status themselves: on failure they throw ApiErrorException built from the JSON error
 * body, or a plain Exception when no body or error object is available. UpdateOffer forwards to
 * UpdateGenericOffer, so the same code serves both interfaces.
 */
using BaseRazorClassLibrary.Exceptions;
using BaseRazorClassLibrary.Models;
using BaseRazorClassLibrary.Services;
using BaseRazorClassLibrary.ViewModels;
using BaseRazorClassLibrary.ViewModels.Offers;
using Generic.RazorClassLibrary.ViewModels;
using System.Net.Http.Json;

namespace Generic.RazorClassLibrary.Services
{
    public class GenericOfferService : IGenericOfferService, IOffersService
    {
        private readonly IHttpClientFactory _clientFactory;

        public GenericOfferService(IHttpClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
        }

        public async Task<HttpResponseMessage> SubmitGenericOfferCreation(GenericOfferViewModel model, CancellationToken cancellationToken)
        {
            // The relative request URL relies on the base address configured for this named client
            // in the factory.
            var httpClient = _clientFactory.CreateClient("CloudCockpitAPIAuthenticatedClient");
            var requestUrl = "/v1/Offers";
            // The response is returned unchecked, so the caller must read the status code and
            // dispose the message.
            return await httpClient.PostAsJsonAsync(requestUrl, model, cancellationToken);
        }

        public async Task UpdateGenericOffer(EditableOfferViewModel model, CancellationToken cancellationToken)
        {
            var httpClient = _clientFactory.CreateClient("CloudCockpitAPIAuthenticatedClient");
            var requestUrl = "/v1/Offers";
            var httpResponseMessage = await httpClient.PutAsJsonAsync(requestUrl, model, cancellationToken);

            if (httpResponseMessage is not null && httpResponseMessage.Content is not null)
            {
                if (httpResponseMessage.IsSuccessStatusCode is false)
                {
                    // If the failure body deserializes to null, a plain Exception is thrown
                    // instead; a body that is not valid JSON lets the deserializer's exception
                    // surface.
                    var errorResponse = await httpResponseMessage.Content.ReadFromJsonAsync<ErrorResponseViewModel>();
                    if (errorResponse is not null) { throw new ApiErrorException(errorResponse); } else { throw new Exception(); }
                }
            }
            else
            {
                throw new Exception();
            }
        }

        public Task UpdateOffer(EditableOfferViewModel model, CancellationToken cancellationToken)
            => UpdateGenericOffer(model, cancellationToken);

        public async Task<string> UploadOfferImage(ImageFile file, CancellationToken cancellationToken)
        {
            var httpClient = _clientFactory.CreateClient("CloudCockpitAPIAuthenticatedClient");
            var requestUrl = "/v1/Offers/upload-generic-offer-image";

            using var multipartContent = new MultipartFormDataContent();
            // The file size is both the largest stream OpenReadStream will allow and the buffer
            // size; Convert.ToInt32 throws OverflowException above int.MaxValue. For example, a 2
            // MB image gives a buffer of 2,097,152 bytes.
            var streamContent = new StreamContent(file.File.OpenReadStream(file.File.Size), Convert.ToInt32(file.File.Size));
            streamContent.Headers.Add("Content-Type", file.File.ContentType);
            // The API receives the file under the form field "imageFile", with file.Name as the
            // file name.
            multipartContent.Add(streamContent, "imageFile", file.Name);
            using var httpResponse = await httpClient.PostAsync(requestUrl, multipartContent, cancellationToken);

            if(httpResponse is not null && httpResponse.Content is not null)
            {
                if (httpResponse.IsSuccessStatusCode)
                {
                    // The success body is returned as raw text and is not parsed as JSON.
                    return await httpResponse.Content.ReadAsStringAsync();
                }
                else
                {
                    var errorResponse = await httpResponse.Content.ReadFromJsonAsync<ErrorResponseViewModel>();
                    if (errorResponse is not null) { throw new ApiErrorException(errorResponse); } else { throw new Exception(); }
                }
            }
            else
            {
                throw new Exception();
            }
        }
    }
}
