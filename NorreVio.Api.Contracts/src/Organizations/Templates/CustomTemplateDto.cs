/*
 * A template owned by an organization, adding the owner's id to the general template contract.
 */
using NorreVio.Api.Contracts.Templates;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Organizations.Templates;

public class CustomTemplateDto : TemplateDto
{
    protected CustomTemplateDto()
    {
    }

    /// <summary>
    /// The base TemplateDto constructor receives the arguments first, so these null checks run only
    /// after it has executed.
    /// </summary>
    public CustomTemplateDto(Guid id, string name, string description, string html, Guid ownerId)
        : base(id, name, description, html)
    {
        if (name == null)
        {
            throw new ArgumentNullException(nameof(name), "[NullGuard] name is null.");
        }

        if (description == null)
        {
            throw new ArgumentNullException(nameof(description), "[NullGuard] description is null.");
        }

        if (html == null)
        {
            throw new ArgumentNullException(nameof(html), "[NullGuard] html is null.");
        }

        // OwnerId is stored unchecked; UpdateCustomTemplateCommandV1 later copies it into its
        // OrganizationId.
        OwnerId = ownerId;
    }

    [Required]
    [NotDefault]
    public Guid OwnerId { get; set; }
}
