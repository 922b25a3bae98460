/*
 * Customer data whose only serialized member is ProviderData, which is always the empty JSON
 * object "{}". The margin and offer-type members carry JsonIgnore, so they serve the form and its
 * validation but never reach the JSON payload.
 */
using BaseRazorClassLibrary.Enumerations;
using BaseRazorClassLibrary.Interfaces;
using BaseRazorClassLibrary.Models;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Generic.RazorClassLibrary.ViewModels
{
    public class GenericCustomerViewModel
    {
        public string ProviderData { get => "{}"; }

        /// <summary>
        /// ValidateComplexType makes Blazor's object-graph validator check the rules declared
        /// inside Margin as well.
        /// </summary>
        [ValidateComplexType]
        [JsonIgnore]
        public PriceMargin Margin { get; set; } = new PriceMargin(null, null);

        [JsonIgnore]
        public List<OfferType> OfferTypes { get; set; } = new List<OfferType>();

        /// <summary>
        /// Each call builds a new list holding only Segment.Commercial.
        /// </summary>
        public static List<Segment> GetProviderCustomerSegments()
        {
            return new List<Segment>
            { Segment.Commercial };
        }

        [ValidateComplexType]
        [JsonIgnore]
        public List<PriceMargin> PriceMargins { get; set; } = new List<PriceMargin>();
    }
}
