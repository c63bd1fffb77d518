/*
 * Options bound to an API base address; a null Endpoint fails DataAnnotations validation.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Common.Configuration;

public class ApiEndpointConfiguration
{
    [Required]
    public Uri Endpoint { get; set; } = default!;
}
