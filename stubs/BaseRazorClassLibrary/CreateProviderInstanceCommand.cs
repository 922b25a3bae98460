// Stand-in for the portal's shared library.
using BaseRazorClassLibrary.Enumerations;

namespace BaseRazorClassLibrary.Requests.Providers.Commands;

public class CreateProviderInstanceCommand
{
    public string ProviderId { get; set; } = string.Empty;
    public string Alias { get; set; } = string.Empty;
    public string? ImageUrl { get; set; }
    public List<OfferType> OfferTypes { get; set; } = new();
    public List<string> SupportedCountries { get; set; } = new();
    public string? ProviderData { get; set; }
}
