// Stand-in for the portal's shared library: the API's relative routes.
namespace BaseRazorClassLibrary.Routes;

public static class ProvidersEndpoints
{
    public static string GetProviderInstance(Guid providerInstanceId) => $"/v1/Providers/Instances/{providerInstanceId}";
}

public static class ProviderInstancesEndpoints
{
    public static string ProviderInstance(Guid providerInstanceId) => $"/v1/ProviderInstances/{providerInstanceId}";
}

public static class ResellersEndpoints
{
    public static string UpdateEmailRecipients(Guid resellerId, Guid providerInstanceId) => $"/v1/Resellers/{resellerId}/ProviderInstances/{providerInstanceId}/EmailRecipients";
}
