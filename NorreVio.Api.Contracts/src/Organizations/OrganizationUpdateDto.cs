/*
 * Adds the organization id to the create contract, giving the shape a client sends to change an
 * existing organization.
 */
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations;

public class OrganizationUpdateDto : OrganizationCreateDto
{
    protected OrganizationUpdateDto()
    {
    }

    /// <summary>
    /// The base constructor runs first and stores name and billingContactId; the id is assigned
    /// after that and is not checked for Guid.Empty.
    /// </summary>
    public OrganizationUpdateDto(Guid id, string name, Guid billingContactId) : base(name, billingContactId)
    {
        if (name == null)
        {
            throw new ArgumentNullException(nameof(name), "[NullGuard] name is null.");
        }

        Id = id;
    }

    [Required]
    [NotDefault]
    public Guid Id { get; set; }
}
