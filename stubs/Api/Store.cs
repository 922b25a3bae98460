// Stand-in for the back-end API: what it keeps, in memory.
using System.Collections.Concurrent;
using BaseRazorClassLibrary.Enumerations;
using BaseRazorClassLibrary.Models;
using BaseRazorClassLibrary.ViewModels.Offers;
using BaseRazorClassLibrary.ViewModels.Subscriptions;

namespace Api;

public class ProviderInstance
{
    public Guid Id { get; set; }
    public Guid ProviderId { get; set; }
    public string Alias { get; set; } = string.Empty;
    public string InstanceProviderId { get; set; } = string.Empty;
    public string? ProviderData { get; set; }
    public string? ImageUrl { get; set; }
    public List<OfferType> OfferTypes { get; set; } = new();
}

public class Reseller
{
    public Guid Id { get; set; }
    public List<ProviderReseller> ProviderResellers { get; set; } = new();
}

public record StoredImage(byte[] Content, string ContentType);

public class Store
{
    public ConcurrentDictionary<Guid, ProviderInstance> Instances { get; } = new();
    public ConcurrentDictionary<Guid, EditableOfferViewModel> Offers { get; } = new();
    public ConcurrentDictionary<Guid, StoredImage> Images { get; } = new();
    public ConcurrentDictionary<Guid, Reseller> Resellers { get; } = new();
    public ConcurrentDictionary<Guid, SubscriptionListItem> Subscriptions { get; } = new();
}
