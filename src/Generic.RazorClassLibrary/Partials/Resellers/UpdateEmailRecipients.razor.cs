/*
 * Edits a reseller's email recipients. On initialization, the provider record's JSON data is
 * deserialized into a view model that an EditContext tracks. IsFormValid validates that model and,
 * if it is valid, sends the recipients to the resellers service. On a successful response, the
 * returned JSON is written back to ProviderReseller and both callbacks are raised.
 */
using BaseRazorClassLibrary.Models;
using BaseRazorClassLibrary.Shared;
using Generic.RazorClassLibrary.Services;
using Generic.RazorClassLibrary.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.RazorClassLibrary.ViewModels;
using Newtonsoft.Json;

namespace Generic.RazorClassLibrary.Partials.Resellers;

public partial class UpdateEmailRecipients : ComponentWithCancellationToken
{
    [Parameter]
    public Guid ResellerId { get; set; }
    [Parameter]
    public ProviderReseller ProviderReseller { get; set; }
    [Parameter]
    public EventCallback EmailRecipientsChangedEventCallback { get; set; }
    [Parameter]
    public EventCallback<ProviderReseller> ProviderResellerChanged { get; set; }

    [Inject]
    private IGenericResellersService genericResellersService { get; set; }

    public GenericResellerViewModel Reseller { get; set; } = new GenericResellerViewModel();
    public EditContext editContext;
    public bool isEditing = false;

    protected override void OnInitialized()
    {
        Reseller.ProviderData = JsonConvert.DeserializeObject<ResellerProviderDataViewModel>(ProviderReseller.ResellerProviderData);
        // The EditContext wraps ProviderData, so ProviderData must be assigned first; validation
        // then applies to the deserialized object.
        editContext = new EditContext(Reseller.ProviderData);
    }


    public async Task<bool> IsFormValid()
    {
        // isEditing stays true for the whole validate-and-save sequence, including the awaited
        // service call.
        isEditing = true;

        bool isFormValid = editContext.Validate();

        if (isFormValid)
        {
            await UpdateProviderResellerValue();
        }

        isEditing = false;

        return isFormValid;
    }


    private async Task UpdateProviderResellerValue()
    {
        if (editContext.Validate())
        {
            var result = await genericResellersService.UpdateEmailRecipients(ResellerId, ProviderReseller.ProviderInstanceId, Reseller.ProviderData.EmailRecipients, ComponentCancellationToken);

            // A null response, a response with no content, or a failed status leaves
            // ProviderReseller unchanged and raises neither callback.
            if (result != null && result.Content != null)
            {
                if (result.IsSuccessStatusCode)
                {
                    // The response body replaces the stored JSON.
                    ProviderReseller.ResellerProviderData = await result.Content.ReadAsStringAsync();

                    // The updated record is passed to the parent first; the recipients-changed
                    // notification follows.
                    await ProviderResellerChanged.InvokeAsync(ProviderReseller);
                    await EmailRecipientsChangedEventCallback.InvokeAsync();
                }
            }
        }
    }
}
