/*
 * Posts one email address to the consolidate-account route and is answered by an empty response.
 * Its parameterless constructor is public, so an instance may start with EmailAddress null.
 */
using System.ComponentModel.DataAnnotations;

namespace NorreVio.Api.Contracts.Person;

public class ConsolidateAccountCommandV1 : ICommand<ConsolidateAccountCommandV1, ConsolidateAccountResponseV1>
{
    public const string RouteTemplate = "api/person/consolidate-account/v1";

    public ConsolidateAccountCommandV1()
    {
    }

    public ConsolidateAccountCommandV1(
        string emailAddress
    )
    {
        EmailAddress = emailAddress ?? throw new ArgumentNullException(nameof(emailAddress));
    }

    /// <summary>
    /// Validation requires a non-null value that also passes the standard email-address format
    /// check.
    /// </summary>
    [Required]
    [EmailAddress]
    public string EmailAddress { get; set; }

    public static readonly HttpMethod HttpMethod = HttpMethod.Post;
}
