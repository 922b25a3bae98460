/*
 * Declares the async operations for creating offers, editing them and uploading offer images. Each
 * operation takes a cancellation token, and only creation returns the raw HTTP response.
 */
using BaseRazorClassLibrary.Models;
using BaseRazorClassLibrary.ViewModels.Offers;
using Generic.RazorClassLibrary.ViewModels;

namespace Generic.RazorClassLibrary.Services;

public interface IGenericOfferService
{
    Task<HttpResponseMessage> SubmitGenericOfferCreation(GenericOfferViewModel model, CancellationToken cancellationToken);
    Task UpdateGenericOffer(EditableOfferViewModel model, CancellationToken cancellationToken);
    Task<string> UploadOfferImage(ImageFile file, CancellationToken cancellationToken);
}
