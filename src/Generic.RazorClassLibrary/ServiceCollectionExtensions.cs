/*
 * Registers the library's services as scoped, so each scope gets one set of instances.
 */
using BaseRazorClassLibrary.Services;
using Generic.RazorClassLibrary.Services;
using Microsoft.Extensions.DependencyInjection;

namespace Generic.RazorClassLibrary;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the library's services; the host registers the named HttpClient they create.
    /// </summary>
    public static IServiceCollection AddGenericRazorClassLibrary(this IServiceCollection services)
    {
        services.AddScoped<IGenericProviderService, GenericProviderService>();
        // GenericOfferService is registered as itself so that both interface registrations below
        // resolve the same per-scope instance. Registering each interface against the class
        // separately would create two instances.
        services.AddScoped<GenericOfferService>();
        services.AddScoped<IGenericOfferService>(provider => provider.GetRequiredService<GenericOfferService>());
        services.AddScoped<IOffersService>(provider => provider.GetRequiredService<GenericOfferService>());
        services.AddScoped<IGenericResellersService, GenericResellersService>();
        return services;
    }
}
