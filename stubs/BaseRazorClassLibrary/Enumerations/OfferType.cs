// Stand-in for the portal's shared library.
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace BaseRazorClassLibrary.Enumerations;

[TypeConverter(typeof(EnumerationTypeConverter<OfferType>))]
[JsonConverter(typeof(EnumerationJsonConverter<OfferType>))]
public class OfferType : Enumeration
{
    public static readonly OfferType License = new("License");
    public static readonly OfferType Software = new("Software");

    private OfferType(string name) : base(name) { }

    public static List<OfferType> List() => GetAll<OfferType>();
}
