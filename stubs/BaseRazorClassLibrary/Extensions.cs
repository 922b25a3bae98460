// Stand-in for the portal's shared library.
using System.Net.Http.Json;

namespace BaseRazorClassLibrary.Extensions;

public static class HttpClientExtensions
{
    public static Task<HttpResponseMessage> PatchAsJsonAsync(this HttpClient httpClient, string requestUri, object value, CancellationToken cancellationToken)
        => HttpClientJsonExtensions.PatchAsJsonAsync(httpClient, requestUri, value, cancellationToken);
}
