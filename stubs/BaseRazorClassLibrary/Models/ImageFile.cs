// Stand-in for the portal's shared library.
using Microsoft.AspNetCore.Components.Forms;

namespace BaseRazorClassLibrary.Models;

/// <summary>
/// A picked image: Base64Uri is a whole data URL for a preview, File is what gets uploaded.
/// </summary>
public class ImageFile(string name, string base64Uri, IBrowserFile file, string contentType)
{
    public string Name { get; } = name;
    public string Base64Uri { get; } = base64Uri;
    public IBrowserFile File { get; } = file;
    public string ContentType { get; } = contentType;
}
