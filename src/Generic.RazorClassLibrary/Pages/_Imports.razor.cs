using BaseRazorClassLibrary.Shared.Layouts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using Generic.RazorClassLibrary;
namespace Generic.RazorClassLibrary.Pages;
/// <summary>
/// Applies the private layout to the components in this namespace.
/// </summary>
[Layout(typeof(PrivateLayout))]
public class _Imports : ComponentBase
{
}
