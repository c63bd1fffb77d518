/*
 * Empty reply confirming a contact preference update; carries no data.
 */
namespace NorreVio.Api.Contracts.Person.ContactPreferences;

public class UpdateContactPreferencesResponseV1 :
    IResponse
{
    public UpdateContactPreferencesResponseV1()
    {
    }
}
