/*
 * Thrown by ApiClient for any non-success status outside 400–499; it adds nothing to its base.
 */
namespace NorreVio.Api.Client;

using Contracts;

[Serializable]
public class ServerErrorApiClientException : ApiClientException
{
    public ServerErrorApiClientException(ProblemDetails problemDetails, string rawResponse) : base(problemDetails,
        rawResponse)
    {
    }
}
