using NorreVio.Api.Contracts.Person;
using NorreVio.Common;

namespace NorreVio.App.Client.Infrastructure.TermsOfService;

public static class TermsOfServiceGateLogic
{
  /// <summary>
  /// The exempt page must never redirect to itself, or navigation would loop.
  /// </summary>
  private static readonly string[] ExemptPathPrefixes =
  [
    StaticPrefixOf("/account/accept-terms"),
  ];

  /// <summary>
  /// Static text before the first route parameter, trailing slash removed; "/a/{id}/b" gives "/a".
  /// </summary>
  private static string StaticPrefixOf(string routeTemplate)
  {
    int brace = routeTemplate.IndexOf('{');
    return (brace < 0 ? routeTemplate : routeTemplate[..brace]).TrimEnd('/');
  }

  public static bool HasAcceptedCurrentTerms(PersonReadDto person) =>
    !CompanyInformation.RequiresTermsOfServiceReacceptance(person.AcceptedTermsAt);

  /// <summary>
  /// Returns true when the gate should redirect the user to /account/accept-terms.
  /// Returns false when the person is not logged in, has accepted the current Terms
  /// of Service version, or the route is exempt.
  /// </summary>
  public static bool ShouldRedirectToAcceptTerms(PersonReadDto? loggedInPerson, string relativePath)
  {
    // Without a logged-in person there is nothing to check, so no redirect.
    if (loggedInPerson is null) return false;
    if (HasAcceptedCurrentTerms(loggedInPerson)) return false;
    if (IsExempt(relativePath)) return false;
    return true;
  }

  private static bool IsExempt(string relativePath)
  {
    string path = relativePath.StartsWith('/') ? relativePath : "/" + relativePath;
    // Matching is a case-insensitive prefix test, so sub-paths and query strings of an exempt
    // route are exempt too.
    return ExemptPathPrefixes.Any(prefix => path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
  }
}
