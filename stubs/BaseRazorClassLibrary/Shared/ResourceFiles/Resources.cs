// Stand-in for the portal's shared library: the type behind the general localizer.
namespace BaseRazorClassLibrary.Shared.ResourceFiles;

public class Resources
{
}
