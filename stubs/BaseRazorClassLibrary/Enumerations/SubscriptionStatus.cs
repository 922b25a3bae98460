// Stand-in for the portal's shared library.
using System.Text.Json.Serialization;

namespace BaseRazorClassLibrary.Enumerations;

[JsonConverter(typeof(EnumerationJsonConverter<SubscriptionStatus>))]
public class SubscriptionStatus : Enumeration
{
    public static readonly SubscriptionStatus Active = new("Active");
    public static readonly SubscriptionStatus Cancelled = new("Cancelled");

    private SubscriptionStatus(string name) : base(name) { }
}
