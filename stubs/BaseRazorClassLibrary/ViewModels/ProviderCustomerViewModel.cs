// Stand-in for the portal's shared library.
using BaseRazorClassLibrary.Models;

namespace BaseRazorClassLibrary.ViewModels;

public class ProviderCustomerViewModel
{
    public PriceMargin? Margin { get; set; }
    public Dictionary<string, PriceMargin> OfferTypeMargins { get; set; } = new();
    public string? ProviderCustomerData { get; set; }
}
