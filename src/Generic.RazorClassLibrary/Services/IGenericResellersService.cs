/*
 * Declares one async call that sets email recipients for a reseller's provider instance.
 */
namespace Generic.RazorClassLibrary.Services;

public interface IGenericResellersService
{
    Task<HttpResponseMessage> UpdateEmailRecipients(Guid resellerId, Guid providerInstanceId, string emailRecipients, CancellationToken cancellationToken);
}
