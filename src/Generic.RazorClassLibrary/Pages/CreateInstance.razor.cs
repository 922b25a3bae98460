/*
 * Renders and drives a form that creates a provider instance for the provider whose id is in the
 * route. OnInitializedAsync builds the view model and edit context that BuildRenderTree binds to.
 * Submit validates, uploads the chosen logo through the provider service if there is one, then
 * sends a create command built from the form values and the returned image URL. Any failure along
 * that path becomes an exception message shown in the error modal, while success opens a modal
 * whose close navigates to the providers tab of the catalogue. The view model sits in a static
 * field so the static, JavaScript-invokable OnChangeCurrency can write the currency picked in the
 * select widget.
 */
using BaseRazorClassLibrary.Constants;
using BaseRazorClassLibrary.Enumerations;
using BaseRazorClassLibrary.Models;
using BaseRazorClassLibrary.Requests.Providers.Commands;
using BaseRazorClassLibrary.Shared;
using BaseRazorClassLibrary.ViewModels;
using Generic.RazorClassLibrary.Models;
using Generic.RazorClassLibrary.Services;
using Generic.RazorClassLibrary.Shared.ResourceFiles;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using System.Net.Http.Json;
using BaseRazorClassLibrary.Enums;

namespace Generic.RazorClassLibrary.Pages
{
    /// <summary>
    /// Only users in the "csp" role reach this page, which renders inside PrivateLayout; the
    /// {providerId} route segment binds to ProviderId below, since Blazor matches route parameters
    /// to properties case-insensitively.
    /// </summary>
    [Authorize(Roles = "csp")]
    [Layout(typeof(BaseRazorClassLibrary.Shared.Layouts.PrivateLayout))]
    [Route("/Providers/Generic/{providerId}/CreateInstance")]
    public class CreateInstance : BaseRazorClassLibrary.Shared.ComponentWithCancellationToken
    {
        [Inject] private NavigationManager NavigationManager { get; set; } = null!;
        [Inject] private IStringLocalizer<BaseRazorClassLibrary.Shared.ResourceFiles.Resources> generalLocalizer { get; set; } = null!;
        [Inject] private IStringLocalizer<Generic.RazorClassLibrary.Shared.ResourceFiles.Resources> localizer { get; set; } = null!;
        /// <summary>
        /// Supplies both remote calls on the submit path: the logo upload and the instance
        /// creation.
        /// </summary>
        [Inject] private IGenericProviderService genericProviderService { get; set; } = null!;

        /// <summary>
        /// Raw route text; OnInitializedAsync parses it as a Guid, so a value that is not a GUID
        /// makes initialization throw.
        /// </summary>
        [Parameter]
        public string ProviderId { get; set; } = null!;

        /// <summary>
        /// Being static, this is a single value for every instance of the page in the process, and
        /// each initialization replaces it; the static OnChangeCurrency reaches the model only
        /// through this field.
        /// </summary>
        private static ProviderInstanceViewModel formModel = null!;
        /// <summary>
        /// Stays null until the user picks a logo; null means Submit skips the upload and sends no
        /// image URL.
        /// </summary>
        private ImageFile? imageFile;
        private EditContext editContext = null!;
        private bool isInitializing = true;
        /// <summary>
        /// Starts null, which AddContent renders as nothing; holds a localized message after a
        /// failed image load and is cleared by the next successful pick.
        /// </summary>
        private string fileError = null!;
        /// <summary>
        /// True only while Submit is awaiting the remote calls; it disables both buttons, shows the
        /// saving spinner and swaps the recipients input for its read-only copy.
        /// </summary>
        private bool isSaving;
        private bool showSuccessMessage;
        private bool showErrorMessage;
        /// <summary>
        /// Handed to the error modal; Submit replaces it with a new list on each attempt.
        /// </summary>
        private List<string> errors = new List<string>();

