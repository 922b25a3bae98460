// Stand-in for the portal's shared library.
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace BaseRazorClassLibrary.Enumerations;

[TypeConverter(typeof(EnumerationTypeConverter<MarginRule>))]
[JsonConverter(typeof(EnumerationJsonConverter<MarginRule>))]
public class MarginRule : Enumeration
{
    /// <summary>A percentage added on top of the cost price: 0 to 999.</summary>
    public static readonly MarginRule Markup = new("Markup", 999);
    /// <summary>A share of the sales price: 0 up to, not including, 100.</summary>
    public static readonly MarginRule Margin = new("Margin", 99.99m);

    private MarginRule(string name, decimal maximumValue) : base(name) => MaximumValue = maximumValue;

    public decimal MaximumValue { get; }

    public static List<MarginRule> List() => GetAll<MarginRule>();
}
