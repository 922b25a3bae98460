// Stand-in for the portal's shared library.
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace BaseRazorClassLibrary.Enumerations;

[TypeConverter(typeof(EnumerationTypeConverter<BillingType>))]
[JsonConverter(typeof(EnumerationJsonConverter<BillingType>))]
public class BillingType : Enumeration
{
    public static readonly BillingType License = new("License");
    public static readonly BillingType Usage = new("Usage");

    private BillingType(string name) : base(name) { }

    public static List<BillingType> List() => GetAll<BillingType>();
}
