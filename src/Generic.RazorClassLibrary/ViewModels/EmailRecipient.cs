/*
 * Holds a single email recipient address as a string.
 */
namespace Generic.RazorClassLibrary.ViewModels
{
    public class EmailRecipient
    {
        public string Value { get; set; }
    }
}
