/*
 * Base for API failures, keeping the parsed problem and the raw body, with a message built from
 * the problem's title and its errors.
 */
namespace NorreVio.Api.Client;

using Contracts;
using System.Text;

[Serializable]
public class ApiClientException : Exception
{
    public ApiClientException(ProblemDetails problemDetails, string rawResponse) : base(ConstructMessage(problemDetails))
    {
        ProblemDetails = problemDetails;
        RawResponse = rawResponse;
    }

    public ProblemDetails? ProblemDetails { get; }

    public string? RawResponse { get; }

    /// <summary>
    /// A title Invalid with errors Name: [required] gives the lines "Invalid", "  - Name" and "
    /// - required".
    /// </summary>
    private static string ConstructMessage(ProblemDetails problemDetails)
    {
        var sb = new StringBuilder();
        sb.AppendLine(problemDetails.Title);
        foreach (var (error, details) in problemDetails.Errors)
        {
            sb.AppendLine($"  - {error}");
            foreach (var detail in details) sb.AppendLine($"    - {detail}");
        }

        return sb.ToString();
    }
}