        /// <summary>
        /// Builds the markup by hand instead of from Razor, so every sequence number is a fixed
        /// literal that the renderer uses to match frames between renders; gaps are harmless, but
        /// numbers must not be computed or shuffled, or diffing rebuilds elements and loses their
        /// state.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Subheader>(0);
            builder.AddComponentParameter(1, "Title", localizer["CreateInstanceTitle"].Value);
            // The breadcrumb reads Administration, Providers (a link back to the catalogue tab),
            // CreateInstance and Generic, with only the last item in the dark style.
            builder.AddAttribute(2, "BreadCrumb", (RenderFragment)(breadCrumbBuilder =>
            {
                breadCrumbBuilder.OpenElement(3, "ul");
                breadCrumbBuilder.AddAttribute(4, "class", "breadcrumb breadcrumb-custom fw-bold fs-7 my-1");
                breadCrumbBuilder.OpenElement(5, "li");
                breadCrumbBuilder.AddAttribute(6, "class", "breadcrumb-item text-muted");
                breadCrumbBuilder.AddContent(7, localizer["Administration"].Value);
                breadCrumbBuilder.CloseElement();
                breadCrumbBuilder.OpenElement(9, "li");
                breadCrumbBuilder.AddAttribute(10, "class", "breadcrumb-item text-muted");
                breadCrumbBuilder.OpenElement(11, "a");
                breadCrumbBuilder.AddAttribute(12, "href", "/Catalogue?tab=Providers");
                breadCrumbBuilder.AddAttribute(13, "class", "text-muted text-hover-primary");
                breadCrumbBuilder.AddContent(14, localizer["Providers"].Value);
                breadCrumbBuilder.CloseElement();
                breadCrumbBuilder.CloseElement();
                breadCrumbBuilder.OpenElement(16, "li");
                breadCrumbBuilder.AddAttribute(17, "class", "breadcrumb-item text-muted");
                breadCrumbBuilder.AddContent(18, localizer["CreateInstance"].Value);
                breadCrumbBuilder.CloseElement();
                breadCrumbBuilder.OpenElement(20, "li");
                breadCrumbBuilder.AddAttribute(21, "class", "breadcrumb-item text-dark");
                breadCrumbBuilder.AddContent(22, localizer["Generic"].Value);
                breadCrumbBuilder.CloseElement();
                breadCrumbBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "id", "kt_app_content");
            builder.AddAttribute(26, "class", "app-content flex-column-fluid");
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "id", "kt_app_content_container");
            builder.AddAttribute(29, "class", "app-container container-xxl");
            // With an explicit EditContext and OnSubmit rather than OnValidSubmit, EditForm calls
            // Submit on every submit without validating first, so Submit runs the validation
            // itself.
            builder.OpenComponent<EditForm>(30);
            builder.AddComponentParameter(31, "EditContext", editContext);
            builder.AddComponentParameter(32, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, Submit));
            builder.AddAttribute(33, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                // Connects the data annotations on the view model to the edit context, which is
                // what editContext.Validate() in Submit checks and what the ValidationMessage
                // components read.
                formBuilder.OpenComponent<DataAnnotationsValidator>(34);
                formBuilder.CloseComponent();

                formBuilder.OpenElement(36, "div");
                formBuilder.AddAttribute(37, "class", "card");
                formBuilder.OpenElement(38, "div");
                formBuilder.AddAttribute(39, "class", "card-body");
                // Spinner branch shown until OnInitializedAsync has created the model and edit
                // context that every field below reads.
                if (isInitializing)
                {
                    formBuilder.OpenElement(40, "div");
                    formBuilder.AddAttribute(41, "class", "d-flex justify-content-center p-10");
                    formBuilder.OpenComponent<LoadingSpinner>(42);
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();
                }
                else
                {
                    formBuilder.OpenElement(43, "h3");
                    formBuilder.AddAttribute(44, "class", "d-block mb-8");
                    formBuilder.AddContent(45, localizer["CreateInstanceFormTitle"].Value);
                    formBuilder.CloseElement();

                    formBuilder.OpenElement(46, "div");
                    formBuilder.AddAttribute(47, "class", "row mb-3");
                    formBuilder.OpenElement(48, "div");
                    formBuilder.AddAttribute(49, "class", "col-form-label col-sm-2 pt-0");
                    formBuilder.OpenElement(50, "label");
                    formBuilder.AddAttribute(51, "class", "fw-bold fs-6 required");
                    formBuilder.AddAttribute(52, "for", "provider-instance-alias");
                    formBuilder.AddContent(53, localizer["ProviderAliasField"].Value);
                    formBuilder.CloseElement();
                    formBuilder.OpenElement(55, "p");
                    formBuilder.AddAttribute(56, "class", "text-muted fs-7 mb-1");
                    formBuilder.AddContent(57, localizer["ProviderAliasDescription"].Value);
                    formBuilder.CloseElement();
                    formBuilder.OpenElement(59, "p");
                    formBuilder.AddAttribute(60, "class", "text-danger fs-7 mb-1");
                    // The For expression names which model property's messages to show; it must
                    // point at the same property as the input's ValueExpression, or the message
                    // and the field fall out of step.
                    formBuilder.OpenComponent<ValidationMessage<string>>(61);
                    formBuilder.AddComponentParameter(62, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => formModel.Alias));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                    formBuilder.OpenElement(64, "div");
                    formBuilder.AddAttribute(65, "class", "col-sm-10 col-md-6");
                    // Value, ValueChanged and ValueExpression are the three parameters @bind-Value
                    // expands to; ValueExpression lets InputText find its field in the edit
                    // context for validation state and styling, while maxlength 50 limits typing
                    // only in the browser.
                    formBuilder.OpenComponent<InputText>(66);
                    formBuilder.AddComponentParameter(67, "id", "provider-instance-alias");
                    formBuilder.AddComponentParameter(68, "class", "form-control");
                    formBuilder.AddComponentParameter(69, "maxlength", "50");
                    formBuilder.AddComponentParameter(70, "Value", formModel.Alias);
                    formBuilder.AddComponentParameter(71, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { formModel.Alias = value; }));
                    formBuilder.AddComponentParameter(72, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => formModel.Alias));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();

