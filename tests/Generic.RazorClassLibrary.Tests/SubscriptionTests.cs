/*
 * Renders the generic subscription checkout and actions components with and without their inputs.
 * A missing input leads to an error modal or a redirect to /ServiceError instead of an exception.
 * A cancel link appears for an active subscription and not for a cancelled one.
 */
using BaseRazorClassLibrary.Enumerations;
using BaseRazorClassLibrary.ViewModels.Orders;
using BaseRazorClassLibrary.ViewModels.Subscriptions;
using Bunit;
using Generic.RazorClassLibrary.Partials.Subscriptions;
using Microsoft.AspNetCore.Components.Forms;
using Xunit;

namespace Generic.RazorClassLibrary.Tests;

public class SubscriptionTests : PortalTestContext
{
    [Fact]
    public void Checkout_binds_auto_renew_to_the_order_and_shows_an_error_without_one()
    {
        var order = new OrderViewModel();
        var cut = Render<GenericProviderSubscriptionCreation>(parameters => parameters
            .Add(p => p.Order, order)
            .AddCascadingValue(new EditContext(order)));
        cut.Find("input[type=checkbox]").Change(true);
        Assert.True(order.AutoRenewEnabled);
        Assert.Empty(cut.FindAll(".error-modal"));

        // Without an Order the component shows its error modal and renders no inputs.
        var withoutOrder = Render<GenericProviderSubscriptionCreation>();
        Assert.Equal("Error getting order details on subscription creation", withoutOrder.Find(".error-modal p").TextContent);
        Assert.Empty(withoutOrder.FindAll("input"));
    }

    [Fact]
    public void Cancel_on_an_active_subscription_raises_the_callback()
    {
        var subscription = new SubscriptionListItem { Id = Guid.NewGuid(), SubscriptionStatus = SubscriptionStatus.Active };
        SubscriptionListItem? cancelled = null;
        var cut = Render<GenericProviderSubscriptionActions>(parameters => parameters
            .Add(p => p.SubscriptionListItem, subscription)
            .Add(p => p.CancelSubscriptionEventCallback, (SubscriptionListItem item) => cancelled = item));

        // The cancel link hands back the same item object that was passed in.
        cut.Find("a.menu-link").Click();
        Assert.Same(subscription, cancelled);
    }

    [Theory]
    [InlineData("cancelled item", 0, "/")]
    [InlineData("active view model", 1, "/")]
    [InlineData("neither", 0, "/ServiceError")]
    public void Subscription_actions_follow_what_they_are_given(string given, int cancelLinks, string path)
    {
        // Each case sets at most one of the two parameters; with neither, the component navigates
        // to /ServiceError, otherwise the URI stays at the root.
        var cut = Render<GenericProviderSubscriptionActions>(parameters =>
        {
            if (given == "cancelled item")
                parameters.Add(p => p.SubscriptionListItem, new SubscriptionListItem { SubscriptionStatus = SubscriptionStatus.Cancelled });
            if (given == "active view model")
                parameters.Add(p => p.SubscriptionViewModel, new SubscriptionViewModel { Status = SubscriptionStatus.Active });
        });

        Assert.Equal(cancelLinks, cut.FindAll("a.menu-link").Count);
        Assert.Equal("http://localhost" + path, Uri);
    }
}
