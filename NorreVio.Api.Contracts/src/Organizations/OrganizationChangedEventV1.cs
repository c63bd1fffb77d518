/*
 * Event that carries a full organization snapshot after a change; its organization id is read from
 * that snapshot rather than stored as a separate value.
 */
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations;

public class OrganizationChangedEventV1 : IEvent, IRegardingOrganization
{
    protected OrganizationChangedEventV1()
    {
    }

    public OrganizationChangedEventV1(OrganizationReadDto organization)
    {
        if (organization == null)
        {
            throw new ArgumentNullException(nameof(organization), "[NullGuard] organization is null.");
        }

        Organization = organization;
    }

    [Required]
    public OrganizationReadDto Organization { get; set; } = null!;

    /// <summary>
    /// Reads through Organization on every access, so it throws while Organization is still null,
    /// as it is after the protected constructor until something sets it.
    /// </summary>
    [Computed]
    public Guid OrganizationId => Organization.Id;
}
