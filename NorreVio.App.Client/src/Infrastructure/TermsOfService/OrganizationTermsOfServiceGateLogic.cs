using NorreVio.Api.Contracts.Organizations;
using NorreVio.Common;

namespace NorreVio.App.Client.Infrastructure.TermsOfService;

public static class OrganizationTermsOfServiceGateLogic
{
  public static bool HasAcceptedCurrentTerms(OrganizationReadDto organization) =>
    !CompanyInformation.RequiresTermsOfServiceReacceptance(organization.AcceptedTermsAt);

  /// <summary>
  /// Returns true when the gate should redirect the user to the per-org accept-terms
  /// page. Returns false when the org has accepted the current Terms of Service
  /// version, when <paramref name="role"/> is not <see cref="OrganizationMembershipRole.Administrator"/>,
  /// when the route is exempt, or when any required state is not yet known.
  /// </summary>
  public static bool ShouldRedirectToAcceptTerms(
    Guid organizationId,
    OrganizationReadDto? organization,
    OrganizationMembershipRole? role,
    string relativePath)
  {
    // While the organization id or organization is not yet known, no redirect happens.
    if (organizationId == Guid.Empty || organization is null) return false;
    // Only admins are sent to accept terms for the organization; other roles pass.
    if (role != OrganizationMembershipRole.Administrator) return false;
    if (HasAcceptedCurrentTerms(organization)) return false;
    if (IsExempt(organizationId, relativePath)) return false;
    return true;
  }

  private static bool IsExempt(Guid organizationId, string relativePath)
  {
    // A leading slash is added so paths with and without one compare alike.
    string Normalized(string value) => value.StartsWith('/') ? value : "/" + value;

    string path = Normalized(relativePath);
    // The route template gets the concrete id, so only this organization's accept-terms page and
    // paths under it are exempt.
    string acceptTermsPrefix = Normalized("organizations/{organizationId:guid}/accept-terms")
      .Replace("{organizationId:guid}", organizationId.ToString(), StringComparison.OrdinalIgnoreCase);

    return path.StartsWith(acceptTermsPrefix, StringComparison.OrdinalIgnoreCase);
  }
}
