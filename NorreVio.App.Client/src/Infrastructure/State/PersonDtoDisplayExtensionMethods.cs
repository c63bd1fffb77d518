/*
 * Formats a person for display as given name, a space, then family name.
 */
using NorreVio.Api.Contracts.Person;

namespace NorreVio.App.Client.Infrastructure.State;

public static class PersonDtoDisplayExtensionMethods
{
    public static string DisplayName(this PersonReadDto person) => $"{person.GivenName} {person.FamilyName}";
}
