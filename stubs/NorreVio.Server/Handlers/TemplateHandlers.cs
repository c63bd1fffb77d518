// Stand-in of NorreVio's back end: custom templates (create, update, clone, delete with a fallback).
// A customer is an organisation or a person; a person's templates belong to their personal organisation.
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Templates;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.Api.Contracts.Templates;

namespace NorreVio.Server;

public static class TemplateHandlers
{
    public static void Register(Handlers h) => h
        .Register((Call c, FetchCustomTemplateForCustomerRequestV1 r) =>
            new FetchCustomTemplateForCustomerResponseV1(Custom(c, r.OrganizationId, r.TemplateId)))
        .Register((Call c, CreateCustomTemplateCommandV1 r) =>
            new CreateCustomTemplateResponseV1(Add(c, r.OrganizationId, r.Name, r.Description, r.Html)))
        .Register((Call c, UpdateCustomTemplateCommandV1 r) =>
        {
            var template = Custom(c, r.OrganizationId, r.Template.Id);
            (template.Name, template.Description, template.Html) = (r.Template.Name, r.Template.Description, r.Template.Html);
            c.Publish(new CustomTemplateChangedEventV1(template));
            return new UpdateCustomTemplateResponseV1();
        })
        .Register((Call c, CloneTemplateCommandV1 r) =>
        {
            var source = (TemplateDto?)c.State.StockTemplates.FirstOrDefault(t => t.Id == r.TemplateId)
                         ?? Custom(c, r.OrganizationId, r.TemplateId);
            return new CloneTemplateResponseV1(Add(c, r.OrganizationId, $"Copy of {source.Name}", source.Description, source.Html));
        })
        .Register((Call c, DeleteCustomTemplateCommandV1 r) =>
        {
            var template = Custom(c, r.OrganizationId, r.TemplateId);
            if (r.FallbackTemplateId == r.TemplateId ||
                (c.State.StockTemplates.All(t => t.Id != r.FallbackTemplateId) &&
                 c.State.CustomTemplates.All(t => t.Id != r.FallbackTemplateId || t.OwnerId != template.OwnerId)))
                throw ApiProblem.Invalid(nameof(r.FallbackTemplateId), "Choose another template to fall back to.");
            c.State.CustomTemplates.Remove(template);
            foreach (var signature in c.State.Signatures.Where(s => s.TemplateId == template.Id))
            {
                signature.TemplateId = r.FallbackTemplateId;
                c.Publish(new SignatureChangedEventV1(signature));
            }
            foreach (var organization in c.State.Organizations.Where(o => o.DefaultTemplateId == template.Id))
            {
                organization.DefaultTemplateId = r.FallbackTemplateId;
                c.Publish(new OrganizationChangedEventV1(organization));
            }
            c.Publish(new CustomTemplateDeletedEventV1(template.OwnerId, template.Id));
            return new DeleteCustomTemplateResponseV1();
        });

    /// <summary>The organisation a customer id names, the caller being a member of it.</summary>
    private static Guid Owner(Call c, Guid customerId)
    {
        var organizationId = c.State.People.FirstOrDefault(p => p.PersonId == customerId)?.PersonalOrganizationId ?? customerId;
        c.RequireMember(organizationId);
        return organizationId;
    }

    private static CustomTemplateDto Custom(Call c, Guid customerId, Guid templateId)
    {
        var owner = Owner(c, customerId);
        return c.State.CustomTemplates.FirstOrDefault(t => t.Id == templateId && t.OwnerId == owner)
               ?? throw ApiProblem.NotFound("Template", templateId);
    }

    private static Guid Add(Call c, Guid customerId, string name, string description, string html)
    {
        var template = new CustomTemplateDto(Guid.NewGuid(), name, description, html, Owner(c, customerId));
        c.State.CustomTemplates.Add(template);
        c.Publish(new CustomTemplateCreatedEventV1(template));
        return template.Id;
    }
}
