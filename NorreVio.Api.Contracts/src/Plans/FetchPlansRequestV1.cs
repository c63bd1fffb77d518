/*
 * Fetches plans by GET; it carries no fields and is answered by FetchPlansResponseV1.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Plans;

public class FetchPlansRequestV1 : IRequest<FetchPlansRequestV1, FetchPlansResponseV1>
{
    public const string RouteTemplate = "api/plans/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Get;
}
