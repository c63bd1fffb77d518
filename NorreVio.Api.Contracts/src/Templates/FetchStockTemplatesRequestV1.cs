/*
 * Fetches stock templates by GET; it carries no fields and is answered by
 * FetchStockTemplatesResponseV1.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Templates;

public class FetchStockTemplatesRequestV1 : IRequest<FetchStockTemplatesRequestV1, FetchStockTemplatesResponseV1>
{
    public const string RouteTemplate = "api/templates/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Get;
}
