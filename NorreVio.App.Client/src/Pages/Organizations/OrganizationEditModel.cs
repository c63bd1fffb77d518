/*
 * Wraps an OrganizationCreateDto so that form fields read and write straight through to it while
 * carrying the validation attributes the form checks. No values are copied; every edit lands on
 * the DTO passed to the constructor.
 */
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Validation;
using System.ComponentModel.DataAnnotations;

namespace NorreVio.App.Client.Pages.Organizations;

public class OrganizationEditModel
{
    private readonly OrganizationCreateDto _organizationDto;

    public OrganizationEditModel(OrganizationCreateDto organizationDto) => _organizationDto = organizationDto;

    [Required]
    public string? Name
    {
        get => _organizationDto.Name;
        // A null coming from the form is stored as null despite the null-forgiving operator. The
        // Required attribute reports it when validation runs.
        set => _organizationDto.Name = value!;
    }

    [Optional]
    public Uri? LogoUrl
    {
        get => _organizationDto.LogoUrl;
        set => _organizationDto.LogoUrl = value!;
    }

    [Required, NotDefault]
    public Guid BillingContactId
    {
        get => _organizationDto.BillingContactId;
        set => _organizationDto.BillingContactId = value!;
    }

    [Optional]
    public string? Location
    {
        get => _organizationDto.Location;
        set => _organizationDto.Location = value!;
    }
}
