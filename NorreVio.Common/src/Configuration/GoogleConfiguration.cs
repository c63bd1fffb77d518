/*
 * Google settings; GoogleAnalyticsId has a non-empty default, so Required passes when it is unset.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Common.Configuration;

public class GoogleConfiguration
{
    [Required]
    public string ClientId { get; set; } = default!;

    [Required]
    public string GoogleAnalyticsId { get; set; } = "G-XXXXXXXXXX";
}
