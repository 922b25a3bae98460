// Stand-in for the portal's shared library.
using System.ComponentModel.DataAnnotations;
using BaseRazorClassLibrary.Enumerations;

namespace BaseRazorClassLibrary.Models;

public class PriceMargin
{
    public PriceMargin()
    {
    }

    public PriceMargin(MarginRule? marginRule, decimal? value)
    {
        MarginRule = marginRule;
        Value = value;
    }

    [Required]
    public MarginRule? MarginRule { get; set; }

    [Required]
    public decimal? Value { get; set; }

    /// <summary>
    /// Returns the message when the value lies outside what the rule allows, else null.
    /// </summary>
    public string? GetMarginValueError(string message)
        => MarginRule is not null && Value is { } value && (value < 0 || value > MarginRule.MaximumValue) ? message : null;
}
