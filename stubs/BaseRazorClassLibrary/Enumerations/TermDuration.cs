// Stand-in for the portal's shared library.
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace BaseRazorClassLibrary.Enumerations;

[TypeConverter(typeof(EnumerationTypeConverter<TermDuration>))]
[JsonConverter(typeof(EnumerationJsonConverter<TermDuration>))]
public class TermDuration : Enumeration
{
    public static readonly TermDuration NoTerm = new("NoTerm", 0);
    public static readonly TermDuration OneMonth = new("OneMonth", 1);
    public static readonly TermDuration OneYear = new("OneYear", 12);
    public static readonly TermDuration ThreeYears = new("ThreeYears", 36);

    private TermDuration(string name, int months) : base(name) => Months = months;

    public int Months { get; }

    public static List<TermDuration> List() => GetAll<TermDuration>();

    /// <summary>
    /// A term can be billed at any frequency that is not longer than the term itself.
    /// </summary>
    public List<BillingFrequency> GetAllowedBillingFrequencies()
        => BillingFrequency.List().Where(frequency => frequency.Months <= Months).ToList();
}
