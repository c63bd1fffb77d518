/*
 * Verbs for the contracts' static HttpMethod fields: Get is 0, Post is 1.
 */
namespace NorreVio.Api.Contracts;

public enum HttpMethod
{
    Get,
    Post
}
