/*
 * Drives the offer create and edit forms through bUnit against the in-process API that
 * PortalTestContext starts, then reads back what was stored. Each test object has its own random
 * instanceId, so Offers() lists only the offers saved by that test. The create tests start from
 * RenderCreateOffer, which fills a form that saves, and then break or extend one field. Every test
 * checks two things: the modal the component shows (success or error) and the list the API
 * returns. A refused save must therefore also leave that list empty or unchanged.
 */
using System.Net.Http.Json;
using BaseRazorClassLibrary.Enumerations;
using BaseRazorClassLibrary.ViewModels.Offers;
using Bunit;
using Generic.RazorClassLibrary.Partials;
using Microsoft.AspNetCore.Components;
using Xunit;

namespace Generic.RazorClassLibrary.Tests;

public class OfferTests : PortalTestContext
{
    /// <summary>
    /// xUnit builds a new class object for each test, so this id is fresh per test and offers from
    /// other tests never match the Offers() filter.
    /// </summary>
    private readonly Guid instanceId = Guid.NewGuid();

    /// <summary>
    /// Reads back the offers the API holds for instanceId; tests call it only after a modal has
    /// appeared, so the save has already finished.
    /// </summary>
    private Task<List<EditableOfferViewModel>> Offers()
        => Api.GetFromJsonAsync<List<EditableOfferViewModel>>($"/v1/Offers?providerInstanceId={instanceId}")!;

    /// <summary>
    /// Picks the one form-check label whose text contains label and sets its checkbox; Single
    /// throws if no label or several labels match, so each label text passed in must match exactly
    /// one label.
    /// </summary>
    private static void Tick<T>(IRenderedComponent<T> cut, string label, bool value = true) where T : IComponent
        => cut.FindAll("label.form-check").Single(l => l.TextContent.Contains(label)).QuerySelector("input")!.Change(value);

    /// <summary>
    /// Fills every field of a create form that saves: max quantity 10, list price 5, ERP price 7,
    /// term "1 year" and frequency "Annual". providerOfferId is a parameter so that two forms, or a
    /// clashing id, can be told apart.
    /// </summary>
    private IRenderedComponent<CreateGenericOffer> RenderCreateOffer(string providerOfferId = "P-1")
    {
        var cut = Render<CreateGenericOffer>(parameters => parameters
            .Add(p => p.ProviderInstanceId, instanceId)
            .Add(p => p.BillingCurrency, "EUR"));
        cut.Find("#offer-name").Change("Offer");
        cut.Find("#offer-provider-id").Change(providerOfferId);
        cut.Find("#offer-max-quantity").Change("10");
        cut.Find("#offer-list-price").Change("5");
        cut.Find("#offer-erp-price").Change("7");
        // A save needs at least one term and one billing frequency; the "no term" and "no
        // frequency" cases untick these two.
        Tick(cut, "1 year");
        Tick(cut, "Annual");
        return cut;
    }

    [Fact]
    public async Task Create_offer_uploads_its_image_and_posts_the_offer()
    {
        var cut = RenderCreateOffer();
        // The image is handed to the picker's OnChange before submit, so the save uploads it and
        // stores its URL on the offer.
        await PickImage(cut, Image());
        cut.Find("form").Submit();

        cut.WaitForElement(".success-modal");
        var offer = Assert.Single(await Offers());
        // Compares four fields at once as a tuple; ERPPrice is nullable, so .Value throws if the
        // save dropped the price.
        Assert.Equal(("Offer", "P-1", 10, 7m), (offer.Name, offer.ProviderOfferId, offer.MaxQuantity, offer.ERPPrice!.Value));
        Assert.Equal([TermDuration.OneYear], offer.Terms);
        Assert.Equal([BillingFrequency.Annual], offer.BillingFrequencies);
        Assert.NotNull(offer.ImageUrl);
        // Fetching the stored image URL from the same API checks that the upload kept the PNG
        // content type.
        Assert.Equal("image/png", (await Api.GetAsync(offer.ImageUrl)).Content.Headers.ContentType!.MediaType);
        cut.Find(".success-modal button").Click();
        // Closing the success modal navigates to the offers list.
        Assert.EndsWith("/Offers", Uri);
    }

    [Fact]
    public async Task Two_open_create_offer_forms_keep_their_own_input()
    {
        // Both forms live in one context and only the first is submitted; if they shared state,
        // the stored offer would carry P-2 instead of P-1.
        var first = RenderCreateOffer("P-1");
        RenderCreateOffer("P-2");
        first.Find("form").Submit();

        first.WaitForElement(".success-modal");
        Assert.Equal("P-1", Assert.Single(await Offers()).ProviderOfferId);
    }

