/*
 * Tests the generic customer and reseller sections, which write margins and provider data into the
 * view model they are given, and the reseller account panel, whose edits reach the API. The
 * customer form fills the shared customer object in place. The reseller form hands a new
 * ProviderReseller to ProviderResellerChanged, which stores it in raised. In both forms the select
 * and number input at index 0 are the overall margin, and later indexes follow the ticked offer
 * types, which SetMargin relies on. GenericResellerViewModelTests checks two static helpers
 * without rendering.
 */
using System.Net.Http.Json;
using Api;
using BaseRazorClassLibrary.Enumerations;
using BaseRazorClassLibrary.Models;
using BaseRazorClassLibrary.ViewModels;
using Bunit;
using Generic.RazorClassLibrary.Partials.Customers;
using Generic.RazorClassLibrary.Partials.Resellers;
using Generic.RazorClassLibrary.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.RazorClassLibrary.ViewModels;
using Xunit;

namespace Generic.RazorClassLibrary.Tests;

public class ProviderSectionTests : PortalTestContext
{
    private readonly Guid instanceId = Guid.NewGuid();
    private readonly ProviderCustomerViewModel customer = new();
    /// <summary>
    /// The last ProviderReseller raised by the reseller form; it stays null while the form is
    /// invalid.
    /// </summary>
    private ProviderReseller? raised;

    private IRenderedComponent<GenericCreateCustomer> RenderCustomer()
        => Render<GenericCreateCustomer>(parameters => parameters
            .Add(p => p.ProviderCustomer, customer)
            .Add(p => p.SupportedOfferTypes, OfferType.List()));

    private IRenderedComponent<GenericCreateReseller> RenderReseller()
        => Render<GenericCreateReseller>(parameters => parameters
            .Add(p => p.ProviderReseller, new ProviderReseller(instanceId, new PriceMargin(), null, null, "{}", EntityStatus.Processing))
            .Add(p => p.ProviderResellerChanged, (ProviderReseller reseller) => raised = reseller)
            .Add(p => p.SupportedOfferTypes, OfferType.List()));

    /// <summary>
    /// Sets the rule select and the value input at the same index, so index identifies one margin
    /// pair.
    /// </summary>
    private static void SetMargin<T>(IRenderedComponent<T> cut, int index, string rule, string value) where T : IComponent
    {
        cut.FindAll("select")[index].Change(rule);
        cut.FindAll("input[type=number]")[index].Change(value);
    }

    [Fact]
    public async Task Customer_section_fills_the_provider_customer()
    {
        var cut = RenderCustomer();
        SetMargin(cut, 0, "Markup", "12");
        cut.Find("input#License").Change(true);
        SetMargin(cut, 1, "Margin", "20");

        // IsFormValid runs through InvokeAsync on the renderer's dispatcher, as it works with
        // component state.
        Assert.True(await cut.InvokeAsync(() => cut.Instance.IsFormValid()));
        Assert.Equal((MarginRule.Markup, 12m), (customer.Margin!.MarginRule, customer.Margin.Value));
        var (offerType, margin) = Assert.Single(customer.OfferTypeMargins);
        Assert.Equal(("License", MarginRule.Margin, 20m), (offerType, margin.MarginRule, margin.Value));
        Assert.Equal("{}", customer.ProviderCustomerData);
        // The generic customer offers only the Commercial segment.
        Assert.Equal([Segment.Commercial], GenericCustomerViewModel.GetProviderCustomerSegments());
    }

    [Fact]
    public async Task Reseller_section_raises_the_provider_reseller_once_valid()
    {
        var cut = RenderReseller();
        Assert.False(await cut.InvokeAsync(() => cut.Instance.IsFormValid()));
        Assert.Null(raised);

        SetMargin(cut, 0, "Markup", "5");
        // The email field takes the JSON a tagify input writes: an array of objects, each with a
        // value.
        cut.Find("#kt_tagify_email").Change("""[{"value":"a@b.c"},{"value":"d@e.f"}]""");

        Assert.True(await cut.InvokeAsync(() => cut.Instance.IsFormValid()));
        Assert.Equal((instanceId, MarginRule.Markup, 5m), (raised!.ProviderInstanceId, raised.PriceMargin.MarginRule, raised.PriceMargin.Value));
        // The recipients are read back out of the ResellerProviderData JSON.
        Assert.Equal(["a@b.c", "d@e.f"], GenericResellerViewModel.GetEmailRecipients(raised.ResellerProviderData).Select(r => r.Value));
    }

