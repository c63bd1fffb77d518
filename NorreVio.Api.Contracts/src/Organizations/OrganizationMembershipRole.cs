/*
 * Membership roles numbered 0 to 2: Administrator, Member, Disabled.
 */
namespace NorreVio.Api.Contracts.Organizations;

public enum OrganizationMembershipRole
{
    Administrator,
    Member,
    Disabled
}
