/*
 * Attaches a SignedInUser property to every log event from a static snapshot that
 * SetCurrentIdentity replaces. Because the snapshot is static, all enricher instances report the
 * same user.
 */
using System.Security.Claims;
using System.Security.Principal;
using NorreVio.Common.ExtensionMethods;
using Serilog.Core;
using Serilog.Events;

namespace NorreVio.App.Client.Infrastructure.Logging;

internal class SignedInUserEnricher : ILogEventEnricher
{
    private class SignedInUser
    {
        public SignedInUser(Guid personId, string[] emailAddresses)
        {
            PersonId = personId;
            EmailAddresses = emailAddresses;
        }

        public Guid PersonId { get; }
        public string[] EmailAddresses { get; }
    }

    private static SignedInUser? _signedInUser;

    #region ILogEventEnricher Members

    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        // Destructuring logs PersonId and EmailAddresses as a structured object; when no user is
        // set the property is still added, with a null value.
        logEvent.AddOrUpdateProperty(
            propertyFactory.CreateProperty("SignedInUser", _signedInUser, true));
    }

    #endregion

    public static void SetCurrentIdentity(IIdentity? identity)
    {
        // Any identity that is not an authenticated ClaimsIdentity, including null, clears the
        // snapshot.
        if (identity is not ClaimsIdentity { IsAuthenticated: true } claimsIdentity)
        {
            _signedInUser = null;
            return;
        }

        // When no Sid claim is found, FirstOrDefault yields Guid.Empty.
        var userId = claimsIdentity.Claims.Get<Guid>(ClaimTypes.Sid)
            .FirstOrDefault();

        var emailAddresses = claimsIdentity.Claims.Get<string>(ClaimTypes.Email)
            .ToArray();

        _signedInUser = new SignedInUser(userId, emailAddresses);
    }
}
