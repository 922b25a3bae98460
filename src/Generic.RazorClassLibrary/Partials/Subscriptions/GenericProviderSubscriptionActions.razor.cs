/*
 * Code-behind for a subscription actions component that accepts either a list item or a full view
 * model and reduces it to an id and a status in private fields. This runs each time parameters are
 * set, and if neither source is given the user is sent to the error page.
 */
using BaseRazorClassLibrary.Enumerations;
using BaseRazorClassLibrary.Shared.ResourceFiles;
using BaseRazorClassLibrary.ViewModels.Subscriptions;

using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Generic.RazorClassLibrary.Partials.Subscriptions;

public partial class GenericProviderSubscriptionActions
{
    [Parameter] public string MenuCssClasses { get; set; }
    [Parameter] public string ItemsCssClasses { get; set; }
    [Parameter] public Guid CustomerId { get; set; }
    [Parameter] public SubscriptionListItem? SubscriptionListItem { get; set; }
    [Parameter] public SubscriptionViewModel? SubscriptionViewModel { get; set; }
    [Parameter] public EventCallback<SubscriptionListItem> CancelSubscriptionEventCallback { get; set; }
    [Inject] private NavigationManager navigationManager { get; set; }

    [Inject] private IStringLocalizer<Resources> generalLocalizer { get; set; }

    /// <summary>
    /// These fields are written only in OnParametersSetAsync. They hold their defaults until a
    /// source arrives and keep their last values when a later update passes neither.
    /// </summary>
    private Guid subscriptionId;
    private SubscriptionStatus subscriptionStatus;

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // The list item is checked first, so if both are supplied the view model is ignored.
        if (SubscriptionListItem != null)
        {
            subscriptionId = SubscriptionListItem.Id;
            subscriptionStatus = SubscriptionListItem.SubscriptionStatus;
        }
        else if (SubscriptionViewModel != null)
        {
            subscriptionId = SubscriptionViewModel.Id;
            subscriptionStatus = SubscriptionViewModel.Status;
        }
        else
        {
            navigationManager.NavigateTo("/ServiceError");
        }
    }
}
