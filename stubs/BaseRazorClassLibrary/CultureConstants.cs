// Stand-in for the portal's shared library.
namespace BaseRazorClassLibrary.Constants;

public static class CultureConstants
{
    /// <summary>
    /// ISO currency code to its label.
    /// </summary>
    public static readonly Dictionary<string, string> CurrencyMapping = new()
    {
        { "EUR", "Euro" },
        { "USD", "US Dollar" },
        { "GBP", "Pound Sterling" }
    };
}
