// Stand-in for the portal's shared library.
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace BaseRazorClassLibrary.Enumerations;

[TypeConverter(typeof(EnumerationTypeConverter<BillingFrequency>))]
[JsonConverter(typeof(EnumerationJsonConverter<BillingFrequency>))]
public class BillingFrequency : Enumeration
{
    public static readonly BillingFrequency None = new("None", 0);
    public static readonly BillingFrequency Monthly = new("Monthly", 1);
    public static readonly BillingFrequency Annual = new("Annual", 12);
    public static readonly BillingFrequency Triennial = new("Triennial", 36);

    private BillingFrequency(string name, int months) : base(name) => Months = months;

    public int Months { get; }

    public static List<BillingFrequency> List() => GetAll<BillingFrequency>();
}
