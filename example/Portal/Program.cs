/*
 * Hosts the portal with interactive server components, the library's services and pages, and the
 * API routes, all mapped into the same app. Middleware runs localization, Tagify static files,
 * authentication, authorization, then antiforgery.
 */
using Api;
using Generic.RazorClassLibrary;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.FileProviders;
using Portal;
using Portal.Components;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddLocalization();
builder.Services.AddGenericRazorClassLibrary();
// The lambda runs when a client is created, so a missing ApiBaseAddress throws at that point
// rather than at startup.
builder.Services.AddHttpClient("CloudCockpitAPIAuthenticatedClient", client => client.BaseAddress = new Uri(builder.Configuration["ApiBaseAddress"]!));
builder.Services.AddAuthentication(SignInStandIn.Scheme).AddScheme<AuthenticationSchemeOptions, SignInStandIn>(SignInStandIn.Scheme, null);
builder.Services.AddAuthorization();
builder.Services.AddCascadingAuthenticationState();

var app = builder.Build();

app.UseRequestLocalization("en-US");
// PhysicalFileProvider throws if this folder is missing, so the node packages must be installed
// before the app starts.
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.Combine(builder.Environment.ContentRootPath, "node_modules", "@yaireo", "tagify", "dist")),
    RequestPath = "/lib/tagify"
});
app.UseAuthentication();
app.UseAuthorization();
app.UseAntiforgery();

app.MapStaticAssets();
app.MapApiStandIn();
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(typeof(ServiceCollectionExtensions).Assembly);

app.Run();
