/*
 * Microsoft client credentials and domain; each string is Required, so a null or empty value fails
 * validation.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Common.Configuration;

public class MicrosoftConfiguration
{
    [Required]
    public string ClientId { get; set; } = default!;

    [Required]
    public string ClientSecret { get; set; } = default!;

    [Required]
    public string Domain { get; set; } = default!;
}
