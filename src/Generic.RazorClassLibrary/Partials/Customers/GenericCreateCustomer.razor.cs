/*
 * Runs a Blazor customer-creation form in which the user picks offer types and gives each one a
 * price margin. OnInitializedAsync must run first: it builds the EditContext and
 * ValidationMessageStore over the GenericCustomerViewModel field, and every later method uses
 * them. The view model's OfferTypes and PriceMargins lists stay paired by index.
 * ToogleOfferTypeMargin keeps the pairing, OnFormUpdate validates margin fields as they change,
 * and IsFormValid copies the result into ProviderCustomer before running full validation.
 */
using BaseRazorClassLibrary.Enumerations;
using BaseRazorClassLibrary.Extensions;
using BaseRazorClassLibrary.Models;
using BaseRazorClassLibrary.Shared.Models;
using BaseRazorClassLibrary.Shared.ResourceFiles;
using BaseRazorClassLibrary.ViewModels;
using Generic.RazorClassLibrary.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;

namespace Generic.RazorClassLibrary.Partials.Customers
{
    public partial class GenericCreateCustomer : IProviderCustomer
    {
        private EditContext editContext = null!;
        private ValidationMessageStore messageStore = null!;

        [Parameter]
        public ProviderCustomerViewModel ProviderCustomer { get; set; } = null!;
        [Parameter]
        public List<OfferType> SupportedOfferTypes { get; set; } = null!;

        protected override async Task OnInitializedAsync()
        {
            // Field-level validation and modification tracking both hang off this context, so it
            // has to wrap the same instance that the markup binds to.
            editContext = new EditContext(GenericCustomerViewModel);
            messageStore = new ValidationMessageStore(editContext);
            editContext.OnFieldChanged += OnFormUpdate;
        }

        public bool IsFormValid()
        {
            // Stays empty if either list is null or their counts differ. In that case
            // ProviderCustomer receives no margins at all.
            Dictionary<string, PriceMargin> offerTypeMargins = new Dictionary<string, PriceMargin>();

            if (GenericCustomerViewModel.OfferTypes != null && GenericCustomerViewModel.PriceMargins != null
                && GenericCustomerViewModel.OfferTypes.Count == GenericCustomerViewModel.PriceMargins.Count)
            {
                // Pairs the lists by position, so OfferTypes [A, B] with PriceMargins [m0, m1]
                // gives {A.Name: m0, B.Name: m1}. Dictionary.Add throws if two offer types share a
                // Name.
                for (int i = 0; i < GenericCustomerViewModel.OfferTypes.Count; i++)
                    offerTypeMargins.Add(GenericCustomerViewModel.OfferTypes[i].Name, GenericCustomerViewModel.PriceMargins[i]);
            }

            ProviderCustomer.OfferTypeMargins = offerTypeMargins;
            ProviderCustomer.Margin = GenericCustomerViewModel.Margin;
            ProviderCustomer.ProviderCustomerData = GenericCustomerViewModel.ProviderData;
            // ProviderCustomer is filled in whether or not validation passes.
            return editContext.Validate();
        }

        public void UpdatedCountryValidationRules(CountryRules countryValidationRules)
        {
        }

        private void ToogleOfferTypeMargin(ChangeEventArgs e, OfferType offerType)
        {
            // Adds or removes at the same index in both lists so they stay aligned. Unchecking A
            // from [A, B] / [m0, m1] leaves [B] / [m1]. Checking a type that is already present
            // does nothing.
            if ((bool)e.Value!)
            {
                if (!GenericCustomerViewModel.OfferTypes.Contains(offerType))
                {
                    GenericCustomerViewModel.OfferTypes.Add(offerType);
                    GenericCustomerViewModel.PriceMargins.Add(new PriceMargin());
                }
            }
            else
            {
                if (GenericCustomerViewModel.OfferTypes.Contains(offerType))
                {
                    int index = GenericCustomerViewModel.OfferTypes.IndexOf(offerType);
                    GenericCustomerViewModel.OfferTypes.RemoveAt(index);
                    GenericCustomerViewModel.PriceMargins.RemoveAt(index);
                }
            }
        }

        private void OnFormUpdate(object? sender, FieldChangedEventArgs e)
        {
            messageStore.Clear(e.FieldIdentifier);

            // The cast assumes that any field named MarginRule or Value in this form belongs to a
            // PriceMargin.
            if (e.FieldIdentifier.FieldName == nameof(PriceMargin.MarginRule)
                || e.FieldIdentifier.FieldName == nameof(PriceMargin.Value))
                ValidatePriceMargin((PriceMargin)e.FieldIdentifier.Model);
        }

        private void ValidatePriceMargin(PriceMargin priceMargin)
        {
            if (priceMargin.MarginRule is not null)
            {
                if (priceMargin.Value is not null)
                {
                    FieldIdentifier field = new FieldIdentifier(priceMargin, nameof(PriceMargin.Value));
                    // Clears the Value messages even when the change came from MarginRule, so an
                    // old error is dropped once the pair becomes valid.
                    messageStore.Clear(field);

                    string? valueError = priceMargin.GetMarginValueError(generalLocalizer["InvalidMarginValue"]);

                    if (valueError != null)
                        messageStore.Add(field, valueError);
                }
            }
        }

        private bool IsInputModified(string fieldName, int index)
        {
            if (fieldName.Equals(nameof(PriceMargin.MarginRule)))
            {
                // The index must be valid for PriceMargins or the indexer throws. Any other field
                // name returns false.
                FieldIdentifier fieldMarginRule = new FieldIdentifier(((GenericCustomerViewModel)editContext.Model).PriceMargins[index], nameof(PriceMargin.MarginRule));
                return (editContext.IsModified(fieldMarginRule));
            }
            else if (fieldName.Equals(nameof(PriceMargin.Value)))
            {
                FieldIdentifier fieldValue = new FieldIdentifier(((GenericCustomerViewModel)editContext.Model).PriceMargins[index], nameof(PriceMargin.Value));
                return (editContext.IsModified(fieldValue));
            }
            else
                return false;
        }

        [Inject]
        IStringLocalizer<Resources> generalLocalizer { get; set; } = null!;
        /// <summary>
        /// Created together with the component, so it exists before OnInitializedAsync wraps it in
        /// the EditContext.
        /// </summary>
        GenericCustomerViewModel GenericCustomerViewModel = new GenericCustomerViewModel();
    }
}
