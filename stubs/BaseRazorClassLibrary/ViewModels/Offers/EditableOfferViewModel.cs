// Stand-in for the portal's shared library.
using System.Text.Json.Serialization;
using BaseRazorClassLibrary.Enumerations;
using BaseRazorClassLibrary.Models;

namespace BaseRazorClassLibrary.ViewModels.Offers;

/// <summary>
/// An offer as the edit form binds it.
/// </summary>
public class EditableOfferViewModel
{
    public Guid? Id { get; set; }
    public Guid ProviderInstanceId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string ProviderOfferId { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string? ImageUrl { get; set; }
    [JsonIgnore]
    public ImageFile? ImageFile { get; set; }
    public bool IsAddon { get; set; }
    public List<string> PreRequisites { get; set; } = new();
    public int? MinQuantity { get; set; }
    public int? MaxQuantity { get; set; }
    public decimal? ListPrice { get; set; }
    public decimal? ERPPrice { get; set; }
    public OfferType OfferType { get; set; } = OfferType.License;
    public BillingType BillingType { get; set; } = BillingType.License;
    public List<TermDuration> Terms { get; set; } = new();
    public List<BillingFrequency> BillingFrequencies { get; set; } = new();
}
