/*
 * Read view of a signature: all the update fields plus archive state and two URIs, Src and Href;
 * it builds on SignatureUpdateDto, whose constructor sets the shared fields.
 */
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person.Signatures;

public class SignatureReadDto : SignatureUpdateDto
{
    protected SignatureReadDto() { } // serialization only

    public SignatureReadDto(
        Guid id,
        Guid personId,
        string slug,
        string name,
        string description,
        Guid emailAddressId,
        Guid templateId,
        Dictionary<string, string> fields,
        Uri src,
        Uri href,
        bool isArchived = false
        ) : base(id, personId, slug, name, description, emailAddressId, templateId, fields)
    {
        // The base constructor has already run with the same arguments, so these four checks apply
        // to values it stored; src and href are checked only here.
        NullGuard.NotNull(slug, nameof(slug));
        NullGuard.NotNull(name, nameof(name));
        NullGuard.NotNull(description, nameof(description));
        NullGuard.NotNull(fields, nameof(fields));
        NullGuard.NotNull(src, nameof(src));
        NullGuard.NotNull(href, nameof(href));

        Src = src;
        Href = href;
        // isArchived is false when the caller omits it.
        IsArchived = isArchived;
    }

    [Required]
    public bool IsArchived { get; set; }

    // The URI which the rendered email signature can be embedded from
    [Required]
    public Uri Src { get; set; }

    [Required]
    public Uri Href { get; set; }
}
