/*
 * Drives the CreateInstance and ManageInstance pages with bUnit and checks what they store through
 * the API client. Each test seeds or reads instances over HTTP, changes inputs, submits the form,
 * and waits for a modal before asserting. All tests share one static provider id, so the instance
 * counts hold only if each test starts with an empty store.
 */
using System.Net.Http.Json;
using Api;
using BaseRazorClassLibrary.Models;
using Bunit;
using Generic.RazorClassLibrary.Pages;
using Xunit;

namespace Generic.RazorClassLibrary.Tests;

public class InstanceTests : PortalTestContext
{
    private static readonly Guid ProviderId = Guid.NewGuid();

    private Task<List<ProviderInstance>> Instances()
        => Api.GetFromJsonAsync<List<ProviderInstance>>($"/v1/Providers/{ProviderId}/Instances")!;

    /// <summary>
    /// Renders a create page for the shared provider and fills in the alias, currency and
    /// recipients. OnChangeCurrency is called on the type, and the recipients go in as Tagify's
    /// JSON array of value objects.
    /// </summary>
    private IRenderedComponent<CreateInstance> FillCreateInstance(string alias)
    {
        var cut = Render<CreateInstance>(parameters => parameters.Add(p => p.ProviderId, ProviderId.ToString()));
        cut.Find("#provider-instance-alias").Change(alias);
        CreateInstance.OnChangeCurrency("EUR");
        cut.Find("#kt_tagify_email").Change("""[{"value":"a@b.c"},{"value":"d@e.f"}]""");
        return cut;
    }

    [Fact]
    public async Task Create_instance_posts_alias_currency_logo_and_recipients()
    {
        var cut = FillCreateInstance("Acme");
        await PickImage(cut, Image());
        cut.Find("form").Submit();

        cut.WaitForElement(".success-modal");
        var instance = Assert.Single(await Instances());
        Assert.Equal("Acme", instance.Alias);
        Assert.Contains("\"BillingCurrency\":\"EUR\"", instance.ProviderData);
        Assert.Contains("d@e.f", instance.ProviderData);
        // Fetching ImageUrl proves that the picked logo was uploaded and is served with its own
        // content type, not merely linked.
        Assert.Equal("image/png", (await Api.GetAsync(instance.ImageUrl)).Content.Headers.ContentType!.MediaType);
        cut.Find(".success-modal button").Click();
        Assert.EndsWith("/Catalogue?tab=Providers", Uri);
    }

    /// <summary>
    /// There are two ways to fail. An empty alias stops at form validation, while "Taken" passes
    /// validation and clashes with the seeded instance in the API. Either way, only the seeded
    /// instance remains.
    /// </summary>
    [Theory]
    [InlineData("", "Alias is required")]
    [InlineData("Taken", null)]
    public async Task Create_instance_shows_the_error_modal_and_stores_nothing_new(string alias, string? validationMessage)
    {
        await Post<ProviderInstance>("/v1/Providers/CreateInstance", new { ProviderId, Alias = "Taken", ProviderData = "{}" });
        var cut = FillCreateInstance(alias);
        cut.Find("form").Submit();

        cut.WaitForElement(".error-modal");
        if (validationMessage is not null)
            Assert.Contains(validationMessage, cut.Find(".validation-message").TextContent);
        else
            cut.WaitForAssertion(() => Assert.Equal("The provider instance already exists on system level.", cut.Find(".error-modal li").TextContent));
        Assert.Single(await Instances());
        Assert.Empty(cut.FindAll(".success-modal"));
    }

    /// <summary>
    /// Seeds an instance with a tenant id, USD currency, one recipient and a logo URL. It then
    /// renders the manage page and waits for the alias input before returning, so callers see the
    /// loaded form.
    /// </summary>
    private async Task<(ProviderInstance Instance, IRenderedComponent<ManageInstance> Page)> RenderManageInstance()
    {
        // Recipients holds Tagify's JSON as an escaped string inside ProviderData, and the manage
        // page is expected to put it back into the input unchanged.
        var providerData = """{"TenantId":"6b1f5a4e-0000-4000-8000-000000000001","BillingCurrency":"USD","Recipients":"[{\"value\":\"a@b.c\"}]"}""";
        var instance = await Post<ProviderInstance>("/v1/Providers/CreateInstance", new { ProviderId, Alias = "Old", ProviderData = providerData, ImageUrl = "http://localhost/logo.png" });
        var cut = Render<ManageInstance>(parameters => parameters
            .Add(p => p.ProviderId, ProviderId.ToString())
            .Add(p => p.ProviderInstanceId, instance.Id.ToString()));
        cut.WaitForElement("#provider-instance-alias");
        return (instance, cut);
    }

    [Fact]
    public async Task Manage_instance_loads_the_instance_and_saves_an_edit()
    {
        var (instance, cut) = await RenderManageInstance();
        Assert.Equal("Old", cut.Find("#provider-instance-alias").GetAttribute("value"));
        Assert.Equal("""[{"value":"a@b.c"}]""", cut.Find("#kt_tagify_email").GetAttribute("value"));
        Assert.Equal("http://localhost/logo.png", cut.Find("img").GetAttribute("src"));

        cut.Find("#provider-instance-alias").Change("New");
        cut.Find("#kt_tagify_email").Change("""[{"value":"x@y.z"}]""");
        cut.Find("form").Submit();

        cut.WaitForElement(".success-modal");
        var saved = await Api.GetFromJsonAsync<ProviderInstance>($"/v1/Providers/Instances/{instance.Id}");
        Assert.Equal("New", saved!.Alias);
        // The tenant id is unchanged after the save, which shows that the page kept the TenantId
        // inside ProviderData while other fields were edited.
        Assert.Equal("6b1f5a4e-0000-4000-8000-000000000001", saved.InstanceProviderId);
        Assert.Contains("\"BillingCurrency\":\"USD\"", saved.ProviderData);
        Assert.Contains("x@y.z", saved.ProviderData);
    }

    [Fact]
    public async Task Manage_instance_shows_why_the_save_failed()
    {
        var (_, cut) = await RenderManageInstance();
        // The clashing instance is added after the page has loaded, so the conflict surfaces only
        // when the save reaches the API.
        await Post<ProviderInstance>("/v1/Providers/CreateInstance", new { ProviderId, Alias = "Taken", ProviderData = "{}" });
        cut.Find("#provider-instance-alias").Change("Taken");
        cut.Find("form").Submit();

        cut.WaitForAssertion(() => Assert.Equal("The provider instance already exists on system level.", cut.Find(".error-modal li").TextContent));
    }

    [Fact]
    public async Task Manage_instance_previews_a_newly_picked_logo()
    {
        var (_, cut) = await RenderManageInstance();
        var image = Image();
        var field = typeof(ManageInstance).GetField("imageFile", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!;
        // Calls the private OnFileChange with a ready ImageFile through the renderer's dispatcher,
        // so no browser file picker is needed. Render then refreshes the markup before the assert.
        await cut.InvokeAsync(() => typeof(ManageInstance).GetMethod("OnFileChange", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.Invoke(cut.Instance, [image]));
        cut.Render();

        Assert.Equal(image.Base64Uri, cut.Find("img").GetAttribute("src"));
    }
}
