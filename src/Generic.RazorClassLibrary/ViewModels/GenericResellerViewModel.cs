/*
 * Holds a reseller's editable settings for one provider instance and converts them into a
 * ProviderReseller. Offer types and price margins sit in two parallel lists that are paired by
 * position into a name-keyed dictionary. Provider data is serialized to JSON on the way out, and
 * stored JSON is parsed back to recover email recipients.
 */
using BaseRazorClassLibrary.Enumerations;
using BaseRazorClassLibrary.Models;
using Generic.RazorClassLibrary.ViewModels;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Microsoft.RazorClassLibrary.ViewModels;

public class GenericResellerViewModel{

    public GenericResellerViewModel()
    {
        
    }
    
    public Guid ProviderInstanceId { get; set; }
    
    public string? ProviderResellerId { get; set; }

    /// <summary>
    /// Pairs OfferTypes[i].Name with PriceMargins[i], so both lists must stay in the same order;
    /// for example, types [A, B] with margins [m1, m2] give {A: m1, B: m2}.
    /// </summary>
    public Dictionary<string, PriceMargin>? OfferTypeMargins
    {
        get
        {
            Dictionary<string, PriceMargin>? offerTypeMargins = null;

            // Returns null rather than a partial map when the list lengths differ; two offer types
            // with the same name make Add throw.
            if ((OfferTypes is not null)
                && (PriceMargins is not null) && (OfferTypes.Count == PriceMargins.Count))
            {
                offerTypeMargins = new Dictionary<string, PriceMargin>(OfferTypes.Count);

                for (var i = 0; i < OfferTypes.Count; i++)
                {
                    offerTypeMargins.Add(OfferTypes[i].Name, PriceMargins[i]);
                }
            }

            return offerTypeMargins;
        }
    }

    /// <summary>
    /// To Provider Reseller
    /// </summary>
    public static ProviderReseller? ToProviderReseller(GenericResellerViewModel providerResellerViewModel)
    {
        if (providerResellerViewModel == null)
        {
            return null;
        }
        
        // OfferTypeMargins may be passed as null here, and ProviderData is stored as a JSON
        // string.
        return new ProviderReseller(providerResellerViewModel.ProviderInstanceId, providerResellerViewModel.PriceMargin, providerResellerViewModel.OfferTypeMargins, providerResellerViewModel.ProviderResellerId, JsonConvert.SerializeObject(providerResellerViewModel.ProviderData), providerResellerViewModel.Status);
    }

    /// <summary>
    /// Get Email Recipients
    /// </summary>
    public static List<EmailRecipient> GetEmailRecipients(string serializedResellerProviderData)
    {
        ResellerProviderDataViewModel? resellerProviderData = null;
        List<EmailRecipient>? emailRecipients = null;
                
        if (!string.IsNullOrEmpty(serializedResellerProviderData))
        {
            // The deserializer can return null, for example for the JSON text null, which the next
            // check handles.
            resellerProviderData = JsonConvert.DeserializeObject<ResellerProviderDataViewModel>(serializedResellerProviderData);
        }

        if (resellerProviderData is not null && !string.IsNullOrEmpty(resellerProviderData.EmailRecipients))
        {
            // EmailRecipients is itself a JSON string nested inside the provider data, so it needs
            // a second deserialization.
            emailRecipients = JsonConvert.DeserializeObject<List<EmailRecipient>>(resellerProviderData.EmailRecipients);
        }

        // Missing or empty data gives an empty list instead of null.
        return emailRecipients ?? new List<EmailRecipient>();
    }
    
    /// <summary>
    /// ProviderData
    /// </summary>
    public ResellerProviderDataViewModel ProviderData { get; set; } = new ResellerProviderDataViewModel();

    /// <summary>
    /// Price Margin
    /// </summary>
    [ValidateComplexType]
    public PriceMargin PriceMargin { get; set; } = new PriceMargin();

    /// <summary>
    /// Offer Types
    /// </summary>
    public List<OfferType> OfferTypes { get; set; } = new();

    /// <summary>
    /// Offer Type Margins
    /// </summary>
    [ValidateComplexType]
    public List<PriceMargin> PriceMargins { get; set; } = new List<PriceMargin>();
    
    /// <summary>
    /// EntityStatus
    /// </summary>
    public EntityStatus Status { get; set; } = EntityStatus.Processing;
    
}
