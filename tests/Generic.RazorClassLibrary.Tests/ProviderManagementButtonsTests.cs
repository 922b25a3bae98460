/*
 * Renders the provider management buttons with a provider id and an instance id, and checks that
 * its Edit button navigates to that instance's page under /Providers/Generic.
 */
using Bunit;
using Generic.RazorClassLibrary.Partials;
using Xunit;

namespace Generic.RazorClassLibrary.Tests;

public class ProviderManagementButtonsTests : PortalTestContext
{
    [Fact]
    public void Edit_opens_the_instance_page()
    {
        var providerId = Guid.NewGuid();
        var instanceId = Guid.NewGuid();

        var cut = Render<ProviderManagementButtons>(parameters => parameters
            .Add(p => p.ProviderId, providerId.ToString())
            .Add(p => p.ProviderInstanceId, instanceId.ToString()));
        cut.Find("button").Click();

        Assert.Equal($"http://localhost/Providers/Generic/{providerId}/Instances/{instanceId}", Uri);
        Assert.Equal("Edit", cut.Find("button").TextContent.Trim());
    }
}
