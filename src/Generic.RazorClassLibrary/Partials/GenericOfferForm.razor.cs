/*
 * Provides a Blazor form, limited to the "csp" role, for creating or editing an offer and handing
 * it back to the parent through OnSubmit. InitializeForm wraps the offer in an EditContext and
 * hooks HandleValidationRequested into it, so every Validate call runs the form's own rules and
 * records their errors in a shared ValidationMessageStore. The toggle and prerequisite handlers
 * change the offer's Terms, BillingFrequencies and PreRequisites lists in place. Removing a term
 * also drops any billing frequency that no remaining term allows. Submit validates, empties
 * prerequisites for non-addon offers, then raises OnSubmit.
 */
using BaseRazorClassLibrary.Enumerations;
using BaseRazorClassLibrary.ViewModels.Offers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Generic.RazorClassLibrary.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BaseRazorClassLibrary.Shared;
using BaseRazorClassLibrary.Enums;
using BaseRazorClassLibrary.Models;

namespace Generic.RazorClassLibrary.Partials
{
    [Authorize(Roles = "csp")]
    public partial class GenericOfferForm : ComponentWithCancellationToken
    {
        [Inject]
        private NavigationManager NavigationManager { get; set; } = null!;
        [Inject]
        private IStringLocalizer<BaseRazorClassLibrary.Shared.ResourceFiles.Resources> generalLocalizer { get; set; } = null!;
        [Inject]
        private IStringLocalizer<Generic.RazorClassLibrary.Shared.ResourceFiles.Resources> localizer { get; set; } = null!;
        [Inject]
        private IGenericOfferService genericOfferService { get; set; } = null!;

        [Parameter]
        public Guid ProviderInstanceId { get; set; }
        [Parameter]
        public string? BillingCurrency { get; set; }
        [Parameter]
        public EditableOfferViewModel? Offer { get; set; }
        [Parameter]
        public EventCallback<EditableOfferViewModel> OnSubmit { get; set; }
        [Parameter]
        public EventCallback OnCancel { get; set; }
        [Parameter]
        public bool EditMode { get; set; }
        [Parameter]
        public bool IsLoading { get; set; }
        [Parameter]
        public bool IsSubmitting { get; set; }


        /// <summary>
        /// Assigned in InitializeForm; until then it holds null despite the null! initializer.
        /// </summary>
        private EditContext editContext = null!;
        private bool showSuccessMessage;
        private bool showErrorMessage;
        /// <summary>
        /// Stays true until InitializeForm has built the edit context and message store.
        /// </summary>
        private bool isInitializing = true;
        /// <summary>
        /// Holds the errors from the form's own rules, keyed to fields of the offer inside
        /// editContext.
        /// </summary>
        private ValidationMessageStore messageStore = null!;
        /// <summary>
        /// Snapshot of the offer's prerequisite count and term names, taken once when the form is
        /// initialized.
        /// </summary>
        private int initialPreRequisitesCount;
        private HashSet<string> initialTerms = new HashSet<string>();

        protected override async Task OnInitializedAsync()
        {
            InitializeForm();
        }

        public void InitializeForm()
        {
            // When the parent passes no offer, a new one is made for the given provider instance,
            // so later handlers can dereference Offer.
            Offer ??= new EditableOfferViewModel()
            {
                ProviderInstanceId = ProviderInstanceId
            };

            // The edit context must exist before the message store below, which is built from it.
            editContext = new EditContext(Offer);

            initialPreRequisitesCount = Offer?.PreRequisites?.Count() ?? 0;
            // Only term names are kept, so repeated names collapse into one entry.
            initialTerms = new HashSet<string>(Offer.Terms.Select(t => t.Name));

            // After this, each editContext.Validate call, including the one in Submit, runs
            // HandleValidationRequested.
            editContext.OnValidationRequested += HandleValidationRequested;
            messageStore = new ValidationMessageStore(editContext);

            isInitializing = false;
        }

        public override void Dispose()
        {
            // Dispose can run before InitializeForm has set editContext, so the unsubscribe is
            // guarded.
            if (editContext != null)
            {
                editContext.OnValidationRequested -= HandleValidationRequested;
            }
            base.Dispose();
        }

        private async Task OnFileChange(ImageFile file)
        {
            // Only the image field's messages are cleared, so an earlier load error disappears
            // once a file is accepted.
            messageStore.Clear(() => Offer.ImageFile);
            Offer.ImageFile = file;
        }

        private async Task OnFileError(Exception ex)
        {
            messageStore.Add(() => Offer.ImageFile, localizer["ProviderImageError"]);
        }

        private async Task Submit()
        {
            // Validate raises OnValidationRequested, so the messages added by
            // HandleValidationRequested decide the result.
            if (!editContext.Validate())
            {
                showErrorMessage = true;
                return;
            }

            // A non-addon offer is submitted with an empty prerequisite list, which discards
            // entries typed while it was flagged as an addon.
            if (!Offer.IsAddon)
            {
                Offer.PreRequisites = new List<string>();
            }

            await OnSubmit.InvokeAsync(Offer);
        }