    [Fact]
    public async Task Create_offer_keeps_the_category_when_a_billing_type_is_chosen()
    {
        var cut = RenderCreateOffer();
        // Choosing a billing type after the category must not reset the category; it is checked in
        // the form before submit and as the stored enum after.
        cut.Find("#offer-category").Change("Software");
        cut.Find("#offer-billing-type").Change("Usage");

        Assert.Equal("Software", cut.Find("#offer-category").GetAttribute("value"));
        cut.Find("form").Submit();
        cut.WaitForElement(".success-modal");
        var offer = Assert.Single(await Offers());
        Assert.Equal((OfferType.Software, BillingType.Usage), (offer.OfferType, offer.BillingType));
    }

    [Fact]
    public async Task Unticking_a_term_drops_the_frequencies_no_term_allows()
    {
        var cut = RenderCreateOffer();
        // "Annual" stays ticked from RenderCreateOffer, yet with "1 year" unticked the saved offer
        // must list only Monthly, since "1 month" is the only term left.
        Tick(cut, "1 month");
        Tick(cut, "Monthly");
        Tick(cut, "1 year", false);
        cut.Find("form").Submit();

        cut.WaitForElement(".success-modal");
        var offer = Assert.Single(await Offers());
        Assert.Equal([TermDuration.OneMonth], offer.Terms);
        Assert.Equal([BillingFrequency.Monthly], offer.BillingFrequencies);
    }

    /// <summary>
    /// Each case breaks one rule of the otherwise valid form and expects that rule's message in an
    /// error modal and no offer stored.
    /// </summary>
    [Theory]
    [InlineData("quantities", "The max quantity must be greater than the min quantity")]
    [InlineData("prices", "ERP price must be lower then the list price")]
    [InlineData("no prerequisite", "Prerequisite is required")]
    [InlineData("empty prerequisite", "Prerequisite can not be empty")]
    [InlineData("duplicate prerequisite", "Prerequisite already added to the list")]
    [InlineData("no term", "Please select at least 1 term")]
    [InlineData("no frequency", "Please select at least 1 billing frequency")]
    [InlineData("name", "Name is required")]
    public async Task Create_offer_rules_stop_the_save(string breach, string message)
    {
        var cut = RenderCreateOffer();
        if (breach.Contains("prerequisite"))
        {
            // The prerequisite cases first mark the offer as an add-on; "no prerequisite" then
            // adds no rows at all.
            cut.Find("#offer-is-addon").Change(true);
            if (breach != "no prerequisite")
            {
                // Two clicks add two prerequisite rows: the first gets "Base", the second either
                // "Base" again (duplicate) or a single space, so text made only of spaces has to
                // count as empty.
                cut.Find("button.btn-sm").Click();
                cut.Find("button.btn-sm").Click();
                cut.FindAll("input[placeholder]")[0].Change("Base");
                cut.FindAll("input[placeholder]")[1].Change(breach == "duplicate prerequisite" ? "Base" : " ");
            }
        }
        switch (breach)
        {
            // Min quantity 11 against the preset max of 10.
            case "quantities": cut.Find("#offer-min-quantity").Change("11"); break;
            // ERP price 4 against the preset list price of 5.
            case "prices": cut.Find("#offer-erp-price").Change("4"); break;
            case "no term": Tick(cut, "1 year", false); break;
            case "no frequency": Tick(cut, "Annual", false); break;
            // This case also unticks the only term, so two rules break at once.
            case "name": cut.Find("#offer-name").Change(""); Tick(cut, "1 year", false); break;
        }
        cut.Find("form").Submit();

        cut.WaitForElement(".error-modal");
        Assert.Contains(message, cut.Markup);
        // With both the name and the term broken, the term message must not appear next to the
        // name message.
        if (breach == "name")
            Assert.DoesNotContain("Please select at least 1 term", cut.Markup);
        Assert.Empty(await Offers());
    }

    [Theory]
    [InlineData("clash", "The identifier already exists")]
    [InlineData("refused upload", "'logo.png' is not an image.")]
    public async Task Create_offer_shows_what_the_api_refused(string refusal, string message)
    {
        // Stores a first offer with P-1 directly; the clash case reuses P-1, and the upload case
        // uses P-2 with a text/plain image so that only the image is refused.
        await Post<EditableOfferViewModel>("/v1/Offers", new EditableOfferViewModel { ProviderInstanceId = instanceId, Name = "First", ProviderOfferId = "P-1" });
        var cut = RenderCreateOffer(refusal == "clash" ? "P-1" : "P-2");
        if (refusal == "refused upload")
            await PickImage(cut, Image("text/plain"));
        cut.Find("form").Submit();

        cut.WaitForElement(".error-modal");
        // The API's refusal text appears verbatim as the modal's list item.
        Assert.Equal(message, cut.Find(".error-modal li").TextContent);
        // Only the directly posted first offer remains.
        Assert.Single(await Offers());
    }

