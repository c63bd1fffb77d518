// Stand-in of NorreVio's billing service (not rebuilt): the organisation's plan, usage and standing,
// and promotion codes. It answers unpaid: no organisation has a valid payment method and attaching
// one is refused, so a paid plan can't be taken; the free plan can.
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Organizations.Billing;
using NorreVio.Api.Contracts.Organizations.Payments;
using NorreVio.Api.Contracts.Plans;

namespace NorreVio.Server;

public static class BillingHandlers
{
    public static void Register(Handlers h) => h
        .Register((Call c, GoodStandingRequestV1 r) =>
        {
            c.RequireMember(r.OrganizationId);
            var organization = c.State.Organization(r.OrganizationId);
            var plan = PlanOf(c.State, organization);
            var usage = new PlanUsageDto(
                c.State.MemberIdsOf(organization.Id).Count(), plan.AllowsActiveUsers,
                organization.DomainNames.Length, plan.AllowsCustomDomains,
                c.State.CustomTemplates.Count(t => t.OwnerId == organization.Id), plan.AllowsCustomTemplates);
            return new GoodStandingResponseV1(Standing(usage), usage);
        })
        .Register((Call c, HasValidPaymentMethodRequestV1 r) =>
        {
            c.RequireMember(r.OrganizationId);
            return new HasValidPaymentMethodResponseV1(false);
        })
        .Register<AttachPaymentMethodCommandV1, AttachPaymentMethodResponseV1>((c, r) =>
        {
            c.RequireMember(r.OrganizationId);
            throw ApiProblem.Invalid(nameof(r.StripePaymentMethodId), "Payments are not available: the payment method was not attached.");
        })
        .Register((Call c, ChangePlanCommandV1 r) =>
        {
            c.RequireMember(r.OrganizationId);
            var organization = c.State.Organization(r.OrganizationId);
            var plan = c.State.Plans.FirstOrDefault(p => p.Id == r.PlanId && p.IsAvailable)
                       ?? throw ApiProblem.Invalid(nameof(r.PlanId), $"There is no available plan {r.PlanId}.");
            if (plan.Id != WellKnownPlans.FreePlanId)
                throw ApiProblem.Invalid(nameof(r.PlanId), $"The {plan.Name} plan needs a valid payment method, and this organisation has none.");
            organization.ActiveSubscriptions = [new SubscriptionDto(plan.Id, c.Now.ToDateTimeOffset())];
            c.Publish(new OrganizationPlanChangedEventV1(organization));
            return new ChangePlanResponseV1();
        })
        .Register((Call c, FetchAppliedDiscountsRequestV1 r) =>
        {
            c.RequireMember(r.OrganizationId);
            var response = Dto.New<FetchAppliedDiscountsResponseV1>();
            response.Discounts = c.State.AppliedDiscounts.GetValueOrDefault(r.OrganizationId)?.ToArray() ?? [];
            return response;
        })
        .Register((Call c, ApplyDiscountCommandV1 r) =>
        {
            c.RequireMember(r.OrganizationId);
            var discount = Seed.DiscountCodes.GetValueOrDefault(r.PromotionCode.Trim())
                           ?? throw ApiProblem.Invalid(nameof(r.PromotionCode), $"The promotion code '{r.PromotionCode}' is not valid.");
            if (!c.State.AppliedDiscounts.TryGetValue(r.OrganizationId, out var applied))
                c.State.AppliedDiscounts[r.OrganizationId] = applied = [];
            if (!applied.Contains(discount)) applied.Add(discount);
            c.Publish(new OrganizationDiscountsChangedEventV1(r.OrganizationId));
            return new ApplyDiscountResponseV1();
        });

    private static PlanDto PlanOf(State state, OrganizationReadDto organization)
    {
        var planId = organization.ActiveSubscriptions.Select(s => s.PlanId).LastOrDefault(WellKnownPlans.FreePlanId);
        return state.Plans.First(p => p.Id == planId);
    }

    /// <summary>1 when every count is within its allowance, else the smallest share allowed.</summary>
    private static decimal Standing(PlanUsageDto u) => new[]
    {
        (u.ActualActiveUsers, u.AllowedActiveUsers), (u.ActualCustomDomains, u.AllowedCustomDomains),
        (u.ActualCustomTemplates, u.AllowedCustomTemplates),
    }.Min(p => p.Item1 <= p.Item2 ? 1m : (decimal)p.Item2 / p.Item1);
}
