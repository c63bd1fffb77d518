/*
 * Changes a marketing email preference; neither the route nor the body names a person.
 */
using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Person.ContactPreferences;

public class UpdateContactPreferencesCommandV1 :
    ICommand<UpdateContactPreferencesCommandV1, UpdateContactPreferencesResponseV1>
{
    public const string RouteTemplate = "api/person/contact-preferences/v1";
    public static readonly HttpMethod HttpMethod = HttpMethod.Post;

    protected UpdateContactPreferencesCommandV1() { } // serialization only

    public UpdateContactPreferencesCommandV1(bool receiveMarketingEmails)
    {
        // The constructor takes a plain bool, so it always stores true or false; null can reach
        // the property only through the setter or through deserialization.
        ReceiveMarketingEmails = receiveMarketingEmails;
    }

    [Optional]
    public bool? ReceiveMarketingEmails { get; set; }
}
