/*
 * Holds the editable fields of a provider instance for a form, with DataAnnotations rules whose
 * error messages come from the shared Resources file. Alias, InstanceProviderId, Currency and
 * Recipients start as empty strings, so a new instance fails the Required checks until the user
 * fills them in.
 */
using Generic.RazorClassLibrary.Shared.ResourceFiles;
using System.ComponentModel.DataAnnotations;

namespace Generic.RazorClassLibrary.Models
{
    public class ProviderInstanceViewModel
    {
        public Guid Id { get; set; }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.ProviderAliasRequired))]
        [MaxLength(50, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.ProviderAliasMaxLength))]
        public string Alias { get; set; } = string.Empty;

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.ProviderIdentifierRequired))]
        [MaxLength(36, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.ProviderIdentifierMaxLength))]
        public string InstanceProviderId { get; set; } = string.Empty;

        [Required]
        public Guid ProviderId { get; set; }

        /// <summary>
        /// Unlike the validated strings, ProviderData and ImageUrl have no initializer and stay
        /// null until set.
        /// </summary>
        public string ProviderData { get; set; }

        [Required(ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.ProviderCurrencyRequired))]
        [MaxLength(4, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.ProviderCurrencyMaxLength))]
        public string Currency { get; set; } = string.Empty;

        public string ImageUrl { get; set; }

        /// <summary>
        /// Seperated by semicolons
        /// </summary>
        public string Recipients { get; set; } = string.Empty;
    }
}
