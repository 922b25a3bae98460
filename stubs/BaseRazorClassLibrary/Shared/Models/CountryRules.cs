// Stand-in for the portal's shared library.
using BaseRazorClassLibrary.ViewModels;

namespace BaseRazorClassLibrary.Shared.Models;

public class CountryRules
{
}

/// <summary>
/// A provider's section of the customer creation screen.
/// </summary>
public interface IProviderCustomer
{
    ProviderCustomerViewModel ProviderCustomer { get; set; }

    bool IsFormValid();

    void UpdatedCountryValidationRules(CountryRules countryValidationRules);
}
