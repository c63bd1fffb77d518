/*
 * Describes one email address with its own id, the id of its owner and a shared-mailbox flag.
 */
using System.ComponentModel.DataAnnotations;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Person;

public class EmailAddressDto
{
    protected EmailAddressDto()
    {
    }

    public EmailAddressDto(
        Guid id,
        string address,
        Guid ownedBy,
        bool isSharedMailbox
    )
    {
        Id = id;
        Address = address ?? throw new ArgumentNullException(nameof(address));
        OwnedBy = ownedBy;
        IsSharedMailbox = isSharedMailbox;
    }

    /// <summary>
    /// NotDefault makes Guid.Empty fail validation. [Required] alone would pass it, because a Guid
    /// is never null.
    /// </summary>
    [Required]
    [NotDefault]
    public Guid Id { get; set; }

    [Required]
    [EmailAddress]
    public string Address { get; set; }

    /// <summary>
    /// The same rule applies here: Guid.Empty as the owner fails validation.
    /// </summary>
    [Required]
    [NotDefault]
    public Guid OwnedBy { get; set; }

    [Required]
    public bool IsSharedMailbox { get; set; }
}
