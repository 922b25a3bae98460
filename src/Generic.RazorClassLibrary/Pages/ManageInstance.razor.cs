/*
 * Backs the page that edits a single provider instance. On load it fetches the instance and
 * unpacks its JSON ProviderData, so that Recipients and Currency can be bound through an
 * EditContext. Submit validates the form, uploads a newly chosen image first if there is one, and
 * then saves. The save writes the edited recipients back into the JSON and sends the instance
 * through IGenericProviderService. Any failure from upload or save surfaces as an exception
 * message in the errors list.
 */
using Generic.RazorClassLibrary.Services;
using BaseRazorClassLibrary.Enums;
using BaseRazorClassLibrary.Models;
using BaseRazorClassLibrary.Shared;
using BaseRazorClassLibrary.Shared.ResourceFiles;
using BaseRazorClassLibrary.ViewModels;
using Generic.RazorClassLibrary.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System.Net.Http.Json;

namespace Generic.RazorClassLibrary.Pages;

[Authorize(Roles="csp")]
[Route("/Providers/Generic/{ProviderId}/Instances/{ProviderInstanceId}")]
public partial class ManageInstance : ComponentWithCancellationToken
{
    
    [Inject]
    private NavigationManager NavigationManager { get; set; } = default!;

    [Inject]
    private IStringLocalizer<BaseRazorClassLibrary.Shared.ResourceFiles.Resources> generalLocalizer { get; set; } = null!;

    [Inject]
    private IStringLocalizer<Generic.RazorClassLibrary.Shared.ResourceFiles.Resources> localizer { get; set; } = null!;

    [Parameter]
    public string ProviderId { get; set; }

    [Parameter]
    public string ProviderInstanceId { get; set; }

    [Inject]
    private IGenericProviderService genericProviderService { get; set; } = null!;

    private bool isInitializing = true;

    private ProviderInstanceViewModel providerInstance;
    private ImageFile imageFile = null;
    /// <summary>
    /// Created in OnInitializedAsync over providerInstance; Submit relies on it existing before it
    /// is called.
    /// </summary>
    private EditContext editContext = null!;    
    private List<string> errors = new();
    private string fileError;
    private bool isSaving;
    private bool showSuccessMessage;
    private bool showErrorMessage = false;

    /// <summary>
    /// Kept from load so that fields the form does not edit, such as TenantId, survive when the
    /// JSON is serialized again on save.
    /// </summary>
    private ProviderDataViewModel providerData;
    private bool imageChanged;

    protected override async Task OnInitializedAsync()
    {
        // Guid.Parse throws if the route value is not a valid GUID, so the page cannot load for
        // malformed ids.
        providerInstance = await genericProviderService.GetProviderInstanceById(Guid.Parse(ProviderInstanceId), ComponentCancellationToken);

        providerData = Newtonsoft.Json.JsonConvert.DeserializeObject<ProviderDataViewModel>(providerInstance.ProviderData);
        // Copying the JSON values onto the view model lets the form bind them like ordinary
        // properties.
        providerInstance.Recipients = providerData.Recipients;
        providerInstance.Currency = providerData.BillingCurrency;

        editContext = new EditContext(providerInstance);

        // Set only after the EditContext exists, so markup gated on this flag never sees a null
        // context.
        isInitializing = false;
    }

    private async Task OnFileChange(ImageFile file)
    {
        fileError = string.Empty;
        imageFile = file;
        imageChanged = true;
    }

    private async Task OnFileError(Exception ex)
    {
        fileError = localizer["ProviderImageError"];
    }

