/*
 * Thrown by ApiClient for statuses 400–499, so callers can catch these apart from server failures.
 */
namespace NorreVio.Api.Client;

using Contracts;

[Serializable]
public class UserErrorApiClientException : ApiClientException
{
    public UserErrorApiClientException(ProblemDetails problemDetails, string rawResponse) : base(problemDetails,
        rawResponse)
    {
    }
}
