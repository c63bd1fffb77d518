/*
 * Extends PersonUpdateDto, whose constructor receives the id and names, with the person's email
 * addresses, personal organization id and an optional instant when terms were accepted.
 */
using System.ComponentModel.DataAnnotations;
using NodaTime;
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Person;

public class PersonReadDto : PersonUpdateDto
{
    protected PersonReadDto()
    {
    }

    public PersonReadDto(
        Guid personId,
        string givenName,
        string familyName,
        EmailAddressDto[] emailAddresses,
        Guid personalOrganizationId
    ) : base(
        personId,
        givenName, familyName
    )
    {
        // These checks run after the base constructor has already received the names, so a null
        // name is rejected here whatever the base does with it.
        if (givenName == null) throw new ArgumentNullException(nameof(givenName));
        if (familyName == null) throw new ArgumentNullException(nameof(familyName));
        EmailAddresses = emailAddresses ?? throw new ArgumentNullException(nameof(emailAddresses));
        PersonalOrganizationId = personalOrganizationId;
    }

    /// <summary>
    /// [Required] rejects null but accepts an empty array.
    /// </summary>
    [Required]
    public EmailAddressDto[] EmailAddresses { get; set; }

    /// <summary>
    /// Guid.Empty fails validation.
    /// </summary>
    [Required]
    [NotDefault]
    public Guid PersonalOrganizationId { get; set; }

    /// <summary>
    /// When the person accepted the terms on which the service is offered; null if they never have.
    /// </summary>
    [Optional]
    public Instant? AcceptedTermsAt { get; set; }
}
