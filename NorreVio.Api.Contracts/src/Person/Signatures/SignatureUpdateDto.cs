/*
 * Update form of a signature: the create fields plus the signature's Id; SignatureReadDto reuses
 * this constructor.
 */
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person.Signatures;

public class SignatureUpdateDto : SignatureCreateDto
{
    protected SignatureUpdateDto() { } // serialization only

    public SignatureUpdateDto(
        Guid id,
        Guid personId,
        string slug,
        string name,
        string description,
        Guid emailAddressId,
        Guid templateId,
        Dictionary<string, string> fields
        ) : base()
    {
        // Calling base() runs the protected parameterless constructor, which starts Fields as an
        // empty dictionary before the argument replaces it below.
        NullGuard.NotNull(slug, nameof(slug));
        NullGuard.NotNull(name, nameof(name));
        NullGuard.NotNull(description, nameof(description));
        NullGuard.NotNull(fields, nameof(fields));

        PersonId = personId;
        Slug = slug;
        Name = name;
        Description = description;
        EmailAddressId = emailAddressId;
        TemplateId = templateId;
        Fields = fields;
        // Id belongs to this type, while the other values set above go into properties inherited
        // from SignatureCreateDto.
        Id = id;
    }

    [Required]
    [NotDefault]
    public Guid Id { get; set; }
}
