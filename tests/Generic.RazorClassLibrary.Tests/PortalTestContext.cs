using System.Net.Http.Json;
using Api;
using BaseRazorClassLibrary.Models;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Generic.RazorClassLibrary.Tests;

/// <summary>
/// Joins the library as the portal does: its registration method, localization, and the named
/// HttpClient, here served by the API stand-in in-process.
/// </summary>
public abstract class PortalTestContext : BunitContext
{
    protected PortalTestContext()
    {
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        var app = builder.Build();
        app.MapApiStandIn();
        app.Start();
        var server = app.GetTestServer();
        Api = server.CreateClient();

        Services.AddLocalization();
        Services.AddGenericRazorClassLibrary();
        Services.AddHttpClient("CloudCockpitAPIAuthenticatedClient", client => client.BaseAddress = server.BaseAddress)
            .ConfigurePrimaryHttpMessageHandler(() => server.CreateHandler());
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().Build());
    }

    protected HttpClient Api { get; }

    protected string Uri => Services.GetRequiredService<NavigationManager>().Uri;

    protected async Task<T> Post<T>(string url, object body)
    {
        var response = await Api.PostAsJsonAsync(url, body);
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<T>())!;
    }

    /// <summary>
    /// Hands an image on as the image picker does once the browser has resized it.
    /// </summary>
    protected static Task PickImage(IRenderedComponent<IComponent> cut, ImageFile image)
        => cut.InvokeAsync(() => cut.FindComponent<BaseRazorClassLibrary.Shared.InputImageFile>().Instance.OnChange.InvokeAsync(image));

    protected static ImageFile Image(string contentType = "image/png", bool unreadable = false)
        => new("logo.png", $"data:{contentType};base64,iVBORw0=", new TestBrowserFile(contentType, unreadable), contentType);

    /// <summary>
    /// A picked file as the browser hands it on; an unreadable one fails when it is read.
    /// </summary>
    private class TestBrowserFile(string contentType, bool unreadable) : IBrowserFile
    {
        private static readonly byte[] Content = [0x89, 0x50, 0x4E, 0x47, 1, 2, 3];
        public string Name => "logo.png";
        public DateTimeOffset LastModified => DateTimeOffset.Now;
        public long Size => Content.Length;
        public string ContentType => contentType;

        public Stream OpenReadStream(long maxAllowedSize = 512000, CancellationToken cancellationToken = default)
            => unreadable ? throw new IOException("The file can't be read.") : new MemoryStream(Content);
    }
}
