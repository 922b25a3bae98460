/*
 * Form model for creating or editing an offer, checked with DataAnnotations and resource-based
 * error messages. The Default constants supply the bounds for the Range attributes, and quantities
 * and prices are nullable so that an empty field fails Required instead of silently becoming zero.
 */
using BaseRazorClassLibrary.Enumerations;
using Generic.RazorClassLibrary.Shared.ResourceFiles;
using System.ComponentModel.DataAnnotations;

namespace Generic.RazorClassLibrary.ViewModels
{
    public class GenericOfferViewModel
    {
        /// <summary>
        /// The quantity bounds are inclusive: 1 through 999,999,999.
        /// </summary>
        public const int DefaultMinQuantity = 1;
        public const int DefaultMaxQuantity = 999999999;
        /// <summary>
        /// 000000.00 is simply 0.0, so negative prices fail the Range check.
        /// </summary>
        public const double DefaultMinPrice = 000000.00;
        public const double DefaultMaxPrice = 999999999.99;

        /// <summary>
        /// Id is nullable, unlike the Guid fields that are required.
        /// </summary>
        public Guid? Id { get; set; }
        public string ImageUrl {  get; set; }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.OfferProviderInstanceIdRequired))]
        public Guid ProviderInstanceId { get; set; }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.OfferNameRequired))]
        [MaxLength(255, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.OfferNameMaxLength))]
        public string Name { get; set; } = string.Empty;

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.OfferProviderOfferIdRequired))]
        [MaxLength(255, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.OfferProviderOfferIdMaxLength))]
        public string ProviderOfferId { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public bool IsAddon { get; set; }

        /// <summary>
        /// Range lets null through, so Required is what rejects an empty value. A set value must
        /// lie between 1 and 999,999,999.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.OfferMaxQuantityRequired))]
        [Range(GenericOfferViewModel.DefaultMinQuantity, GenericOfferViewModel.DefaultMaxQuantity, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.OfferMaxQuantityRange))]
        public int? MaxQuantity { get; set; }

        /// <summary>
        /// With double bounds, Range compares the decimal as a double. 12.50 passes, while -1 or
        /// 1,000,000,000 gives the OfferListPriceRange message.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.OfferListPriceRequired))]
        [Range(GenericOfferViewModel.DefaultMinPrice, GenericOfferViewModel.DefaultMaxPrice, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.OfferListPriceRange))]
        public decimal? ListPrice { get; set; }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.OfferERPPriceRequired))]
        [Range(GenericOfferViewModel.DefaultMinPrice, GenericOfferViewModel.DefaultMaxPrice, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.OfferERPPriceRange))]
        public decimal? ERPPrice { get; set; }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.OfferOfferTypeRequired))]
        public OfferType OfferType { get; set; } = OfferType.License;

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.OfferBillingTypeRequired))]
        public BillingType BillingType { get; set; } = BillingType.License;

        /// <summary>
        /// PreRequisites, Terms and BillingFrequencies start as empty lists, so they are never null
        /// unless something sets them to null.
        /// </summary>
        public List<string> PreRequisites { get; set; } = new();

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.OfferMinQuantityRequired))]
        [Range(GenericOfferViewModel.DefaultMinQuantity, GenericOfferViewModel.DefaultMaxQuantity, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.OfferMinQuantityRange))]
        public int? MinQuantity { get; set; } = DefaultMinQuantity;

        public List<TermDuration> Terms { get; set; } = new List<TermDuration>();

        public List<BillingFrequency> BillingFrequencies { get; set; } = new List<BillingFrequency>();
    }
}
