/*
 * Defines the command that sends an array of FieldDefaultDto as one organization's field defaults,
 * plus its empty reply. Each item carries its own Validate rule on the relation between mode and
 * value.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.FieldDefaults;

public class UpdateOrganizationFieldDefaultsCommandV1
    : ICommand<UpdateOrganizationFieldDefaultsCommandV1, UpdateOrganizationFieldDefaultsResponseV1>,
        IRegardingOrganization
{
    public const string RouteTemplate = "api/organizations/{organizationId}/field-defaults/update/v1";

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected UpdateOrganizationFieldDefaultsCommandV1()
    {
    } // Deserialization

    public UpdateOrganizationFieldDefaultsCommandV1(
        Guid organizationId,
        FieldDefaultDto[] fieldDefaults
    )
    {
        // Only a null array is rejected; an empty array passes. Individual items are neither
        // null-checked nor validated by this constructor, and the array is stored by reference,
        // not copied.
        if (fieldDefaults == null)
            throw new ArgumentNullException(nameof(fieldDefaults), "[NullGuard] fieldDefaults is null.");

        OrganizationId = organizationId;
        FieldDefaults = fieldDefaults;
    }

    [Required]
    public FieldDefaultDto[] FieldDefaults { get; set; }

    [Required, NotDefault]
    public Guid OrganizationId { get; set; }
}

public class UpdateOrganizationFieldDefaultsResponseV1 : IResponse
{
    public UpdateOrganizationFieldDefaultsResponseV1()
    {
    } // Deserialization
}
