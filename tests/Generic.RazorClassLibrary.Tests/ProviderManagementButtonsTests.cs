using Bunit;
using Generic.RazorClassLibrary.Partials;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Generic.RazorClassLibrary.Tests;

public class ProviderManagementButtonsTests : BunitContext
{
    [Fact]
    public void Edit_opens_the_instance_page()
    {
        Services.AddLocalization();
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().Build());
        var providerId = Guid.NewGuid();
        var instanceId = Guid.NewGuid();

        var cut = Render<ProviderManagementButtons>(parameters => parameters
            .Add(p => p.ProviderId, providerId.ToString())
            .Add(p => p.ProviderInstanceId, instanceId.ToString()));
        cut.Find("button").Click();

        Assert.Equal($"http://localhost/Providers/Generic/{providerId}/Instances/{instanceId}", Services.GetRequiredService<NavigationManager>().Uri);
        Assert.Equal("Edit", cut.Find("button").TextContent.Trim());
    }
}
