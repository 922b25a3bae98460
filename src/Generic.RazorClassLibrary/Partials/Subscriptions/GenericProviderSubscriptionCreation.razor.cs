/*
 * Code-behind for a subscription creation component that takes an order as a parameter. If no
 * order is present at initialization, it raises an error flag and builds a localized error
 * description.
 */
using BaseRazorClassLibrary.ViewModels;
using BaseRazorClassLibrary.ViewModels.Orders;

using Generic.RazorClassLibrary.Shared.ResourceFiles;

using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Generic.RazorClassLibrary.Partials.Subscriptions;

public partial class GenericProviderSubscriptionCreation
{
    [Parameter]
    public OrderViewModel Order { get; set; }
    [Inject] private IStringLocalizer<BaseRazorClassLibrary.Shared.ResourceFiles.Resources> generalLocalizer { get; set; }
    [Inject] private IStringLocalizer<Resources> localizer { get; set; }

    private ErrorResponseViewModel _errorResponse;
    private bool _showErrorMessage;

    /// <summary>
    /// The check runs only once, so an order that becomes null on a later parameter update does not
    /// set the error.
    /// </summary>
    protected override void OnInitialized()
    {
        if(Order == null) {
            _showErrorMessage = true;
            _errorResponse = new ErrorResponseViewModel
            {
                LocalizedDescription = localizer["ErrorGettingOrderDetailsOnSubscriptionCreation"]
            };
            StateHasChanged();
            return;
        }
    }

}
