/*
 * Holds recipient emails as one string, serialized by Newtonsoft.Json under the name
 * "EmailRecipients".
 */
using Newtonsoft.Json;

namespace Generic.RazorClassLibrary.ViewModels
{
    public class ResellerProviderDataViewModel
    {
        [JsonProperty("EmailRecipients")]
        public string EmailRecipients { get; set; } = string.Empty;
    }
}
