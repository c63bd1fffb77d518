/*
 * Carries an error report: type, title, optional status, detail, instance, extension data and
 * lists of error messages keyed by name.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts;

public class ProblemDetails
{
    protected ProblemDetails()
    {
    }

    /// <summary>
    /// Stores every argument as given, including null, and leaves Errors as the empty dictionary
    /// from its initializer.
    /// </summary>
    public ProblemDetails(string type, string title, int? status, string detail, string instance,
        IDictionary<string, object> extensions)
    {
        Type = type;
        Title = title;
        Status = status;
        Detail = detail;
        Instance = instance;
        Extensions = extensions;
    }

    [Required]
    public string Type { get; set; }

    [Required]
    public string Title { get; set; }

    [Optional]
    public int? Status { get; set; }

    [Required]
    public string Detail { get; set; }

    [Required]
    public string Instance { get; set; }

    /// <summary>
    /// The initializers give both dictionaries an empty value, so objects built by the protected
    /// constructor start non-null.
    /// </summary>
    [Required]
    public IDictionary<string, object> Extensions { get; set; } = new Dictionary<string, object>();

    [Required]
    public IDictionary<string, string[]> Errors { get; set; } = new Dictionary<string, string[]>();
}
