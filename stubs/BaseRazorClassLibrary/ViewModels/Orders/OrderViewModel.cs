// Stand-in for the portal's shared library.
namespace BaseRazorClassLibrary.ViewModels.Orders;

public class OrderViewModel
{
    public Guid OfferId { get; set; }
    public int Quantity { get; set; } = 1;
    public bool AutoRenewEnabled { get; set; }
}
