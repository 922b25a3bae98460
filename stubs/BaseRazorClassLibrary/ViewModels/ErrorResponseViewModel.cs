// Stand-in for the portal's shared library.
namespace BaseRazorClassLibrary.ViewModels;

public class ErrorResponseViewModel
{
    public string? Type { get; set; }
    public string? Description { get; set; }
    public string? LocalizedDescription { get; set; }
    public string? CorrelationId { get; set; }
}
