// Stand-in for the portal's shared library.
using System.Text.Json.Serialization;

namespace BaseRazorClassLibrary.Enumerations;

[JsonConverter(typeof(EnumerationJsonConverter<EntityStatus>))]
public class EntityStatus : Enumeration
{
    public static readonly EntityStatus Processing = new("Processing");
    public static readonly EntityStatus Active = new("Active");

    private EntityStatus(string name) : base(name) { }
}
