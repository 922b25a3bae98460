/*
 * Lets a user create a reseller in a Blazor form bound to a GenericResellerViewModel, with
 * validation kept in an EditContext and a ValidationMessageStore built at initialization. Edits to
 * a price margin's MarginRule or Value re-run that margin's check and put any error on its Value
 * field. Checkboxes for offer types add or remove entries in two lists that must stay aligned by
 * index. A caller runs IsFormValid, which validates everything and, on success, converts the view
 * model and passes it back through ProviderResellerChanged for two-way binding.
 */
using BaseRazorClassLibrary.Enumerations;
using BaseRazorClassLibrary.Extensions;
using BaseRazorClassLibrary.Interfaces;
using BaseRazorClassLibrary.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using Microsoft.RazorClassLibrary.ViewModels;
using Generic.RazorClassLibrary.Shared.ResourceFiles;

namespace Generic.RazorClassLibrary.Partials.Resellers
{
    public partial class GenericCreateReseller : ComponentBase, IProviderReseller
    {
        [Inject]
        private IStringLocalizer<BaseRazorClassLibrary.Shared.ResourceFiles.Resources> generalLocalizer { get; set; } = null!;

        [Inject]
        private IStringLocalizer<Resources> localizer { get; set; } = null!;

        public GenericResellerViewModel Reseller { get; set; } = new GenericResellerViewModel();

        private EditContext? editContext;
        private ValidationMessageStore? messageStore;

        [Parameter]
        public BaseRazorClassLibrary.Models.ProviderReseller ProviderReseller { get; set; } = null!;

        [Parameter]
        public EventCallback<BaseRazorClassLibrary.Models.ProviderReseller> ProviderResellerChanged { get; set; }

        [Parameter]
        public string ProviderInstanceData { get; set; } = null!;

        [Parameter]
        public List<OfferType>? SupportedOfferTypes { get; set; }

        protected override void OnInitialized()
        {
            // The context and store are created once, so later field events and messages always
            // refer to this same Reseller instance.
            editContext = new EditContext(Reseller);
            messageStore = new ValidationMessageStore(editContext);
            editContext.OnFieldChanged += OnFormUpdate;
        }

        protected override void OnParametersSet()
        {
            // Runs on every parameter update, so the view model keeps the instance id of the
            // latest ProviderReseller the parent passes in.
            Reseller.ProviderInstanceId = ProviderReseller.ProviderInstanceId;
        }

        public async Task<bool> IsFormValid()
        {
            var isFormValid = editContext!.Validate();
            
            if (isFormValid)
            {
                // A new ProviderReseller replaces the bound parameter and is only raised to the
                // parent when validation passes, so the parent never receives an invalid reseller.
                ProviderReseller = GenericResellerViewModel.ToProviderReseller(Reseller);
                await UpdateProviderResellerValue();
            }

            return isFormValid;
        }
        
        private async Task UpdateProviderResellerValue()
        {
            await ProviderResellerChanged.InvokeAsync(ProviderReseller);
        }
        
        public void ToogleOfferTypeMargin(ChangeEventArgs e, OfferType offerType)
        {
            // The value is cast straight to bool, so the event must come from a checkbox, or the
            // cast throws.
            if ((bool)e.Value!)
            {
                if (!Reseller.OfferTypes.Contains(offerType))
                {
                    Reseller.OfferTypes.Add(offerType);
                    // OfferTypes and PriceMargins are parallel lists: the margin at index i
                    // belongs to the offer type at index i, so both lists always grow together.
                    Reseller.PriceMargins.Add(new PriceMargin(null, null));
                }
            } else 
            {
                if (Reseller.OfferTypes.Contains(offerType))
                {
                    var index = Reseller.OfferTypes.IndexOf(offerType);
                    // Both lists lose the same index, so the pairing stays intact; for example,
                    // removing the second of three offer types also drops the second margin.
                    Reseller.OfferTypes.RemoveAt(index);
                    Reseller.PriceMargins.RemoveAt(index);
                }
            }
        }

        private void OnFormUpdate(object? sender, FieldChangedEventArgs e)
        {
            // Clears earlier custom messages for the changed field before any new check adds
            // messages again.
            messageStore!.Clear(e.FieldIdentifier);

            if (e.FieldIdentifier.FieldName is "MarginRule" or "Value")
            {
                // Assumes every field named MarginRule or Value belongs to a PriceMargin instance;
                // any other model type would make this cast throw.
                ValidatePriceMargin((PriceMargin)e.FieldIdentifier.Model);
            }
        }

        /// <summary>
        /// The field is looked up on the margin at the given index in the context's model. Only
        /// MarginRule and Value are checked; any other name returns false.
        /// </summary>
        private bool IsInputModified(string fieldName, int index)
        {
            if (fieldName.Equals("MarginRule"))
            {
                var fieldIdentifier = new FieldIdentifier(
                    ((GenericResellerViewModel)editContext!.Model).PriceMargins[index], 
                    fieldName
                );

                return editContext.IsModified(fieldIdentifier);
            }

            if (fieldName.Equals("Value"))
            {
                var fieldIdentifier = new FieldIdentifier(
                    ((GenericResellerViewModel)editContext!.Model).PriceMargins[index], 
                    fieldName
                );
                
                return editContext.IsModified(fieldIdentifier);
            }
            
            return false;
        }

        private void ValidateAllPriceMargins()
        {
            // The single PriceMargin is checked first, then each per-offer-type margin in the
            // list.
            ValidatePriceMargin(Reseller.PriceMargin);
            
            foreach (var priceMargin in Reseller.PriceMargins)
            {
                ValidatePriceMargin(priceMargin);
            }
        }

        private void ValidatePriceMargin(PriceMargin priceMargin)
        {
            // A margin with no rule or no value is skipped and keeps whatever messages it already
            // has.
            if (priceMargin.MarginRule is not null && priceMargin.Value.HasValue)
            {
                FieldIdentifier valueFieldIdentifier = new(priceMargin, "Value");
                messageStore!.Clear(valueFieldIdentifier);
                // The localized InvalidMarginValue text is passed in, and a null result means the
                // value is accepted.
                var error = priceMargin.GetMarginValueError(generalLocalizer["InvalidMarginValue"]);
                if (error is not null)
                {
                    messageStore!.Add(valueFieldIdentifier, error);
                }
            }
        }
    }
}
