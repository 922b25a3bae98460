// Stand-in for the portal's shared library.
using BaseRazorClassLibrary.Enumerations;

namespace BaseRazorClassLibrary.Models;

public class ProviderReseller(Guid providerInstanceId, PriceMargin priceMargin, Dictionary<string, PriceMargin>? offerTypeMargins, string? providerResellerId, string resellerProviderData, EntityStatus status)
{
    public Guid ProviderInstanceId { get; } = providerInstanceId;
    public PriceMargin PriceMargin { get; } = priceMargin;
    public Dictionary<string, PriceMargin>? OfferTypeMargins { get; } = offerTypeMargins;
    public string? ProviderResellerId { get; } = providerResellerId;
    public string ResellerProviderData { get; set; } = resellerProviderData;
    public EntityStatus Status { get; } = status;
}
