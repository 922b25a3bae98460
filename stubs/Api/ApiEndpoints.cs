// Stand-in for the back-end API: its endpoints, mapped into the host app.
using System.Text.Json.Nodes;
using BaseRazorClassLibrary.Enumerations;
using BaseRazorClassLibrary.Models;
using BaseRazorClassLibrary.Requests.Providers.Commands;
using BaseRazorClassLibrary.ViewModels;
using BaseRazorClassLibrary.ViewModels.Offers;
using BaseRazorClassLibrary.ViewModels.Orders;
using BaseRazorClassLibrary.ViewModels.Subscriptions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;

namespace Api;

public static class ApiEndpoints
{
    public static IEndpointRouteBuilder MapApiStandIn(this IEndpointRouteBuilder app)
    {
        var store = new Store();

        app.MapPost("/v1/Providers/CreateInstance", (CreateProviderInstanceCommand command) =>
        {
            var providerId = Guid.Parse(command.ProviderId);
            if (store.Instances.Values.Any(i => i.ProviderId == providerId && i.Alias == command.Alias))
                return Clash($"An instance with alias '{command.Alias}' already exists.");
            var instance = new ProviderInstance
            {
                Id = Guid.NewGuid(),
                ProviderId = providerId,
                Alias = command.Alias,
                ImageUrl = command.ImageUrl,
                ProviderData = command.ProviderData,
                InstanceProviderId = TenantId(command.ProviderData),
                OfferTypes = command.OfferTypes
            };
            store.Instances[instance.Id] = instance;
            return Results.Ok(instance);
        });
        app.MapGet("/v1/Providers/{providerId:guid}/Instances", (Guid providerId)
            => store.Instances.Values.Where(i => i.ProviderId == providerId).OrderBy(i => i.Alias).ToList());
        app.MapGet("/v1/Providers/Instances/{id:guid}", (Guid id)
            => store.Instances.TryGetValue(id, out var instance) ? Results.Ok(instance) : NotFound("provider instance", id));
        app.MapPut("/v1/ProviderInstances/{id:guid}", (Guid id, ProviderInstance update) =>
        {
            if (!store.Instances.TryGetValue(id, out var instance))
                return NotFound("provider instance", id);
            if (store.Instances.Values.Any(i => i.Id != id && i.ProviderId == instance.ProviderId && i.Alias == update.Alias))
                return Clash($"An instance with alias '{update.Alias}' already exists.");
            instance.Alias = update.Alias;
            instance.ImageUrl = update.ImageUrl;
            instance.ProviderData = update.ProviderData;
            instance.InstanceProviderId = TenantId(update.ProviderData);
            return Results.Ok(instance);
        });

        app.MapPost("/v1/Providers/UploadProviderInstanceImage", (IFormFile imageFile, HttpRequest request) => StoreImage(store, imageFile, request)).DisableAntiforgery();
        app.MapPost("/v1/Offers/upload-generic-offer-image", (IFormFile imageFile, HttpRequest request) => StoreImage(store, imageFile, request)).DisableAntiforgery();
        app.MapGet("/v1/Images/{id:guid}", (Guid id)
            => store.Images.TryGetValue(id, out var image) ? Results.File(image.Content, image.ContentType) : NotFound("image", id));

        app.MapGet("/v1/Offers", (Guid providerInstanceId)
            => store.Offers.Values.Where(o => o.ProviderInstanceId == providerInstanceId).OrderBy(o => o.Name).ToList());
        app.MapGet("/v1/Offers/{id:guid}", (Guid id)
            => store.Offers.TryGetValue(id, out var offer) ? Results.Ok(offer) : NotFound("offer", id));
        app.MapPost("/v1/Offers", (EditableOfferViewModel offer) =>
        {
            if (store.Offers.Values.Any(o => o.ProviderInstanceId == offer.ProviderInstanceId && o.ProviderOfferId == offer.ProviderOfferId))
                return Clash($"An offer with provider offer id '{offer.ProviderOfferId}' already exists.");
            offer.Id = Guid.NewGuid();
            store.Offers[offer.Id.Value] = offer;
            return Results.Created($"/v1/Offers/{offer.Id}", offer);
        });
        app.MapPut("/v1/Offers", (EditableOfferViewModel offer) =>
        {
            if (offer.Id is not { } id || !store.Offers.ContainsKey(id))
                return NotFound("offer", offer.Id);
            store.Offers[id] = offer;
            return Results.Ok(offer);
        });

        app.MapPost("/v1/Resellers", (ProviderReseller providerReseller) =>
        {
            var reseller = new Reseller { Id = Guid.NewGuid(), ProviderResellers = { providerReseller } };
            store.Resellers[reseller.Id] = reseller;
            return Results.Created($"/v1/Resellers/{reseller.Id}", reseller);
        });
        app.MapGet("/v1/Resellers/{id:guid}", (Guid id)
            => store.Resellers.TryGetValue(id, out var reseller) ? Results.Ok(reseller) : NotFound("reseller", id));
        app.MapPatch("/v1/Resellers/{resellerId:guid}/ProviderInstances/{providerInstanceId:guid}/EmailRecipients",
            (Guid resellerId, Guid providerInstanceId, [FromBody] string emailRecipients) =>
        {
            var providerReseller = store.Resellers.TryGetValue(resellerId, out var reseller)
                ? reseller.ProviderResellers.FirstOrDefault(p => p.ProviderInstanceId == providerInstanceId)
                : null;
            if (providerReseller is null)
                return NotFound("reseller", resellerId);
            var providerData = JsonNode.Parse(string.IsNullOrEmpty(providerReseller.ResellerProviderData) ? "{}" : providerReseller.ResellerProviderData) as JsonObject ?? new JsonObject();
            providerData["EmailRecipients"] = emailRecipients;
            providerReseller.ResellerProviderData = providerData.ToJsonString();
            return Results.Text(providerReseller.ResellerProviderData, "application/json");
        });

        app.MapPost("/v1/Orders", (OrderViewModel order) =>
        {
            if (!store.Offers.TryGetValue(order.OfferId, out var offer))
                return NotFound("offer", order.OfferId);
            var subscription = new SubscriptionListItem { Id = Guid.NewGuid(), Name = offer.Name, SubscriptionStatus = SubscriptionStatus.Active, AutoRenewEnabled = order.AutoRenewEnabled };
            store.Subscriptions[subscription.Id] = subscription;
            return Results.Created($"/v1/Subscriptions/{subscription.Id}", subscription);
        });
        app.MapGet("/v1/Subscriptions", () => store.Subscriptions.Values.OrderBy(s => s.Name).ToList());
        app.MapPost("/v1/Subscriptions/{id:guid}/Cancel", (Guid id) =>
        {
            if (!store.Subscriptions.TryGetValue(id, out var subscription))
                return NotFound("subscription", id);
            subscription.SubscriptionStatus = SubscriptionStatus.Cancelled;
            return Results.Ok(subscription);
        });

        return app;
    }

    private static IResult StoreImage(Store store, IFormFile imageFile, HttpRequest request)
    {
        if (!imageFile.ContentType.StartsWith("image/"))
            return Results.Json(new ErrorResponseViewModel { Type = "InvalidFileException", Description = $"'{imageFile.FileName}' is not an image." }, statusCode: StatusCodes.Status400BadRequest);
        using var content = new MemoryStream();
        imageFile.CopyTo(content);
        var id = Guid.NewGuid();
        store.Images[id] = new StoredImage(content.ToArray(), imageFile.ContentType);
        return Results.Text($"{request.Scheme}://{request.Host}/v1/Images/{id}");
    }

    private static string TenantId(string? providerData)
        => providerData is null ? string.Empty : JsonNode.Parse(providerData)?["TenantId"]?.GetValue<string>() ?? string.Empty;

    private static IResult Clash(string description)
        => Results.Json(new ErrorResponseViewModel { Type = "EntityAlreadyExistsException", Description = description }, statusCode: StatusCodes.Status409Conflict);

    private static IResult NotFound(string what, Guid? id)
        => Results.Json(new ErrorResponseViewModel { Type = "EntityNotFoundException", Description = $"No {what} with id '{id}'." }, statusCode: StatusCodes.Status404NotFound);
}