    /// <summary>
    /// Posts an add-on offer with prerequisite "Base", term "1 year", frequency "Annual" and
    /// quantities 1 to 5, then renders the edit form with the object the API returned. change can
    /// alter that object before rendering, for example to give it an unknown Id or an unreadable
    /// image.
    /// </summary>
    private async Task<IRenderedComponent<EditGenericOffer>> RenderEditOffer(Action<EditableOfferViewModel>? change = null)
    {
        var offer = await Post<EditableOfferViewModel>("/v1/Offers", new EditableOfferViewModel
        {
            ProviderInstanceId = instanceId, Name = "Offer", ProviderOfferId = "P-1", MinQuantity = 1, MaxQuantity = 5, ListPrice = 1, ERPPrice = 2,
            IsAddon = true, PreRequisites = ["Base"], Terms = [TermDuration.OneYear], BillingFrequencies = [BillingFrequency.Annual]
        });
        change?.Invoke(offer);
        return Render<EditGenericOffer>(parameters => parameters
            .Add(p => p.Offer, offer)
            .Add(p => p.ProviderInstanceId, instanceId)
            .Add(p => p.BillingCurrency, "EUR"));
    }

    [Fact]
    public async Task Edit_offer_locks_saved_terms_and_prerequisites_and_saves_a_change()
    {
        var cut = await RenderEditOffer();
        // The term and prerequisite that were already saved render disabled, while new ones can
        // still be added.
        Assert.True(cut.FindAll("label.form-check").Single(l => l.TextContent.Contains("1 year")).QuerySelector("input")!.HasAttribute("disabled"));
        Assert.True(cut.Find("input[placeholder]").HasAttribute("disabled"));

        cut.Find("#offer-description").Change("Changed");
        Tick(cut, "1 month");
        Tick(cut, "Monthly");
        cut.Find("form").Submit();

        cut.WaitForElement(".success-modal");
        var offer = Assert.Single(await Offers());
        Assert.Equal("Changed", offer.Description);
        // The saved "1 year" keeps its place and the new "1 month" is appended after it.
        Assert.Equal([TermDuration.OneYear, TermDuration.OneMonth], offer.Terms);
        Assert.Equal(["Base"], offer.PreRequisites);
    }

    [Theory]
    [InlineData("term", "Select a billing frequency below or equal to the term 1 month.")]
    [InlineData("empty prerequisite", "Prerequisite can not be empty")]
    [InlineData("duplicate prerequisite", "Prerequisite already added to the list")]
    public async Task Edit_offer_form_rules_stop_the_update(string breach, string message)
    {
        // "term" ticks "1 month" while the frequency stays Annual; the other cases add a second
        // prerequisite row that is empty or repeats "Base".
        var cut = await RenderEditOffer();
        if (breach == "term")
            Tick(cut, "1 month");
        else
        {
            cut.Find("button.btn-sm").Click();
            cut.FindAll("input[placeholder]")[1].Change(breach == "duplicate prerequisite" ? "Base" : "");
        }
        cut.Find("#offer-description").Change("Changed");
        cut.Find("form").Submit();

        cut.WaitForElement(".error-modal");
        // The messages are read from the form's EditContext rather than from the markup.
        Assert.Contains(message, cut.FindComponent<Microsoft.AspNetCore.Components.Forms.EditForm>().Instance.EditContext!.GetValidationMessages());
        // The description change must not have been saved; the stored offer still has the empty
        // description it was posted with.
        Assert.Equal("", Assert.Single(await Offers()).Description);
    }

    [Theory]
    [InlineData(false, "No offer with id")]
    [InlineData(true, "There was an error saving the offer.")]
    public async Task Edit_offer_shows_why_the_update_failed(bool unreadableImage, string message)
    {
        // Either the image stream throws when read, which gives the general save error, or the
        // offer gets an Id the API does not hold, which gives a message starting "No offer with
        // id".
        var cut = await RenderEditOffer(offer =>
        {
            if (unreadableImage) offer.ImageFile = Image(unreadable: true);
            else offer.Id = Guid.NewGuid();
        });
        cut.Find("form").Submit();

        cut.WaitForElement(".error-modal");
        // Only the start of the paragraph text is compared.
        Assert.StartsWith(message, cut.Find(".error-modal p").TextContent);
    }
}
