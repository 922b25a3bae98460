// Stand-in for the portal's shared library.
using BaseRazorClassLibrary.Enumerations;

namespace BaseRazorClassLibrary.ViewModels.Subscriptions;

public class SubscriptionListItem
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public SubscriptionStatus SubscriptionStatus { get; set; } = SubscriptionStatus.Active;
    public bool AutoRenewEnabled { get; set; }
}

public class SubscriptionViewModel
{
    public Guid Id { get; set; }
    public SubscriptionStatus Status { get; set; } = SubscriptionStatus.Active;
}
