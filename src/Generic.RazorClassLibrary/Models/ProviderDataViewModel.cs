/*
 * Holds the tenant, billing currency and recipients that are stored as a provider instance's JSON
 * data.
 */
namespace Generic.RazorClassLibrary.Models;
public class ProviderDataViewModel
{
    public Guid TenantId { get; set; }
    public string BillingCurrency { get; set; }
    public string Recipients { get; set; }   
}
