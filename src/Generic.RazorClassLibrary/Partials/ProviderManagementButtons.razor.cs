/*
 * Code-behind for a component that takes a provider id and an instance id as parameters and, in
 * EditProviderInstance, navigates to that instance's page under /Providers/Generic.
 */
using BaseRazorClassLibrary.Shared.ResourceFiles;

using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;

namespace Generic.RazorClassLibrary.Partials;

public partial class ProviderManagementButtons
{
    [Parameter] public string ProviderId { get; set; }
    [Parameter] public string ProviderInstanceId { get; set; }

    [Inject] private IStringLocalizer<Resources> localizer { get; set; }
    [Inject] private IConfiguration Configuration { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    
    /// <summary>
    /// Both ids go into the path exactly as given, so a null parameter leaves an empty segment in
    /// the URL.
    /// </summary>
    private void EditProviderInstance() 
        => NavigationManager.NavigateTo($"/Providers/Generic/{ProviderId}/Instances/{ProviderInstanceId}");
}
