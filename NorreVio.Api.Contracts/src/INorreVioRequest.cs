namespace NorreVio.Api.Contracts;

/// <summary>
/// A message sent to the API. Each contract declares the public static fields named here, which
/// the API client reads by reflection to build the route and choose the HTTP method.
/// </summary>
public interface INorreVioRequest
{
    /// <summary>
    /// Name of the contract's route field; its placeholders are filled from the public properties.
    /// </summary>
    const string RouteTemplate = nameof(RouteTemplate);

    /// <summary>
    /// Name of the contract's HTTP method field.
    /// </summary>
    static readonly HttpMethod HttpMethod = HttpMethod.Post;
}
