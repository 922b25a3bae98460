// Stand-in for the portal's shared library.
using System.Text.Json.Serialization;

namespace BaseRazorClassLibrary.Enumerations;

[JsonConverter(typeof(EnumerationJsonConverter<Segment>))]
public class Segment : Enumeration
{
    public static readonly Segment Commercial = new("Commercial");

    private Segment(string name) : base(name) { }
}
