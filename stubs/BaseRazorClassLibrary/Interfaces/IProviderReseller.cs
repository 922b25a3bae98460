// Stand-in for the portal's shared library.
namespace BaseRazorClassLibrary.Interfaces;

/// <summary>
/// A provider's section of the reseller creation screen.
/// </summary>
public interface IProviderReseller
{
    Task<bool> IsFormValid();
}
