// Stand-in of NorreVio's back end: a person's signatures (create, update, archive, unarchive,
// delete). The signature's image (Src) and page (Href) are served by SignaturePages.
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Common.Routes.Api.Signature;

namespace NorreVio.Server;

public static class SignatureHandlers
{
    public static void Register(Handlers h) => h
        .Register((Call c, FetchSignatureRequestV1 r) => new FetchSignatureResponseV1(Signature(c, r.PersonId, r.SignatureId)))
        .Register((Call c, CreateSignatureCommandV1 r) =>
        {
            var s = r.Signature;
            if (s.PersonId != c.Me.PersonId) throw ApiProblem.Forbidden("You may only create your own signatures.");
            Check(c, s, s.PersonId);
            if (c.State.Signatures.Any(x => x.PersonId == s.PersonId && x.Slug == s.Slug))
                throw ApiProblem.Invalid(nameof(s.Slug), $"You already have a signature called '{s.Slug}'.");
            var id = s is SignatureUpdateDto u && u.Id != Guid.Empty ? u.Id : Guid.NewGuid();
            var signature = new SignatureReadDto(id, s.PersonId, s.Slug, s.Name, s.Description, s.EmailAddressId, s.TemplateId,
                new Dictionary<string, string>(s.Fields), new Uri(c.BaseUri, new ImageRoute(s.PersonId, id).RelativeUri),
                new Uri(c.BaseUri, new PageRoute(s.PersonId, id).RelativeUri));
            c.State.Signatures.Add(signature);
            c.Publish(new SignatureCreatedEventV1(signature));
            return new CreateSignatureResponseV1(id);
        })
        .Register((Call c, UpdateSignatureCommandV1 r) =>
        {
            var s = r.Signature;
            var signature = Signature(c, s.PersonId, s.Id);
            Check(c, s, s.PersonId);
            // The slug never changes once the signature is created.
            (signature.Name, signature.Description, signature.EmailAddressId, signature.TemplateId, signature.Fields) =
                (s.Name, s.Description, s.EmailAddressId, s.TemplateId, new Dictionary<string, string>(s.Fields));
            c.Publish(new SignatureChangedEventV1(signature));
            return new UpdateSignatureResponseV1();
        })
        .Register((Call c, ArchiveSignatureCommandV1 r) => SetArchived(c, r.PersonId, r.SignatureId, true, new ArchiveSignatureResponseV1()))
        .Register((Call c, UnarchiveSignatureCommandV1 r) => SetArchived(c, r.PersonId, r.SignatureId, false, new UnarchiveSignatureResponseV1()))
        .Register((Call c, DeleteSignatureCommandV1 r) =>
        {
            c.State.Signatures.Remove(Signature(c, r.PersonId, r.SignatureId));
            c.Publish(new SignatureDeletedEventV1(r.PersonId, r.SignatureId));
            return new DeleteSignatureResponseV1();
        });

    /// <summary>
    /// The signature, for its owner or an administrator of the organisation owning its address.
    /// </summary>
    private static SignatureReadDto Signature(Call c, Guid personId, Guid signatureId)
    {
        var signature = c.State.Signatures.FirstOrDefault(s => s.Id == signatureId && s.PersonId == personId)
                        ?? throw ApiProblem.NotFound("Signature", signatureId);
        var owner = c.State.Person(personId).EmailAddresses.FirstOrDefault(e => e.Id == signature.EmailAddressId)?.OwnedBy;
        if (personId != c.Me.PersonId && !c.State.Memberships.Any(m => m.OrganizationId == owner && m.PersonId == c.Me.PersonId
                                                                      && m.Role == OrganizationMembershipRole.Administrator))
            throw ApiProblem.Forbidden($"You may not manage signature {signatureId}.");
        return signature;
    }

    /// <summary>The address must be the person's and the template one that exists.</summary>
    private static void Check(Call c, SignatureCreateDto s, Guid personId)
    {
        if (c.State.Person(personId).EmailAddresses.All(e => e.Id != s.EmailAddressId))
            throw ApiProblem.Invalid(nameof(s.EmailAddressId), "That email address is not yours.");
        if (c.State.StockTemplates.All(t => t.Id != s.TemplateId) && c.State.CustomTemplates.All(t => t.Id != s.TemplateId))
            throw ApiProblem.NotFound("Template", s.TemplateId);
    }

    private static T SetArchived<T>(Call c, Guid personId, Guid signatureId, bool archived, T response)
    {
        var signature = Signature(c, personId, signatureId);
        signature.IsArchived = archived;
        c.Publish(new SignatureChangedEventV1(signature));
        return response;
    }
}
