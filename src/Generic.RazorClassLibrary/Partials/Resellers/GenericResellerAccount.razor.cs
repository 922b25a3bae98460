/*
 * Code-behind for a reseller account view that takes a reseller id and its provider record as
 * parameters and keeps a flag for whether the email recipients are being edited.
 */
using BaseRazorClassLibrary.Models;
using Generic.RazorClassLibrary.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Generic.RazorClassLibrary.Partials.Resellers;

public partial class GenericResellerAccount: ComponentBase
{
    [Parameter]
    public Guid ResellerId { get; set; }    
    [Parameter]
    public ProviderReseller ProviderReseller { get; set; }

    [Inject]
    private IStringLocalizer<Shared.ResourceFiles.Resources> localizer { get; set; }
    [Inject]
    private IStringLocalizer<BaseRazorClassLibrary.Shared.ResourceFiles.Resources> generalLocalizer { get; set; }

    /// <summary>
    /// Starts false, so the view opens out of edit mode; EmailRecipientsUpdated sets it back to
    /// false.
    /// </summary>
    public bool editEmailRecipients = false;

    public void EmailRecipientsUpdated()
    {
        editEmailRecipients = false;
    }

}