    private async Task Submit()
    {

        // A new list each time, so messages from an earlier failed attempt do not linger.
        errors = new();
        //Validate form and show errors if any
        if (!editContext.Validate())
        {
            showErrorMessage = true;
            return;
        }

        isSaving = true;

        try
        {
            // With no new image selected, the existing URL is saved unchanged.
            var imageFileUrl = providerInstance.ImageUrl;
            if (imageFile != null)
            {
                // Upload runs before the save so the saved instance points at the new image; an
                // upload failure aborts the save.
                imageFileUrl = await UploadImage(imageFile);
            }
            await SaveProviderInstance(imageFileUrl);
        }
        catch (Exception ex)
        {
            errors.Add(ex.Message);
            showErrorMessage = true;

        }
        finally
        {
            // Runs on success and on failure, so the saving state never stays stuck on.
            isSaving = false;
        }
    }

    private async Task SaveProviderInstance(string imageFileUrl)
    {
        providerInstance.ImageUrl = imageFileUrl;

        // Only Recipients flows back here; the other JSON fields keep their loaded values.
        providerData.Recipients = providerInstance.Recipients;

        providerInstance.ProviderData = Newtonsoft.Json.JsonConvert.SerializeObject(providerData);

                
        var result = await genericProviderService.UpdateProviderInstance(providerInstance, ComponentCancellationToken);
        if (result != null && result.Content != null)
        {         
            if (result.IsSuccessStatusCode)
            {
                showSuccessMessage = true;
            }
            else
            {
                var error = await result.Content.ReadFromJsonAsync<ErrorResponseViewModel>();
                if (error != null)
                {
                    // A duplicate-entity error gets a localized message; any other error type
                    // shows the server's description.
                    if (error.Type == "EntityAlreadyExistsException")
                    {
                        throw new Exception(localizer["ProviderIdentifierAlreadyExists"]);
                    }
                    throw new Exception(error.Description);
                }
                else
                {
                    throw new Exception(generalLocalizer["InvalidFormMessage"]);
                }
            }
        }
        else
        {
            throw new Exception(generalLocalizer["InvalidFormMessage"]);
        }
    }

    private async Task<string> UploadImage(ImageFile imageFile)
    {
        var result = await genericProviderService.UploadProviderInstanceImage(imageFile, ComponentCancellationToken);
        if (result != null && result.Content != null)
        {
            if (result.IsSuccessStatusCode)
            {

                // The success body is taken directly as the image URL.
                return await result.Content.ReadAsStringAsync();
            }
            else
            {
                var error = await result.Content.ReadFromJsonAsync<ErrorResponseViewModel>();
                if (error != null)
                {
                    throw new Exception(error.Description);
                }
                else
                {
                    throw new Exception(generalLocalizer["InvalidFormMessage"]);
                }
            }

        }
        else
        {
            throw new Exception(generalLocalizer["InvalidFormMessage"]);
        }
    }

    
    private void Cancel()
    {
        NavigationManager.NavigateTo("/Catalogue?tab=Providers");
    }

    private void RemoveImageSetting()
    {
        // Clears the pending selection, so the next Submit keeps the current ImageUrl.
        imageFile = null;
        imageChanged = false;
    }

    private async Task ChangeImageSetting(InputFileChangeEventArgs e)
    {
        imageFile = await resizeIBrowserFileAndGetImage(e.File);
        imageChanged = true;
    }

    private async Task<ImageFile> resizeIBrowserFileAndGetImage(IBrowserFile browserFile)
    {
        // Scales the image to fit within 1920x1080, keeping its original content type.
        var resizedImageFile = await browserFile.RequestImageFileAsync(browserFile.ContentType, 1920, 1080);
        var buffer = new byte[resizedImageFile.Size];
        // The stream allows at most 512000 bytes, and reading a resized image larger than that
        // fails.
        await using var stream = resizedImageFile.OpenReadStream(512000);
        await stream.ReadExactlyAsync(buffer);
        // For example, a PNG becomes "data:image/png;base64,..." so it can be previewed inline
        // without uploading.
        var imageDataUrl = $"data:{browserFile.ContentType};base64,{Convert.ToBase64String(buffer)}";
        
        return new ImageFile(browserFile.Name, imageDataUrl, resizedImageFile, browserFile.ContentType);
    }


    
}
