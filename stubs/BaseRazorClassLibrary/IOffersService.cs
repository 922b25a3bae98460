// Stand-in for the portal's shared library.
using BaseRazorClassLibrary.ViewModels.Offers;

namespace BaseRazorClassLibrary.Services;

public interface IOffersService
{
    Task UpdateOffer(EditableOfferViewModel offer, CancellationToken cancellationToken);
}
