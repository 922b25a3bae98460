/*
 * Declares async operations on provider instances: creating one from a command, uploading its
 * image, fetching one by id, and updating it.
 */
using BaseRazorClassLibrary.Models;
using BaseRazorClassLibrary.Requests.Providers.Commands;
using Generic.RazorClassLibrary.Models;

namespace Generic.RazorClassLibrary.Services;

public interface IGenericProviderService
{
    Task<HttpResponseMessage> SubmitInstanceCreation(CreateProviderInstanceCommand command, CancellationToken cancellationToken);
    Task<HttpResponseMessage> UploadProviderInstanceImage(ImageFile file, CancellationToken cancellationToken);
    /// <summary>
    /// Returns the same view model type that UpdateProviderInstance accepts, so a fetched instance
    /// can be edited and sent back.
    /// </summary>
    Task<ProviderInstanceViewModel> GetProviderInstanceById(Guid providerInstanceId, CancellationToken cancellationToken);
    Task<HttpResponseMessage> UpdateProviderInstance(ProviderInstanceViewModel providerInstance, CancellationToken cancellationToken);
}
