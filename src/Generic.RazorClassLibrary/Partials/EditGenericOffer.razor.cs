/*
 * Edits an offer supplied by the parent component, for users in the "csp" role. On submit it
 * uploads any attached image first and writes the returned URL onto the offer, then sends the
 * whole offer to the offers service, so the saved offer refers to the new image. Both calls use
 * the base class's cancellation token. The boolean fields and errorModel hold the saving, success
 * or error state the markup shows, and RefreshForm clears the success state and reinitializes the
 * child form.
 */
using System;
using System.Threading.Tasks;
using BaseRazorClassLibrary.Exceptions;
using BaseRazorClassLibrary.Services;
using BaseRazorClassLibrary.Shared;
using BaseRazorClassLibrary.Shared.ResourceFiles;
using BaseRazorClassLibrary.ViewModels;
using BaseRazorClassLibrary.ViewModels.Offers;
using Generic.RazorClassLibrary.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Generic.RazorClassLibrary.Partials;

[Authorize(Roles = "csp")]
public partial class EditGenericOffer : ComponentWithCancellationToken
{
    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject] private IStringLocalizer<Resources> generalLocalizer { get; set; }
    
    [Inject] private IStringLocalizer<Shared.ResourceFiles.Resources> localizer { get; set; }

    [Inject]
    private IOffersService offersService { get; set; }

    [Inject]
    private IGenericOfferService genericOfferService { get; set; }
    
    [Parameter]
    public Guid ProviderInstanceId { get; set; }

    [Parameter]
    public string BillingCurrency { get; set; }

    [Parameter]
    public EditableOfferViewModel Offer { get; set; }

    private bool isInitializing = true;
    private bool isSaving = false;
    private bool showSuccessMessage = false;
    private ErrorResponseViewModel errorModel;
    private GenericOfferForm form;

    protected override async Task OnInitializedAsync()
    {
        isInitializing = false;
    }

    private async Task Submit()
    {
        isSaving = true;

        try
        {
            // The upload must finish before UpdateOffer so the update carries the new ImageUrl;
            // with no file, the existing ImageUrl is sent unchanged.
            if (Offer.ImageFile != null)
            {
                Offer.ImageUrl = await genericOfferService.UploadOfferImage(Offer.ImageFile, ComponentCancellationToken);
            }

            await offersService.UpdateOffer(Offer, ComponentCancellationToken);
            showSuccessMessage = true;
        }
        catch (ApiErrorException ex)
        {
            // API errors keep the server's error response; any other exception gets a generic
            // localized message instead.
            errorModel = ex.ErrorResponse;
        }
        catch (Exception)
        {
            errorModel = new ErrorResponseViewModel
            {
                LocalizedDescription = generalLocalizer["ErrorSavingGenericOffer"]
            };
        }
        finally
        {
            // Cleared in finally so the saving state ends after success and after either kind of
            // failure.
            isSaving = false;
        }
    }

    private void RedirectToOffers()
    {
        NavigationManager.NavigateTo("/Offers", forceLoad: false);
    }
    
    private void RefreshForm()
    {
        showSuccessMessage = false;
        
        // When form is null there is nothing to reset, and only the success message is hidden.
        if (form != null)
        {
            form.Dispose();
            form.InitializeForm();
        }
    }
}