                    formBuilder.OpenElement(73, "div");
                    formBuilder.AddAttribute(74, "class", "row mb-3");
                    formBuilder.OpenElement(75, "div");
                    formBuilder.AddAttribute(76, "class", "col-form-label col-sm-2 pt-0");
                    formBuilder.OpenElement(77, "label");
                    formBuilder.AddAttribute(78, "class", "fw-bold fs-6 required");
                    formBuilder.AddAttribute(79, "for", "provider-instance-alias");
                    formBuilder.AddContent(80, generalLocalizer["Currency"].Value);
                    formBuilder.CloseElement();
                    formBuilder.OpenElement(82, "p");
                    formBuilder.AddAttribute(83, "class", "text-muted fs-7 mb-1");
                    formBuilder.AddContent(84, localizer["ProviderCurrencyDescription"].Value);
                    formBuilder.CloseElement();
                    formBuilder.OpenElement(86, "p");
                    formBuilder.AddAttribute(87, "class", "text-danger fs-7 mb-1");
                    formBuilder.OpenComponent<ValidationMessage<string>>(88);
                    formBuilder.AddComponentParameter(89, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => formModel.Currency));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                    formBuilder.OpenElement(91, "div");
                    formBuilder.AddAttribute(92, "class", "col-sm-10 col-md-6");
                    // The select widget is given this assembly name and the name
                    // "OnChangeCurrency", matching the static [JSInvokable] method at the end of
                    // the class; a JavaScript call by assembly name and method identifier can only
                    // reach static methods, which is how a new currency gets into formModel.
                    formBuilder.OpenComponent<InputSelect2>(93);
                    formBuilder.AddComponentParameter(94, "Assembly", "Generic.RazorClassLibrary");
                    formBuilder.AddComponentParameter(95, "UpdateFunctionName", "OnChangeCurrency");
                    formBuilder.AddAttribute(96, "ChildContent", (RenderFragment)(selectBuilder =>
                    {
                        selectBuilder.OpenElement(97, "option");
                        selectBuilder.AddAttribute(98, "value");
                        // The empty placeholder option is selected while no currency is set, so a
                        // fresh form shows the prompt rather than the first currency.
                        selectBuilder.AddAttribute(99, "selected", string.IsNullOrEmpty(formModel.Currency));
                        selectBuilder.AddContent(100, "-- ");
                        selectBuilder.AddContent(101, localizer["SelectCurrency"].Value);
                        selectBuilder.AddContent(102, " --");
                        selectBuilder.CloseElement();
                        // Each mapping entry becomes an option whose value is the key and whose
                        // text is "Key (Value)"; the loop reuses sequence numbers 103 to 110 on
                        // every pass, the expected pattern for repeated content.
                        foreach (var currency in CultureConstants.CurrencyMapping)
                        {
                            selectBuilder.OpenElement(103, "option");
                            selectBuilder.AddAttribute(104, "value", currency.Key);
                            selectBuilder.AddAttribute(105, "selected", formModel.Currency == currency.Key);
                            selectBuilder.AddAttribute(106, "class", "text-muted");
                            selectBuilder.AddContent(107, currency.Key);
                            selectBuilder.AddContent(108, " (");
                            selectBuilder.AddContent(109, currency.Value);
                            selectBuilder.AddContent(110, ")");
                            selectBuilder.CloseElement();
                        }
                    }));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();

                    formBuilder.OpenElement(111, "div");
                    formBuilder.AddAttribute(112, "class", "row mb-3");
                    formBuilder.OpenElement(113, "div");
                    formBuilder.AddAttribute(114, "class", "col-form-label col-sm-2 pt-0");
                    formBuilder.OpenElement(115, "label");
                    formBuilder.AddAttribute(116, "class", "fw-bold fs-6");
                    formBuilder.AddContent(117, localizer["ProviderLogoField"].Value);
                    formBuilder.CloseElement();
                    formBuilder.OpenElement(119, "p");
                    formBuilder.AddAttribute(120, "class", "text-muted fs-7 mb-1");
                    formBuilder.AddContent(121, localizer["ProviderLogoDescription"].Value);
                    formBuilder.CloseElement();
                    formBuilder.OpenElement(123, "p");
                    formBuilder.AddAttribute(124, "class", "text-danger fs-7 mb-1");
                    // Shows the logo load error, if any, under the field description.
                    formBuilder.AddContent(125, fileError);
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                    formBuilder.OpenElement(127, "div");
                    formBuilder.AddAttribute(128, "class", "col-lg-8");
                    // The picker shows the image at 64 by 64 and is asked to resize it to 64 by
                    // 64; OnFileChange keeps the result for upload and OnFileError swaps in a
                    // message.
                    formBuilder.OpenComponent<InputImageFile>(129);
                    formBuilder.AddComponentParameter(130, "Width", 64);
                    formBuilder.AddComponentParameter(131, "Height", 64);
                    formBuilder.AddComponentParameter(132, "ResizeWidth", 64);
                    formBuilder.AddComponentParameter(133, "ResizeHeight", 64);
                    formBuilder.AddComponentParameter(134, "OnChange", EventCallback.Factory.Create<ImageFile>(this, OnFileChange));
                    formBuilder.AddComponentParameter(135, "OnError", EventCallback.Factory.Create<Exception>(this, OnFileError));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();

                    formBuilder.OpenElement(137, "div");
                    formBuilder.AddAttribute(138, "class", "row");
                    formBuilder.OpenElement(139, "div");
                    formBuilder.AddAttribute(140, "class", "col-form-label col-sm-2 pt-0");
                    formBuilder.OpenElement(141, "label");
                    formBuilder.AddAttribute(142, "class", "form-label required fw-bold fs-6");
                    formBuilder.AddContent(143, generalLocalizer["Recipients"].Value);
                    formBuilder.CloseElement();
                    formBuilder.OpenElement(145, "p");
                    formBuilder.AddAttribute(146, "class", "text-muted fs-7 mb-1");
                    formBuilder.AddContent(147, localizer["RecipientsDescription"].Value);
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                    formBuilder.OpenElement(149, "div");
                    formBuilder.AddAttribute(150, "class", "col-lg-6");
                    formBuilder.OpenElement(151, "div");
                    // Both recipient inputs stay in the DOM and only the d-none class moves: while
                    // isSaving is true the read-only copy is visible, and otherwise the editable
                    // one is.
                    formBuilder.AddAttribute(152, "class", isSaving ? string.Empty : "d-none");
                    formBuilder.OpenElement(153, "input");
                    formBuilder.AddAttribute(154, "id", "kt_tagify_readonly");
                    formBuilder.AddAttribute(155, "value", formModel.Recipients);
                    formBuilder.AddAttribute(156, "readonly");
                    formBuilder.AddAttribute(157, "class", "form-control tagify-form-readonly");
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                    formBuilder.OpenElement(159, "div");
                    formBuilder.AddAttribute(160, "class", !isSaving ? string.Empty : "d-none");
                    formBuilder.OpenElement(161, "input");
                    formBuilder.AddAttribute(162, "id", "kt_tagify_email");
                    formBuilder.AddAttribute(163, "class", "form-control tagify");
                    formBuilder.AddAttribute(164, "value", BindConverter.FormatValue(formModel.Recipients));
                    // The binder writes the input's text into formModel.Recipients on the change
                    // event; SetUpdatesAttributeName marks "value" as the attribute this handler
                    // updates, as the Razor compiler emits for @bind, so the renderer does not
                    // overwrite what the user typed.
                    formBuilder.AddAttribute(165, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => { formModel.Recipients = value; }, formModel.Recipients));
                    formBuilder.SetUpdatesAttributeName("value");
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();

                    formBuilder.OpenElement(167, "div");
                    formBuilder.AddAttribute(168, "class", "d-flex justify-content-end");
                    // Cancel asks for confirmation first and calls Cancel only on the yes action;
                    // it is disabled while saving so the user cannot leave in the middle of the
                    // remote calls.
                    formBuilder.OpenComponent<ButtonWithConfirmationDialog>(169);
                    formBuilder.AddComponentParameter(170, "ButtonCss", "btn btn-light me-3");
                    formBuilder.AddComponentParameter(171, "ButtonDisabled", isSaving);
                    formBuilder.AddComponentParameter(172, "ConfirmationMessage", generalLocalizer["AreYouSureYouWantToCancel"].Value);
                    formBuilder.AddComponentParameter(173, "ConfirmationYesAction", EventCallback.Factory.Create(this, Cancel));
                    formBuilder.AddComponentParameter(174, "IconType", IconType.Warning);
                    formBuilder.AddAttribute(175, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.AddContent(176, generalLocalizer["Cancel"].Value);
                    }));
                    formBuilder.CloseComponent();
                    formBuilder.OpenElement(178, "button");
                    // A submit button inside EditForm fires the OnSubmit callback, so this button
                    // starts Submit; it is disabled and swaps its label for "Saving..." and a
                    // spinner while a save is running.
                    formBuilder.AddAttribute(179, "type", "submit");
                    formBuilder.AddAttribute(180, "class", "btn btn-primary");
                    formBuilder.AddAttribute(181, "disabled", isSaving);
                    if (isSaving)
                    {
                        formBuilder.AddContent(182, generalLocalizer["Saving"].Value + "...");
                        formBuilder.AddContent(183, "  ");
                        formBuilder.OpenComponent<SmallSpinner>(184);
                        formBuilder.CloseComponent();
                    }
                    else
                    {
                        formBuilder.AddContent(185, generalLocalizer["SaveChanges"].Value);
                    }
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                }
                formBuilder.CloseElement();
                formBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Shown once the create call succeeds; closing it is the only path from success back
            // to the providers tab.
            builder.OpenComponent<SuccessModal>(187);
            builder.AddComponentParameter(188, "Show", showSuccessMessage);
            builder.AddComponentParameter(189, "Message", localizer["ProviderSavedSuccessfully"].Value);
            builder.AddComponentParameter(190, "OnClosed", EventCallback.Factory.Create(this, () => NavigationManager.NavigateTo("/Catalogue?tab=Providers")));
            builder.CloseComponent();

            // Shown on failed validation or a failed save, with the general invalid-form message
            // plus any collected errors; closing it only clears the flag, which leaves the form as
            // the user filled it.
            builder.OpenComponent<ErrorModal>(192);
            builder.AddComponentParameter(193, "Show", showErrorMessage);
            builder.AddComponentParameter(194, "Message", generalLocalizer["InvalidFormMessage"].Value);
            builder.AddComponentParameter(195, "OnClosed", EventCallback.Factory.Create(this, () => { showErrorMessage = false; }));
            builder.AddComponentParameter(196, "Errors", errors);
            builder.CloseComponent();
        }

        /// <summary>
        /// No await runs here, so the task completes at once; isInitializing is cleared only after
        /// the model and edit context exist, since the form branch of the render reads both.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Guid.Parse throws a FormatException if the route value is not a GUID;
            // InstanceProviderId is a fresh GUID string that is later sent as the "TenantId" entry
            // of the provider data.
            formModel = new ProviderInstanceViewModel
            {
                ProviderId = Guid.Parse(ProviderId),
                InstanceProviderId = Guid.NewGuid().ToString()
            };
            // The edit context tracks this particular model object, so the bindings and validation
            // work only while formModel still refers to it.
            editContext = new(formModel);
            isInitializing = false;
        }

        /// <summary>
        /// A successful pick clears any earlier error and replaces the image kept for upload.
        /// </summary>
        private async Task OnFileChange(ImageFile file)
        {
            fileError = string.Empty;
            imageFile = file;
        }

        /// <summary>
        /// The exception detail is dropped, and only the localized message reaches the page.
        /// </summary>
        private async Task OnFileError(Exception ex)
        {
            fileError = localizer["ProviderImageError"];
        }

        /// <summary>
        /// Steps run in a fixed order: reset the errors, validate, then upload and save; the
        /// finally block makes sure isSaving is cleared whether the save succeeds or throws.
        /// </summary>
        private async Task Submit()
        {
            // A new list each time means messages from an earlier failed attempt do not show
            // again.
            errors = new List<string>();
            // A failed validation shows the error modal with an empty errors list, so the user
            // sees only the general message and the inline field messages.
            if (!editContext.Validate())
            {
                showErrorMessage = true;
                return;
            }

            // Set before the first await, so the render that follows disables both buttons and
            // shows the saving state while the calls are in flight.
            isSaving = true;
            try
            {
                string? imageFileUrl = null;
                // The upload runs first because its URL goes into the create command; if it
                // throws, the catch below takes over and no instance is created.
                if (imageFile is not null)
                    imageFileUrl = await UploadImage(imageFile);
                await SaveProviderInstance(imageFileUrl);
            }
            catch (Exception ex)
            {
                // Only the message of whatever was thrown is kept, which is why the helpers below
                // build their exceptions from localized or server-supplied text.
                errors.Add(ex.Message);
                showErrorMessage = true;
            }
            finally
            {
                isSaving = false;
            }
            
        }

        /// <summary>
        /// Sends the create command and turns every outcome that is not a success into an exception
        /// for Submit to catch; success only sets the flag that opens the success modal.
        /// </summary>
        private async Task SaveProviderInstance(string? imageFileUrl)
        {
            var response = await genericProviderService.SubmitInstanceCreation(BuildProviderInstanceCommand(imageFileUrl), ComponentCancellationToken);
            // A null response or a response without content skips every check and falls through to
            // the general invalid-form exception at the end.
            if (response is not null && response.Content is not null)
            {
                if (response.IsSuccessStatusCode)
                {
                    showSuccessMessage = true;
                    return;
                }

                // On a failure status the body is read as an ErrorResponseViewModel; if that read
                // gives null, the method again falls through to the general exception.
                var errorResponse = await response.Content.ReadFromJsonAsync<ErrorResponseViewModel>();
                if (errorResponse is not null)
                {
                    // A server error of type "EntityAlreadyExistsException" is swapped for a
                    // localized duplicate-identifier message, while any other type passes the
                    // server's own description through.
                    if (errorResponse.Type == "EntityAlreadyExistsException")
                        throw new Exception(localizer["ProviderIdentifierAlreadyExists"]);
                    throw new Exception(errorResponse.Description);
                }
            }
            throw new Exception(generalLocalizer["InvalidFormMessage"]);
        }

        /// <summary>
        /// Uploads the logo and returns the whole response body, unparsed, as the image URL used in
        /// the create command.
        /// </summary>
        private async Task<string> UploadImage(ImageFile imageFile)
        {
            var response = await genericProviderService.UploadProviderInstanceImage(imageFile, ComponentCancellationToken);
            if (response is not null && response.Content is not null)
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }

                // Failure handling mirrors SaveProviderInstance: use the server's description if
                // the body parses as an error, otherwise the general message; a null response or
                // null content also gets the general message.
                var errorResponse = await response.Content.ReadFromJsonAsync<ErrorResponseViewModel>();
                if (errorResponse is not null)
                    throw new Exception(errorResponse.Description);
                throw new Exception(generalLocalizer["InvalidFormMessage"]);
            }
            throw new Exception(generalLocalizer["InvalidFormMessage"]);
        }

        /// <summary>
        /// Fixes the offer types to a single License entry and the supported countries to the one
        /// entry "None", and packs the instance-specific fields into a JSON string.
        /// </summary>
        private CreateProviderInstanceCommand BuildProviderInstanceCommand(string? imageFileUrl)
        {
            // For example, the provider data is serialized as {"TenantId":"<the GUID made at
            // init>","BillingCurrency":"<chosen currency key>","Recipients":"<recipients input
            // text>"}, with ImageUrl null when no logo was picked.
            return new CreateProviderInstanceCommand
            {
                ProviderId = formModel.ProviderId.ToString(),
                Alias = formModel.Alias,
                ImageUrl = imageFileUrl,
                OfferTypes = new List<OfferType> { OfferType.License },
                SupportedCountries = new() { "None" },

                ProviderData = JsonConvert.SerializeObject(new Dictionary<string, string>()
                {
                    { "TenantId", formModel.InstanceProviderId },
                    { "BillingCurrency", formModel.Currency },
                    { "Recipients", formModel.Recipients }
                })
            };
        }

        /// <summary>
        /// Called only from the yes action of the cancel confirmation; it leaves the page without
        /// saving.
        /// </summary>
        private void Cancel()
        {
            NavigationManager.NavigateTo("/Catalogue?tab=Providers");
        }

        /// <summary>
        /// Runs outside any component instance, writing the selection straight into the shared
        /// static model; returning Task.FromResult(0) hands the caller an already-completed task,
        /// because nothing here is asynchronous.
        /// </summary>
        [JSInvokable("OnChangeCurrency")]
        public static Task OnChangeCurrency(string value)
        {
            formModel.Currency = value;
            return Task.FromResult(0);
        }
    }
}
