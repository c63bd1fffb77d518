/*
 * Fields needed to create a signature; SignatureUpdateDto and SignatureReadDto derive from it and
 * share every property here.
 */
using NorreVio.Api.Contracts.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person.Signatures;

public class SignatureCreateDto
{
    /// <summary>
    /// The only constructor is protected, so outside derived types instances come from a serializer
    /// or a subclass.
    /// </summary>
    protected SignatureCreateDto() { }

    [Required]
    [NotDefault]
    [Description("The person who owns this signature. Not necessarily the person/organisation who manages it.")]
    public Guid PersonId { get; set; }

    [Required]
    [Description("The human-readable ID for this signature. This cannot be changed once a signature has been created.")]
    public string Slug { get; set; }

    [Required]
    public string Name { get; set; }
    
    [Required]
    public string Description { get; set; }

    [Required]
    [NotDefault]
    [Description("The email address associated with this signature. Not necessarily the one displayed within the signature itself.")]
    public Guid EmailAddressId { get; set; }

    [Required]
    [NotDefault]
    public Guid TemplateId { get; set; }

    /// <summary>
    /// Starts empty, so an instance built by a serializer has non-null Fields unless null is
    /// assigned.
    /// </summary>
    [Required]
    public Dictionary<string, string> Fields { get; set; } = [];
}