    /// <summary>
    /// Ticking License then Software makes index 1 License's pair and index 2 Software's pair, and
    /// Software's empty pair is marked is-invalid until it is set. Unticking License must move
    /// Software's Margin of 20 up to index 1 rather than leave License's Markup of 1 there.
    /// </summary>
    private static void PairThenRemoveTheFirst<T>(IRenderedComponent<T> cut) where T : IComponent
    {
        SetMargin(cut, 0, "Markup", "5");
        cut.Find("input#License").Change(true);
        cut.Find("input#Software").Change(true);
        Assert.Contains("is-invalid", cut.FindAll("select")[2].ClassName);
        SetMargin(cut, 2, "Margin", "20");
        Assert.DoesNotContain("is-invalid", cut.FindAll("select")[2].ClassName);
        Assert.DoesNotContain("is-invalid", cut.FindAll("input[type=number]")[2].ClassName);
        SetMargin(cut, 1, "Markup", "1");
        cut.Find("input#License").Change(false);
        Assert.Equal("20", cut.FindAll("input[type=number]")[1].GetAttribute("value"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task Offer_type_margins_stay_paired_when_one_is_removed(bool reseller)
    {
        Dictionary<string, PriceMargin>? margins;
        if (reseller)
        {
            var cut = RenderReseller();
            PairThenRemoveTheFirst(cut);
            // Validation is what pushes the margins out: into customer for the customer form, and
            // through raised for the reseller form.
            await cut.InvokeAsync(() => cut.Instance.IsFormValid());
            margins = raised!.OfferTypeMargins;
        }
        else
        {
            var cut = RenderCustomer();
            PairThenRemoveTheFirst(cut);
            await cut.InvokeAsync(() => cut.Instance.IsFormValid());
            margins = customer.OfferTypeMargins;
        }

        var (offerType, margin) = Assert.Single(margins!);
        Assert.Equal(("Software", MarginRule.Margin, 20m), (offerType, margin.MarginRule, margin.Value));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void A_margin_value_that_breaks_its_rule_is_reported_on_the_value_field(bool reseller)
    {
        IRenderedComponent<ComponentBase> cut = reseller ? RenderReseller() : RenderCustomer();
        // A value of 150 is rejected under the Margin rule but accepted under Markup, so the
        // message appears on the value field and then clears.
        SetMargin(cut, 0, "Margin", "150");

        Assert.Equal("The margin value is not valid for this margin rule.", cut.Find(".validation-message").TextContent);
        SetMargin(cut, 0, "Markup", "150");
        Assert.Empty(cut.FindAll(".validation-message"));
    }

    [Fact]
    public async Task Reseller_account_shows_the_recipients_and_updates_them()
    {
        // The recipients sit as a JSON string inside the JSON provider data, hence the escaped
        // quotes.
        var providerReseller = new ProviderReseller(instanceId, new PriceMargin(MarginRule.Markup, 5), null, "R-1", """{"EmailRecipients":"[{\"value\":\"a@b.c\"},{\"value\":\"d@e.f\"}]"}""", EntityStatus.Processing);
        var reseller = await Post<Reseller>("/v1/Resellers", providerReseller);
        var cut = Render<GenericResellerAccount>(parameters => parameters
            .Add(p => p.ResellerId, reseller.Id)
            .Add(p => p.ProviderReseller, providerReseller));
        Assert.Equal(["a@b.c", "d@e.f"], cut.FindAll(".text-gray-600").Select(e => e.TextContent));

        // The link opens edit mode and the success-coloured button saves; the list updates
        // asynchronously, hence WaitForAssertion.
        cut.Find("a.cursor-pointer").Click();
        cut.Find("#kt_tagify_email").Change("""[{"value":"x@y.z"},{"value":"u@v.w"}]""");
        cut.Find("button.btn-active-color-success").Click();

        cut.WaitForAssertion(() => Assert.Equal(["x@y.z", "u@v.w"], cut.FindAll(".text-gray-600").Select(e => e.TextContent)));
        // Reading the reseller back confirms that the change reached the API and not just the
        // markup.
        var stored = await Api.GetFromJsonAsync<Reseller>($"/v1/Resellers/{reseller.Id}");
        Assert.Equal(["x@y.z", "u@v.w"], GenericResellerViewModel.GetEmailRecipients(stored!.ProviderResellers[0].ResellerProviderData).Select(r => r.Value));
    }
}

public class GenericResellerViewModelTests
{
    /// <summary>
    /// Both null and an empty EmailRecipients string give zero recipients instead of throwing.
    /// </summary>
    [Theory]
    [InlineData(null, 0)]
    [InlineData("""{"EmailRecipients":""}""", 0)]
    [InlineData("""{"EmailRecipients":"[{\"value\":\"a@b.c\"},{\"value\":\"d@e.f\"}]"}""", 2)]
    public void GetEmailRecipients_reads_the_nested_recipients(string? providerData, int count)
        => Assert.Equal(count, GenericResellerViewModel.GetEmailRecipients(providerData!).Count);

    /// <summary>
    /// OfferTypes and PriceMargins pair by index, so a length mismatch gives null rather than a
    /// partial map.
    /// </summary>
    [Fact]
    public void OfferTypeMargins_is_null_when_the_lists_differ_in_length()
        => Assert.Null(new GenericResellerViewModel { OfferTypes = [OfferType.License], PriceMargins = [] }.OfferTypeMargins);
}