        private void HandleValidationRequested(object? sender, ValidationRequestedEventArgs args)
        {
            // Every stored message is cleared first, including an image error from OnFileError, so
            // only this run's findings remain.
            messageStore?.Clear();

            if (Offer == null)
            {
                return;
            }

            // For example, min 5 and max 3 flags MaxQuantity, while equal values pass.
            if (Offer.MaxQuantity < Offer.MinQuantity)
            {
                messageStore?.Add(() => Offer.MaxQuantity, localizer["OfferMaxQuantityLessThenMinQuantity"]);
            }

            // ERPPrice must be at least ListPrice, and equal prices pass.
            if (Offer.ERPPrice < Offer.ListPrice)
            {
                messageStore?.Add(() => Offer.ERPPrice, localizer["OfferERPPriceLessThenListPrice"]);
            }

            if (Offer.IsAddon)
            {
                if (Offer.PreRequisites.Count == 0)
                {
                    messageStore?.Add(() => Offer.PreRequisites, localizer["OfferPreRequisiteRequired"]);
                }

                foreach (var preRequisite in Offer.PreRequisites)
                {
                    // Whitespace-only entries count as empty, and the break reports the problem
                    // once.
                    if (string.IsNullOrEmpty(preRequisite.Trim()))
                    {
                        messageStore?.Add(() => Offer.PreRequisites, localizer["OfferPreRequisiteEmpty"]);
                        break;
                    }
                }

                // The duplicate check compares the raw strings with ordinal, case-sensitive
                // equality and no trimming, so "A","A" is flagged but "A","a" is not.
                var preRequisites = new List<string>();

                foreach (var preRequisite in Offer.PreRequisites)
                {
                    if (preRequisites.Contains(preRequisite))
                    {
                        messageStore?.Add(() => Offer.PreRequisites, localizer["OfferPreRequisiteDuplicate"]);
                        break;
                    }
                    else
                    {
                        preRequisites.Add(preRequisite);
                    }
                }
            }

            if (Offer.Terms.Count == 0)
            {
                messageStore?.Add(() => Offer.Terms, localizer["OfferTermsRequired"]);
            }

            if (Offer.BillingFrequencies.Count == 0)
            {
                messageStore?.Add(() => Offer.BillingFrequencies, localizer["OfferBillingFrequenciesRequired"]);
            }
            else
            {
                // Each selected term must share at least one frequency with the selection; the
                // first term that fails is reported and the loop stops. With no terms, nothing is
                // checked here.
                foreach (var term in Offer.Terms)
                {
                    var allowedBillingFrequencies = term.GetAllowedBillingFrequencies();
                    if (!Offer.BillingFrequencies.Intersect(allowedBillingFrequencies).Any())
                    {
                        // The "{term}" placeholder in the localized text is replaced with the
                        // localized term name.
                        var message = generalLocalizer["NeedOfferBillingFrequencyBelowOrEqualToTerm"].ToString().Replace("{term}", generalLocalizer[term.Name]);
                        messageStore?.Add(() => Offer.BillingFrequencies, message);

                        break;
                    }
                }
            }
        }

        private void ToggleTerm(TermDuration term, ChangeEventArgs evt)
        {
            // Change events without a value are ignored.
            if (evt == null || evt.Value == null)
            {
                return;
            }

            if ((bool)evt.Value)
            {
                Offer.Terms.Add(term);
            }
            else
            {
                // Removing a term can leave frequencies that only that term allowed, so they are
                // pruned. Adding a term never removes any.
                Offer.Terms.Remove(term);
                RemoveDisallowedBillingFrequencies();
            }
        }

        private void RemoveDisallowedBillingFrequencies()
        {
            // Matches are collected first because removing from the list inside the foreach would
            // throw.
            var billingFrequenciesToRemove = new List<BillingFrequency>();

            foreach (var billingFrequency in Offer.BillingFrequencies)
            {
                if (!IsBillingFrequencyAllowed(billingFrequency))
                {
                    billingFrequenciesToRemove.Add(billingFrequency);
                }
            }

            Offer.BillingFrequencies.RemoveAll(billingFrequency => billingFrequenciesToRemove.Contains(billingFrequency));
        }

        private void ToggleBillingFrequency(BillingFrequency billingFrequency, ChangeEventArgs evt)
        {
            if (evt == null || evt.Value == null)
            {
                return;
            }

            if ((bool)evt.Value)
            {
                Offer.BillingFrequencies.Add(billingFrequency);
            }
            else
            {
                Offer.BillingFrequencies.Remove(billingFrequency);
            }
        }

        private void AddPreRequisite()
        {
            // The new blank entry fails validation until it is filled in.
            Offer.PreRequisites.Add(string.Empty);
        }

        private void ChangePreRequisite(int index, ChangeEventArgs evt)
        {
            if (evt == null || evt.Value == null)
            {
                return;
            }

            // The index is the entry's position in PreRequisites, and its value is replaced in
            // place.
            Offer.PreRequisites[index] = (string)evt.Value;
        }

        private void RemovePreRequisite(int index)
        {
            Offer.PreRequisites.RemoveAt(index);
        }

        /// <summary>
        /// Returns true if any selected term allows the frequency. With no terms selected it
        /// returns false, so unticking the last term clears every billing frequency.
        /// </summary>
        private bool IsBillingFrequencyAllowed(BillingFrequency billingFrequency)
        {
            foreach (var term in Offer.Terms)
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
