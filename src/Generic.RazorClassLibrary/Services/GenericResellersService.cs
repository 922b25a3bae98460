/*
 * Updates which email recipients a reseller has for one provider instance by sending a PATCH
 * through the authenticated named client, handing back the response without checking it.
 */
using BaseRazorClassLibrary.Extensions;
using BaseRazorClassLibrary.Routes;

namespace Generic.RazorClassLibrary.Services
{
    public class GenericResellersService : IGenericResellersService
    {
        private readonly IHttpClientFactory _clientFactory;

        public GenericResellersService(IHttpClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
        }

        /// <summary>
        /// The caller gets the raw response and must check success itself.
        /// </summary>
        public async Task<HttpResponseMessage> UpdateEmailRecipients(Guid resellerId, Guid providerInstanceId, string emailRecipients, CancellationToken cancellationToken)
        {
            var httpClient = _clientFactory.CreateClient("CloudCockpitAPIAuthenticatedClient");
            var requestUrl = ResellersEndpoints.UpdateEmailRecipients(resellerId, providerInstanceId);
            // The recipients string is serialised as a JSON string literal, so the body is a
            // quoted string rather than an object.
            return await httpClient.PatchAsJsonAsync(requestUrl, emailRecipients, cancellationToken);
        }
    }
}
