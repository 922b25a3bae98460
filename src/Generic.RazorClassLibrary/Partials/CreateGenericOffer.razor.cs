/*
 * Renders a form for creating an offer, binds its inputs to a GenericOfferViewModel, and on submit
 * validates the data, optionally uploads an image and posts the offer through
 * IGenericOfferService. OnInitializedAsync creates the model and its EditContext and then clears
 * isInitializing; until that happens the form body shows only a spinner. Checkbox, prerequisite
 * and file handlers change formModel or private fields directly, and Blazor re-renders after each
 * event callback. Submit runs data-annotation validation, then the cross-field rules in
 * ValidateModel, then UploadImage and SaveOffer; any exception they throw becomes a message in
 * errors for ErrorModal, while a successful save opens SuccessModal, whose close navigates to
 * /Offers. Terms and billing frequencies are linked: a frequency checkbox is enabled only while
 * some selected term allows it, and unchecking a term drops any selected frequency that no
 * remaining term allows.
 */
using BaseRazorClassLibrary.Enums;
using BaseRazorClassLibrary.Enumerations;
using BaseRazorClassLibrary.Exceptions;
using BaseRazorClassLibrary.Models;
using BaseRazorClassLibrary.Shared;
using BaseRazorClassLibrary.Shared.ResourceFiles;
using BaseRazorClassLibrary.ViewModels;
using Generic.RazorClassLibrary.Services;
using Generic.RazorClassLibrary.Shared.ResourceFiles;
using Generic.RazorClassLibrary.ViewModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Generic.RazorClassLibrary.Partials
{
    /// <summary>
    /// Restricts the component to users in the role "csp" under ASP.NET Core authorization.
    /// </summary>
    [Authorize(Roles = "csp")]
    public class CreateGenericOffer : ComponentWithCancellationToken
    {
        /// <summary>
        /// The icon constants are inserted verbatim through AddMarkupContent, which bypasses
        /// Blazor's text encoding. They must therefore stay fixed markup and must never be built
        /// from user input.
        /// </summary>
        private const string ArrowIconMarkup = "<span class=\"accordion-icon\"><span class=\"svg-icon svg-icon-muted svg-icon-2\"><svg width=\"24\" height=\"24\" viewBox=\"0 0 24 24\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\"><path d=\"M12.6343 12.5657L8.45001 16.75C8.0358 17.1642 8.0358 17.8358 8.45001 18.25C8.86423 18.6642 9.5358 18.6642 9.95001 18.25L15.4929 12.7071C15.8834 12.3166 15.8834 11.6834 15.4929 11.2929L9.95001 5.75C9.5358 5.33579 8.86423 5.33579 8.45001 5.75C8.0358 6.16421 8.0358 6.83579 8.45001 7.25L12.6343 11.4343C12.9467 11.7467 12.9467 12.2533 12.6343 12.5657Z\" fill=\"currentColor\"></path></svg></span></span>";

        /// <summary>
        /// Placed before the label of the add-prerequisite button.
        /// </summary>
        private const string PlusIconMarkup = "<span class=\"svg-icon svg-icon-muted svg-icon-4\"><svg width=\"24\" height=\"24\" viewBox=\"0 0 24 24\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\"><path opacity=\"0.3\" d=\"M21 13H3C2.4 13 2 12.6 2 12C2 11.4 2.4 11 3 11H21C21.6 11 22 11.4 22 12C22 12.6 21.6 13 21 13Z\" fill=\"currentColor\"></path><path d=\"M12 22C11.4 22 11 21.6 11 21V3C11 2.4 11.4 2 12 2C12.6 2 13 2.4 13 3V21C13 21.6 12.6 22 12 22Z\" fill=\"currentColor\"></path></svg></span>";

        /// <summary>
        /// Placed inside the remove button of each prerequisite row.
        /// </summary>
        private const string CloseIconMarkup = "<span class=\"svg-icon svg-icon-muted svg-icon-1 m-0\"><svg width=\"24\" height=\"24\" viewBox=\"0 0 24 24\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\"><rect opacity=\"0.5\" x=\"6\" y=\"17.3137\" width=\"16\" height=\"2\" rx=\"1\" transform=\"rotate(-45 6 17.3137)\" fill=\"currentColor\"></rect><rect x=\"7.41422\" y=\"6\" width=\"16\" height=\"2\" rx=\"1\" transform=\"rotate(45 7.41422 6)\" fill=\"currentColor\"></rect></svg></span>";

        /// <summary>
        /// Copied into the model at initialization and again at the start of every Submit. A value
        /// changed after initialization still reaches the saved offer.
        /// </summary>
        [Parameter]
        public Guid ProviderInstanceId { get; set; }

        /// <summary>
        /// Shown as an input-group suffix after the price inputs. The list-price suffix is skipped
        /// when this is null.
        /// </summary>
        [Parameter]
        public string BillingCurrency { get; set; }

        /// <summary>
        /// Used only by RedirectToOffers.
        /// </summary>
        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Resolves keys from the base library's resources: enum names, shared button text and the
        /// generic invalid-form message.
        /// </summary>
        [Inject]
        private IStringLocalizer<BaseRazorClassLibrary.Shared.ResourceFiles.Resources> generalLocalizer { get; set; }

        /// <summary>
        /// Resolves keys from this library's resources: field labels, section titles and the
        /// offer-specific validation messages.
        /// </summary>
        [Inject]
        private IStringLocalizer<Shared.ResourceFiles.Resources> localizer { get; set; }

        /// <summary>
        /// Performs the image upload and the offer submission; each call is passed the component's
        /// cancellation token.
        /// </summary>
        [Inject]
        private IGenericOfferService genericOfferService { get; set; }

        /// <summary>
        /// Checked first by BuildFormContent so that the form body reads formModel only once
        /// initialization has created it.
        /// </summary>
        private bool isInitializing = true;

        /// <summary>
        /// The single view model that every input binds to and that SaveOffer posts. The
        /// EditContext is tied to this instance, so it is assigned only once.
        /// </summary>
        private GenericOfferViewModel formModel;
        /// <summary>
        /// Last file accepted by InputImageFile. When it is null no upload happens and the offer is
        /// saved with a null ImageUrl.
        /// </summary>
        private ImageFile imageFile;
        /// <summary>
        /// Wraps formModel. Validate runs the annotation rules registered by
        /// DataAnnotationsValidator, and every ValidationMessage reads its text from this context.
        /// </summary>
        private EditContext editContext;
        /// <summary>
        /// Text shown under the image label. OnFileChange clears it and OnFileError sets it.
        /// </summary>
        private string fileError;
        /// <summary>
        /// True while the upload and save are in progress. It disables both buttons and swaps the
        /// save label for a spinner.
        /// </summary>
        private bool isSaving;
        /// <summary>
        /// Messages passed to ErrorModal. Submit replaces this list at its start, then either sets
        /// it to the ValidateModel results or appends an exception message to it.
        /// </summary>
        private List<string> errors = new();
        private bool showSuccessMessage;
        private bool showErrorMessage;

        /// <summary>
        /// Emits three top-level siblings: the EditForm, the success modal and the error modal. The
        /// sequence numbers are fixed literals so that Blazor's diff matches the same frames on
        /// every render; each one must stay constant for its source position and unique within this
        /// method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddComponentParameter(1, "EditContext", editContext);
            // OnSubmit, rather than OnValidSubmit, hands every submission to Submit, which calls
            // editContext.Validate itself before adding its own cross-field checks.
            builder.AddComponentParameter(2, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, Submit));
            // The EditContext argument is ignored; BuildFormContent reads the editContext and
            // formModel fields directly, and the method group converts to a RenderFragment.
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.CloseComponent();

            builder.OpenComponent<SuccessModal>(4);
            builder.AddComponentParameter(5, "Show", showSuccessMessage);
            builder.AddComponentParameter(6, "Message", localizer["OfferSavedSuccessfully"].Value);
            // Closing the success modal navigates away, so the form is not reused after a save.
            builder.AddComponentParameter(7, "OnClosed", EventCallback.Factory.Create(this, RedirectToOffers));
            builder.CloseComponent();

            builder.OpenComponent<ErrorModal>(8);
            builder.AddComponentParameter(9, "Show", showErrorMessage);
            builder.AddComponentParameter(10, "Message", generalLocalizer["InvalidFormMessage"].Value);
            builder.AddComponentParameter(11, "Errors", errors);
            // Closing the error modal only clears the flag. The errors list stays as it is until
            // the next Submit replaces it.
            builder.AddComponentParameter(12, "OnClosed", EventCallback.Factory.Create(this, () => { showErrorMessage = false; }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each labelled row calls helpers that open a region under a single sequence number from
        /// this method. The helpers can therefore number their own frames from 0 without clashing
        /// with the frames here.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder builder)
        {
            // Emitted before the initialization check so that the validator exists in both the
            // loading state and the loaded state.
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            // While loading, only the validator and the spinner are rendered; the return skips the
            // rest of the form.
            if (isInitializing)
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "d-flex justify-content-center p-10");
                builder.OpenComponent<LoadingSpinner>(3);
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            BuildSectionTitle(builder, 4, "OfferDetails");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row mb-3");
            // The validation fragment is placed in the label column, so messages for a field
            // appear under that field's description rather than under its input.
            BuildFieldLabel(builder, 7, "offer-name", "OfferNameField", "OfferNameFieldDescription", true, ValidationFor(() => formModel.Name));
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "col-sm-10 col-md-6");
            // maxlength is passed as the string "255". The input component has no parameter of
            // that name, so it flows through as an extra HTML attribute.
            BuildTextInput<InputText>(builder, 10, "offer-name", "255", formModel.Name, value => formModel.Name = value, () => formModel.Name);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "row mb-3");
            BuildFieldLabel(builder, 13, "offer-provider-id", "OfferProviderOfferIdField", "OfferProviderOfferIdFieldDescription", true, ValidationFor(() => formModel.ProviderOfferId));
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "col-sm-10 col-md-6");
            BuildTextInput<InputText>(builder, 16, "offer-provider-id", "255", formModel.ProviderOfferId, value => formModel.ProviderOfferId = value, () => formModel.ProviderOfferId);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "row mb-5");
            BuildFieldLabel(builder, 19, "offer-description", "OfferDescriptionField", "OfferDescriptionFieldDescription", false, ValidationFor(() => formModel.Description));
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "col-sm-10 col-md-6");
            // InputTextArea can share this helper because it also derives from InputBase<string>.
            // The description allows up to 8192 characters.
            BuildTextInput<InputTextArea>(builder, 22, "offer-description", "8192", formModel.Description, value => formModel.Description = value, () => formModel.Description);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "row mb-3");
            // The image label has no input id, so no for attribute is rendered. Its error content
            // prints fileError instead of a ValidationMessage, because the image is not a model
            // property.
            BuildFieldLabel(builder, 25, null, "OfferImageField", "OfferLogoImageDescription", false, fileErrorBuilder => fileErrorBuilder.AddContent(0, fileError));
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "col-lg-8");
            builder.OpenComponent<InputImageFile>(28);
            builder.AddComponentParameter(29, "Width", 64);
            builder.AddComponentParameter(30, "Height", 64);
            builder.AddComponentParameter(31, "ResizeWidth", 64);
            builder.AddComponentParameter(32, "ResizeHeight", 64);
            // Both callbacks only record state. The upload itself is deferred until Submit.
            builder.AddComponentParameter(33, "OnChange", EventCallback.Factory.Create<ImageFile>(this, OnFileChange));
            builder.AddComponentParameter(34, "OnError", EventCallback.Factory.Create<Exception>(this, OnFileError));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "row mb-5");
            BuildFieldLabel(builder, 37, "offer-billing-type", "OfferBillingTypeField", "OfferBillingTypeFieldDescription", true, ValidationFor(() => formModel.BillingType));
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "col-sm-10 col-md-4");
            // The same select helper serves both BillingType and OfferType; the lambda supplies
            // one option per BillingType value.
            BuildOfferTypeSelect(builder, 40, "offer-billing-type", formModel.BillingType, value => formModel.BillingType = value, () => formModel.BillingType, optionsBuilder =>
            {
                foreach (BillingType billingType in BillingType.List())
                {
                    optionsBuilder.OpenElement(0, "option");
                    // A bool attribute value of true renders the attribute and false omits it, so
                    // only the current model value is marked selected.
                    optionsBuilder.AddAttribute(1, "selected", billingType == formModel.BillingType);
                    optionsBuilder.AddAttribute(2, "value", billingType);
                    // The option text is the localized Name of the value, taken from
                    // generalLocalizer.
                    optionsBuilder.AddContent(3, generalLocalizer[billingType.Name].Value);
                    optionsBuilder.CloseElement();
                }
            });
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "row mb-3");
            BuildFieldLabel(builder, 43, "offer-category", "OfferCategoryField", "OfferCategoryFieldDescription", true, ValidationFor(() => formModel.OfferType));
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "col-sm-10 col-md-4");
            BuildOfferTypeSelect(builder, 46, "offer-category", formModel.OfferType, value => formModel.OfferType = value, () => formModel.OfferType, optionsBuilder =>
            {
                foreach (OfferType offerType in OfferType.List())
                {
                    optionsBuilder.OpenElement(0, "option");
                    optionsBuilder.AddAttribute(1, "selected", offerType == formModel.OfferType);
                    optionsBuilder.AddAttribute(2, "value", offerType);
                    optionsBuilder.AddContent(3, generalLocalizer[offerType.Name].Value);
                    optionsBuilder.CloseElement();
                }
            });
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "row mb-3");
            BuildFieldLabel(builder, 49, "offer-is-addon", "OfferIsAddonField", "OfferIsAddonFieldDescription", true, ValidationFor(() => formModel.IsAddon));
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "col-sm-10 col-md-6 d-flex align-items-center");
            builder.OpenElement(52, "label");
            builder.AddAttribute(53, "class", "form-check form-check-custom form-check-solid");
            builder.OpenElement(54, "input");
            builder.AddAttribute(55, "type", "checkbox");
            builder.AddAttribute(56, "id", "offer-is-addon");
            // The add-on checkbox is wired manually instead of through InputCheckbox. For a
            // checkbox change event Blazor supplies a bool in evt.Value, which OnChangeIsAddon
            // casts.
            builder.AddAttribute(57, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, evt => OnChangeIsAddon(evt)));
            builder.AddAttribute(58, "class", "form-check-input");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The prerequisite block exists only while IsAddon is true. Hiding it does not clear
            // the list; Submit clears it when the offer is not an add-on.
            if (formModel.IsAddon)
            {
                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "row mb-8");
                builder.OpenElement(61, "div");
                builder.AddAttribute(62, "class", "col-md-8");
                builder.OpenElement(63, "div");
                builder.AddAttribute(64, "class", "accordion accordion-icon-toggle w-100");
                builder.AddAttribute(65, "id", "kt_accordion");
                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "accordion-item border-0");
                builder.OpenElement(68, "div");
                builder.AddAttribute(69, "class", "accordion-header d-flex align-items-center");
                // Collapsing is handled by Bootstrap's data attributes, outside Blazor. The
                // "collapse show" class on the target makes the section start expanded.
                builder.AddAttribute(70, "data-bs-toggle", "collapse");
                builder.AddAttribute(71, "data-bs-target", "#kt_accordion_item");
                builder.AddMarkupContent(72, ArrowIconMarkup);
                builder.OpenElement(73, "span");
                builder.AddAttribute(74, "class", "fw-bold fs-6 mb-0 ms-2");
                builder.AddContent(75, localizer["RequiredOffers"].Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(76, "div");
                builder.AddAttribute(77, "id", "kt_accordion_item");
                builder.AddAttribute(78, "class", "collapse show");
                builder.AddAttribute(79, "data-bs-parent", "#kt_accordion");
                builder.OpenElement(80, "div");
                builder.AddAttribute(81, "class", "py-5 ps-8");
                builder.OpenElement(82, "button");
                builder.AddAttribute(83, "class", "btn btn-primary btn-sm d-flex align-items-center");
                builder.AddAttribute(84, "type", "button");
                // Appends an empty string, which makes the next render show one more empty row.
                builder.AddAttribute(85, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddPreRequisite));
                builder.AddMarkupContent(86, PlusIconMarkup);
                builder.AddContent(87, localizer["OfferAddPreRequisite"].Value);
                builder.CloseElement();

                // Every row reuses the sequence numbers 88 to 105 and sets no key, so Blazor diffs
                // the rows by position. After a removal, the later rows are updated in place with
                // their new values.
                for (int i = 0; i < formModel.PreRequisites.Count; i++)
                {
                    // The index is copied into a local so that each row's handlers capture their
                    // own value. With three rows, capturing the single loop variable i would give
                    // every handler the value 3, and RemoveAt(3) would fall outside the list.
                    int index = i;
                    string preRequisite = formModel.PreRequisites[i];

                    builder.AddMarkupContent(88, "<div class=\"separator separator-dashed my-4\"></div>");
                    builder.OpenElement(89, "div");
                    builder.AddAttribute(90, "class", "row");
                    builder.OpenElement(91, "div");
                    builder.AddAttribute(92, "class", "col-sm-12 d-flex align-items-center");
                    builder.OpenElement(93, "div");
                    builder.AddAttribute(94, "class", "input-group");
                    builder.OpenElement(95, "input");
                    builder.AddAttribute(96, "type", "text");
                    builder.AddAttribute(97, "class", "form-control");
                    builder.AddAttribute(98, "placeholder", localizer["PreRequisitePlaceholder"].Value);
                    // The value is re-read from the list on each render. Edits return through
                    // onchange, which fires when the input commits its value, not on every
                    // keystroke.
                    builder.AddAttribute(99, "value", preRequisite);
                    builder.AddAttribute(100, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, evt => ChangePreRequisite(index, evt)));
                    builder.CloseElement();
                    builder.OpenElement(101, "button");
                    builder.AddAttribute(102, "class", "btn btn-danger p-3 d-flex align-items-center");
                    builder.AddAttribute(103, "type", "button");
                    // Removes by the index captured for this row; RemovePreRequisite shifts the
                    // later items down.
                    builder.AddAttribute(104, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemovePreRequisite(index)));
                    builder.AddMarkupContent(105, CloseIconMarkup);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                // These six closes end, in order, the padded body div, the collapse div, the
                // accordion item, the accordion, the column and the row opened for the add-on
                // block.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            BuildSectionTitle(builder, 106, "OfferQuantity");

            builder.OpenElement(107, "div");
            builder.AddAttribute(108, "class", "row mb-3");
            BuildFieldLabel(builder, 109, "offer-min-quantity", "OfferMinQuantityField", "OfferMinQuantityFieldDescription", true, ValidationFor(() => formModel.MinQuantity));
            builder.OpenElement(110, "div");
            builder.AddAttribute(111, "class", "col-sm-10 col-md-2");
            // T is inferred from MinQuantity. A step of "1" and the placeholder "#" are passed
            // through as HTML attributes.
            BuildNumberInput(builder, 112, "offer-min-quantity", "1", "#", formModel.MinQuantity, value => formModel.MinQuantity = value, () => formModel.MinQuantity);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(113, "div");
            builder.AddAttribute(114, "class", "row mb-8");
            BuildFieldLabel(builder, 115, "offer-max-quantity", "OfferMaxQuantityField", "OfferMaxQuantityFieldDescription", true, ValidationFor(() => formModel.MaxQuantity));
            builder.OpenElement(116, "div");
            builder.AddAttribute(117, "class", "col-sm-10 col-md-2");
            BuildNumberInput(builder, 118, "offer-max-quantity", "1", "#", formModel.MaxQuantity, value => formModel.MaxQuantity = value, () => formModel.MaxQuantity);
            builder.CloseElement();
            builder.CloseElement();

            BuildSectionTitle(builder, 119, "OfferPrices");

            builder.OpenElement(120, "div");
            builder.AddAttribute(121, "class", "row mb-3");
            BuildFieldLabel(builder, 122, "offer-list-price", "OfferListPriceField", "OfferListPriceFieldDescription", true, ValidationFor(() => formModel.ListPrice));
            builder.OpenElement(123, "div");
            builder.AddAttribute(124, "class", "col-sm-10 col-md-2");
            builder.OpenElement(125, "div");
            builder.AddAttribute(126, "class", "input-group");
            // Prices use a step of 0.01. The currency suffix sits inside the same input-group as
            // the input.
            BuildNumberInput(builder, 127, "offer-list-price", "0.01", "#.##", formModel.ListPrice, value => formModel.ListPrice = value, () => formModel.ListPrice);
            // The list-price suffix is rendered only when a currency was supplied.
            if (BillingCurrency != null)
            {
                builder.OpenElement(128, "span");
                builder.AddAttribute(129, "class", "input-group-text");
                builder.AddContent(130, BillingCurrency);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(131, "div");
            builder.AddAttribute(132, "class", "row mb-8");
            BuildFieldLabel(builder, 133, "offer-erp-price", "OfferERPPriceField", "OfferERPPriceFieldDescription", true, ValidationFor(() => formModel.ERPPrice));
            builder.OpenElement(134, "div");
            builder.AddAttribute(135, "class", "col-sm-10 col-md-2");
            builder.OpenElement(136, "div");
            builder.AddAttribute(137, "class", "input-group");
            BuildNumberInput(builder, 138, "offer-erp-price", "0.01", "#.##", formModel.ERPPrice, value => formModel.ERPPrice = value, () => formModel.ERPPrice);
            builder.OpenElement(139, "span");
            builder.AddAttribute(140, "class", "input-group-text");
            builder.AddContent(141, BillingCurrency);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            BuildSectionTitle(builder, 142, "OfferTerms");

            builder.OpenElement(143, "div");
            builder.AddAttribute(144, "class", "row mb-3");
            // No validation fragment is given here, because terms have no annotation rule. A
            // missing term is reported by ValidateModel through the error modal instead.
            BuildFieldLabel(builder, 145, "offer-list-price", "OfferTermField", "OfferTermFieldDescription", true, null);
            builder.OpenElement(146, "div");
            builder.AddAttribute(147, "class", "col-sm-10 col-md-6 d-flex align-items-start align-items-sm-center flex-column flex-sm-row");
            // Every TermDuration except NoTerm gets a checkbox, and its checked state is
            // recomputed from Terms on every render.
            foreach (TermDuration term in TermDuration.List())
            {
                if (term != TermDuration.NoTerm)
                {
                    builder.OpenElement(148, "label");
                    builder.AddAttribute(149, "class", "form-check form-check-custom form-check-solid me-4 mb-3");
                    builder.OpenElement(150, "input");
                    builder.AddAttribute(151, "type", "checkbox");
                    builder.AddAttribute(152, "checked", formModel.Terms.Contains(term));
                    builder.AddAttribute(153, "Value", formModel.Terms.Contains(term));
                    // A foreach variable is fresh on each iteration, so each handler captures its
                    // own term without needing a copy, unlike the index in the prerequisite loop.
                    builder.AddAttribute(154, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, evt => ToggleTerm(term, evt)));
                    builder.AddAttribute(155, "class", "form-check-input");
                    builder.CloseElement();
                    builder.OpenElement(156, "span");
                    builder.AddAttribute(157, "class", "form-check-label");
                    builder.OpenElement(158, "span");
                    builder.AddAttribute(159, "class", "form-label mb-0 fw-bold");
                    builder.AddContent(160, generalLocalizer[term.Name].Value);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(161, "div");
            builder.AddAttribute(162, "class", "row mb-3");
            BuildFieldLabel(builder, 163, "offer-list-price", "OfferBillingFrequencyField", "OfferBillingFrequencyFieldDescription", true, null);
            builder.OpenElement(164, "div");
            builder.AddAttribute(165, "class", "col-sm-10 col-md-6 d-flex align-items-start align-items-sm-center flex-column flex-sm-row");
            foreach (BillingFrequency billingFrequency in BillingFrequency.List())
            {
                // BillingFrequency.None is never offered as a checkbox.
                if (billingFrequency != BillingFrequency.None)
                {
                    builder.OpenElement(166, "label");
                    builder.AddAttribute(167, "class", "form-check form-check-custom form-check-solid me-4 mb-3");
                    builder.OpenElement(168, "input");
                    builder.AddAttribute(169, "type", "checkbox");
                    builder.AddAttribute(170, "checked", formModel.BillingFrequencies.Contains(billingFrequency));
                    builder.AddAttribute(171, "Value", formModel.BillingFrequencies.Contains(billingFrequency));
                    builder.AddAttribute(172, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, evt => ToggleBillingFrequency(billingFrequency, evt)));
                    builder.AddAttribute(173, "class", "form-check-input");
                    // For example, with no term selected IsBillingFrequencyAllowed returns false
                    // for every value, so all frequency boxes stay disabled until a term is
                    // ticked.
                    builder.AddAttribute(174, "disabled", !IsBillingFrequencyAllowed(billingFrequency));
                    builder.CloseElement();
                    builder.OpenElement(175, "span");
                    builder.AddAttribute(176, "class", "form-check-label");
                    builder.OpenElement(177, "span");
                    builder.AddAttribute(178, "class", "form-label mb-0 fw-bold");
                    builder.AddContent(179, generalLocalizer[billingFrequency.Name].Value);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(180, "div");
            builder.AddAttribute(181, "class", "d-flex justify-content-end");
            // Cancel asks for confirmation first; the yes action navigates to /Offers without
            // saving anything.
            builder.OpenComponent<ButtonWithConfirmationDialog>(182);
            builder.AddComponentParameter(183, "ButtonCss", "btn btn-light me-3");
            builder.AddComponentParameter(184, "ButtonDisabled", isSaving);
            builder.AddComponentParameter(185, "ConfirmationMessage", generalLocalizer["AreYouSureYouWantToCancel"].Value);
            builder.AddComponentParameter(186, "ConfirmationYesAction", EventCallback.Factory.Create(this, RedirectToOffers));
            builder.AddComponentParameter(187, "IconType", IconType.Warning);
            builder.AddComponentParameter(188, "ChildContent", (RenderFragment)(cancelBuilder => cancelBuilder.AddContent(0, generalLocalizer["Cancel"].Value)));
            builder.CloseComponent();
            builder.OpenElement(189, "button");
            // As a submit button inside the EditForm, this triggers OnSubmit and therefore Submit.
            builder.AddAttribute(190, "type", "submit");
            builder.AddAttribute(191, "class", "btn btn-primary");
            builder.AddAttribute(192, "disabled", isSaving);
            // While saving, the label becomes the localized "Saving" text followed by "..." and a
            // small spinner.
            if (isSaving)
            {
                builder.AddContent(193, generalLocalizer["Saving"].Value + "...");
                builder.AddContent(194, "  ");
                builder.OpenComponent<SmallSpinner>(195);
                builder.CloseComponent();
            }
            else
            {
                builder.AddContent(196, generalLocalizer["SaveChanges"].Value);
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps the heading in a region so that its frames, numbered 0 to 2, are scoped under the
        /// caller's single sequence number.
        /// </summary>
        private void BuildSectionTitle(RenderTreeBuilder builder, int sequence, string titleKey)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "h3");
            builder.AddAttribute(1, "class", "d-block mb-8");
            builder.AddContent(2, localizer[titleKey].Value);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The "required" class is added only when required is true. The for attribute is written
        /// only when an input id is given, and the red paragraph is emitted only when errorContent
        /// is not null.
        /// </summary>
        private void BuildFieldLabel(RenderTreeBuilder builder, int sequence, string inputId, string labelKey, string descriptionKey, bool required, RenderFragment errorContent)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-form-label col-sm-2 pt-0");
            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "class", required ? "fw-bold fs-6 required" : "fw-bold fs-6");
            if (inputId != null)
            {
                builder.AddAttribute(4, "for", inputId);
            }
            builder.AddContent(5, localizer[labelKey].Value);
            builder.CloseElement();
            builder.OpenElement(6, "p");
            builder.AddAttribute(7, "class", "text-muted fs-7 mb-1");
            builder.AddContent(8, localizer[descriptionKey].Value);
            builder.CloseElement();
            if (errorContent != null)
            {
                builder.OpenElement(9, "p");
                builder.AddAttribute(10, "class", "text-danger fs-7 mb-1");
                builder.AddContent(11, errorContent);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returns a fragment that renders ValidationMessage&lt;T&gt; for the given expression.
        /// ValidationMessage resolves the expression to a field on the EditContext that EditForm
        /// cascades, so the expression must be a member access on formModel, as all callers pass.
        /// </summary>
        private static RenderFragment ValidationFor<T>(Expression<Func<T>> field)
        {
            return validationBuilder =>
            {
                validationBuilder.OpenComponent<ValidationMessage<T>>(0);
                validationBuilder.AddComponentParameter(1, "For", field);
                validationBuilder.CloseComponent();
            };
        }

        /// <summary>
        /// Passes the Value, ValueChanged and ValueExpression trio that InputBase needs for two-way
        /// binding; an InputBase component throws at render if ValueExpression is missing. The
        /// ValueChanged callback runs the caller's setter on formModel.
        /// </summary>
        private void BuildTextInput<TInput>(RenderTreeBuilder builder, int sequence, string inputId, string maxLength, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
            where TInput : InputBase<string>
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TInput>(0);
            builder.AddComponentParameter(1, "id", inputId);
            builder.AddComponentParameter(2, "class", "form-control");
            builder.AddComponentParameter(3, "maxlength", maxLength);
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds an InputNumber&lt;T&gt;, so T must be one of the numeric types that InputNumber
        /// accepts, or the component throws. Step and placeholder are passed through as plain HTML
        /// attributes.
        /// </summary>
        private void BuildNumberInput<T>(RenderTreeBuilder builder, int sequence, string inputId, string step, string placeholder, T value, Action<T> setValue, Expression<Func<T>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<InputNumber<T>>(0);
            builder.AddComponentParameter(1, "id", inputId);
            builder.AddComponentParameter(2, "class", "form-control");
            builder.AddComponentParameter(3, "step", step);
            builder.AddComponentParameter(4, "placeholder", placeholder);
            builder.AddComponentParameter(5, "Value", value);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<T>(this, setValue));
            builder.AddComponentParameter(7, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The select's Value, ValueChanged and ValueExpression are bound to the model property the
        /// caller names, with the options fragment for that property.
        /// </summary>
        private void BuildOfferTypeSelect<T>(RenderTreeBuilder builder, int sequence, string inputId, T value, Action<T> setValue, Expression<Func<T>> valueExpression, RenderFragment options)
        {
            // The region scopes the select's frames to the caller's sequence number, exactly as
            // the other helpers do.
            builder.OpenRegion(sequence);
            builder.OpenComponent<InputSelect<T>>(0);
            builder.AddComponentParameter(1, "id", inputId);
            builder.AddComponentParameter(2, "class", "form-select");
            builder.AddComponentParameter(3, "required", true);
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<T>(this, setValue));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.AddComponentParameter(7, "ChildContent", options);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Contains no await, so it completes synchronously. It runs once per component instance
        /// and creates the model and the EditContext bound to it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            formModel = new GenericOfferViewModel
            {
                ProviderInstanceId = ProviderInstanceId
            };

            editContext = new EditContext(formModel);
            isInitializing = false;
        }

        /// <summary>
        /// Only records the file and clears any earlier error. The upload waits for Submit.
        /// </summary>
        private async Task OnFileChange(ImageFile file)
        {           
            fileError = string.Empty;
            imageFile = file;
        }

        /// <summary>
        /// The exception details are not shown; a fixed localized message is shown instead.
        /// imageFile is left unchanged, so a file accepted earlier is still uploaded on save.
        /// </summary>
        private async Task OnFileError(Exception ex)
        {
            fileError = localizer["ProviderImageError"];
        }

        /// <summary>
        /// Runs in four stages: annotation validation, cross-field validation, image upload, then
        /// the save. Each stage runs only if the one before it succeeded.
        /// </summary>
        private async Task Submit()
        {
            // A new list replaces the old one instead of clearing it. ErrorModal receives the new
            // reference on the next render.
            errors = new List<string>();
            formModel.ProviderInstanceId = ProviderInstanceId;

            // When annotation validation fails, errors stays empty, so ErrorModal shows only the
            // generic message while the per-field messages appear beside their labels.
            if (!editContext.Validate())
            {
                showErrorMessage = true;
                return;
            }

            // Cross-field rules run only after the annotation rules pass, so the two kinds of
            // message are never shown together.
            var validationErrors = ValidateModel();
            if (validationErrors.Count > 0)
            {
                this.errors = validationErrors;
                showErrorMessage = true;
                return;
            }

            // Clears prerequisites that were entered before add-on was switched off, so that
            // hidden entries are not posted.
            if (!formModel.IsAddon)
            {
                formModel.PreRequisites = new List<string>();
            }

            // The flag is set before the first await. Blazor renders when the handler first
            // yields, so the spinner is visible during the upload and the save.
            isSaving = true;
            try
            {
                string imageFileUrl = null;
                if (imageFile != null)
                {
                    // The upload runs before the save so that its URL can be stored on the model.
                    // If the upload throws, SaveOffer never runs.
                    imageFileUrl = await UploadImage(imageFile);
                }

                await SaveOffer(imageFileUrl);
            }
            catch (Exception e)
            {
                // UploadImage and SaveOffer already throw user-facing messages, so the message is
                // shown as it is.
                this.errors.Add(e.Message);
                showErrorMessage = true;
            }
            finally
            {
                // Resetting the flag in finally re-enables the buttons whether the save succeeded
                // or failed.
                isSaving = false;
            }
        }

        /// <summary>
        /// Sets ImageUrl, which stays null when there was no image, and posts the model. A success
        /// status shows the success modal. Every other outcome throws an exception whose message
        /// Submit displays.
        /// </summary>
        private async Task SaveOffer(string imageFileUrl)
        {
            formModel.ImageUrl = imageFileUrl;
            HttpResponseMessage response = await genericOfferService.SubmitGenericOfferCreation(formModel, ComponentCancellationToken);
            if (response != null && response.Content != null)
            {
                if (response.IsSuccessStatusCode)
                {
                    showSuccessMessage = true;
                    return;
                }
                else
                {
                    // A failed response body is read as an ErrorResponseViewModel. If the body is
                    // not valid JSON, the resulting exception reaches Submit's catch and its
                    // message is shown.
                    ErrorResponseViewModel errorResponse = await response.Content.ReadFromJsonAsync<ErrorResponseViewModel>();
                    if (errorResponse != null)
                    {
                        // The error type is matched by its exact string, and only this type is
                        // replaced by a localized message. Any other type passes the server's
                        // description through.
                        if (errorResponse.Type == "EntityAlreadyExistsException")
                        {
                            throw new Exception(localizer["IdentifierAlreadyExists"]);
                        }
                        else
                        {
                            throw new Exception(errorResponse.Description);
                        }
                    }
                    // Used when a failed response has a null body after parsing.
                    throw new Exception(generalLocalizer["InvalidFormMessage"]);
                }
            }
            // Used when there is no response at all or the response has no content.
            throw new Exception(generalLocalizer["InvalidFormMessage"]);
        }

        /// <summary>
        /// Returns the URL produced by the upload. An ApiErrorException is rethrown with the
        /// server's description; every other exception, including a cancellation, becomes the
        /// generic invalid-form message.
        /// </summary>
        private async Task<string> UploadImage(ImageFile imageFile)
        {
            try
            {
                return await genericOfferService.UploadOfferImage(imageFile, ComponentCancellationToken);
            }
            catch (ApiErrorException e)
            {
                throw new Exception(e.ErrorResponse.Description);
            }
            catch (Exception)
            {
                throw new Exception(generalLocalizer["InvalidFormMessage"]);
            }
        }

        private void RedirectToOffers()
        {
            NavigationManager.NavigateTo("/Offers");
        }

        /// <summary>
        /// Ignores events without a value. Checking a term only adds it. Unchecking it also prunes
        /// frequencies: if the only selected term that allowed a chosen frequency is unchecked,
        /// that frequency is removed.
        /// </summary>
        private void ToggleTerm(TermDuration term, ChangeEventArgs evt)
        {
            if (evt == null || evt.Value == null)
            {
                return;
            }
            if ((bool)evt.Value)
            {
                formModel.Terms.Add(term);
            }
            else
            {
                formModel.Terms.Remove(term);
                RemoveDisallowedBillingFrequencies();
            }
        }

        /// <summary>
        /// Collects the disallowed frequencies first and removes them afterwards, because removing
        /// from the list while foreach enumerates it would throw InvalidOperationException.
        /// </summary>
        private void RemoveDisallowedBillingFrequencies()
        {
            List<BillingFrequency> billingFrequenciesToRemove = new List<BillingFrequency>();
            foreach (var billingFrequency in formModel.BillingFrequencies)
            {
                if (!IsBillingFrequencyAllowed(billingFrequency))
                {
                    billingFrequenciesToRemove.Add(billingFrequency);
                }
            }
            formModel.BillingFrequencies.RemoveAll(billingFrequency => billingFrequenciesToRemove.Contains(billingFrequency));
        }

        /// <summary>
        /// Does not check whether the frequency is allowed. That rule is kept by the disabled
        /// attribute on the checkbox and by the pruning done in ToggleTerm.
        /// </summary>
        private void ToggleBillingFrequency(BillingFrequency billingFrequency, ChangeEventArgs evt)
        {
            if (evt == null || evt.Value == null)
            {
                return;
            }
            if ((bool)evt.Value)
            {
                formModel.BillingFrequencies.Add(billingFrequency);
            }
            else
            {
                formModel.BillingFrequencies.Remove(billingFrequency);
            }
        }

        /// <summary>
        /// Adds a blank entry; ValidateModel rejects blank entries at submit if they are still
        /// blank.
        /// </summary>
        private void AddPreRequisite()
        {
            formModel.PreRequisites.Add(string.Empty);
        }

        /// <summary>
        /// Writes the value to the index that was captured when the row was rendered. Blazor
        /// supplies a string value for a text input change.
        /// </summary>
        private void ChangePreRequisite(int index, ChangeEventArgs evt)
        {
            if (evt == null || evt.Value == null)
            {
                return;
            }

            formModel.PreRequisites[index] = (string)evt.Value;
        }

        /// <summary>
        /// RemoveAt shifts every later item down by one, and the next render rebuilds their
        /// handlers with the new indexes.
        /// </summary>
        private void RemovePreRequisite(int index)
        {
            formModel.PreRequisites.RemoveAt(index);
        }

        /// <summary>
        /// Switching add-on off keeps the prerequisite list; it is cleared only in Submit.
        /// </summary>
        private void OnChangeIsAddon(ChangeEventArgs evt)
        {
            if (evt == null || evt.Value == null)
            {
                return;
            }

            formModel.IsAddon = (bool)evt.Value;
        }

        /// <summary>
        /// Collects every failed rule instead of stopping at the first one, and returns a new list.
        /// Each rule adds at most one message, because the loops break on their first hit.
        /// </summary>
        private List<string> ValidateModel()
        {
            List<string> errors = new();

            // Equal values pass. For example, a minimum of 10 with a maximum of 5 adds one
            // message, while 5 and 5 adds none.
            if (formModel.MaxQuantity < formModel.MinQuantity)
            {
                errors.Add(localizer["OfferMaxQuantityLessThenMinQuantity"]);
            }

            // An ERP price equal to the list price passes; only a lower ERP price fails.
            if (formModel.ERPPrice < formModel.ListPrice)
            {
                errors.Add(localizer["OfferERPPriceLessThenListPrice"]);
            }

            if (formModel.IsAddon)
            {
                if (formModel.PreRequisites.Count == 0)
                {
                    errors.Add(localizer["OfferPreRequisiteRequired"]);
                }
                foreach (var prereq in formModel.PreRequisites)
                {
                    // Trim makes entries of only whitespace count as empty, so "  " is rejected
                    // just as "" is.
                    if (string.IsNullOrEmpty(prereq.Trim()))
                    {
                        errors.Add(localizer["OfferPreRequisiteEmpty"]);
                        break;
                    }
                }

                // Duplicates are found by exact, case-sensitive comparison of the untrimmed text,
                // so "abc" and "abc " both pass. Two blank rows add both the empty message and the
                // duplicate message.
                List<string> tmpPrereq = new List<string>();
                foreach (var prereq in formModel.PreRequisites)
                {
                    if (tmpPrereq.Contains(prereq))
                    {
                        errors.Add(localizer["OfferPreRequisiteDuplicate"]);
                        break;
                    }
                    tmpPrereq.Add(prereq);
                }
            }

            // At least one term and at least one billing frequency must be selected.
            if (formModel.Terms.Count == 0)
            {
                errors.Add(localizer["OfferTermsRequired"]);
            }

            if (formModel.BillingFrequencies.Count == 0)
            {
                errors.Add(localizer["OfferBillingFrequenciesRequired"]);
            }

            return errors;
        }

        /// <summary>
        /// Returns true as soon as any selected term lists the frequency among its allowed ones,
        /// and false when Terms is empty. Both the disabled state of the checkboxes and the pruning
        /// after a term is unchecked rely on this result.
        /// </summary>
        private bool IsBillingFrequencyAllowed(BillingFrequency billingFrequency)
        {
            foreach (var term in formModel.Terms)
            {
                if (term.GetAllowedBillingFrequencies().Contains(billingFrequency))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
