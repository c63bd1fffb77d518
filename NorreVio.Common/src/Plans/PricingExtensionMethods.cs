/*
 * Turns plan and billing data into display values: one comparable monthly rate, lines of pricing
 * text at the currency's decimal precision, and a list of feature lines. Flat and tiered schemes
 * are handled. The text methods return lazy iterators, so their null checks run on the call, while
 * all other work, including the currency attribute lookup, happens only when the result is
 * enumerated.
 */
using System.Text;
using JetBrains.Annotations;
using NorreVio.Api.Contracts.Plans;
using NorreVio.Common.ExtensionMethods;

namespace NorreVio.Common.Plans;

[PublicAPI]
public static class PricingExtensionMethods
{
    public static long ExtractApproximateMonthlyRate(this BillingSchemeDto billingScheme)
    {
        if (billingScheme == null)
        {
            throw new ArgumentNullException(nameof(billingScheme), "[NullGuard] billingScheme is null.");
        }

        // Any scheme other than flat or tiered returns long.MaxValue, which no other rate from
        // this method can exceed.
        switch (billingScheme)
        {
            case FlatRateBillingSchemeDto flatRate:
                return flatRate.AmountPerMonth;
            case TieredBillingSchemeDto tieredRate:
                // Uses the flat amount of the tier with the lowest UpTo; the unbounded (null) tier
                // sorts last. With no tiers, or a null flat amount on that tier, the result is 0.
                return tieredRate.Tiers.OrderBy(t => t.UpTo ?? long.MaxValue).Select(t => t.FlatAmount).FirstOrDefault() ??
                       0;
            default:
                return long.MaxValue;
        }
    }

    public static IEnumerable<string> ExtractPricing(this BillingSchemeDto billingScheme)
    {
        if (billingScheme == null)
        {
            throw new ArgumentNullException(nameof(billingScheme), "[NullGuard] billingScheme is null.");
        }

        return ExtractPricingIterator();

        IEnumerable<string> ExtractPricingIterator()
        {
            // Single requires the currency enum value to carry exactly one
            // NumberOfDecimalPlacesAttribute, otherwise enumeration throws; amounts are treated as
            // integers scaled by 10 to the power of that count.
            var decimalPlaces = billingScheme.Currency.GetAttributesOfType<NumberOfDecimalPlacesAttribute>().Single()
                .NumberOfDecimalPlaces;
            // With two places, shiftMultiple is 100 and the format is "0.00", so 1999 becomes
            // "19.99"; with zero places, the multiple is 1 and the format is "0", with no decimal
            // point.
            var shiftMultiple = (decimal)Math.Pow(10d, decimalPlaces);
            var decimalFormat = new StringBuilder().Append("0")
                .Append(decimalPlaces > 0 ? "." : string.Empty)
                .Append(new string('0', decimalPlaces))
                .ToString();

            // Scheme types other than flat and tiered yield no lines at all, not even "per month".
            switch (billingScheme)
            {
                case FlatRateBillingSchemeDto flatRate:
                {
                    var monthlyFlatRate = flatRate.AmountPerMonth / shiftMultiple;
                    // The custom format uses the current culture's decimal separator.
                    var monthlyFlatRateFormatted = monthlyFlatRate.ToString(decimalFormat);
                    yield return $"{billingScheme.Currency} {monthlyFlatRateFormatted}";
                    yield return $"per month";
                    break;
                }
                case TieredBillingSchemeDto tieredRate:
                {
                    // Only the first tier phrase carries the currency prefix; every later phrase
                    // starts with "then ".
                    var then = $"{billingScheme.Currency} ";

                    // Tiers are described in their stored order, unlike the sorted lookup in
                    // ExtractApproximateMonthlyRate.
                    foreach (var tier in tieredRate.Tiers)
                    {
                        var amounts = new List<string>();

                        if (tier.FlatAmount.HasValue)
                        {
                            var flatAmount = tier.FlatAmount.Value / shiftMultiple;
                            var flatPerMonthFormatted = flatAmount.ToString(decimalFormat);
                            amounts.Add(flatPerMonthFormatted);
                        }

                        // A zero unit amount is left out, while a zero flat amount is still shown.
                        if (tier.UnitAmount.HasValue && tier.UnitAmount.Value > 0)
                        {
                            var perUnitAmount = tier.UnitAmount.Value / shiftMultiple;
                            var perUnitPerMonthFormatted = perUnitAmount.ToString(decimalFormat);
                            amounts.Add($"{perUnitPerMonthFormatted} per user");
                        }

                        // With two places, the tiers {UpTo 5, FlatAmount 1000} and {UpTo null,
                        // UnitAmount 200} yield "X 10.00 for up to 5 users" and "then 2.00 per
                        // user", where X is the currency name, followed by "per month". A tier
                        // with neither amount still yields a phrase, with nothing between the
                        // prefix and the user limit.
                        var monthlyRate = string.Join(" + ", amounts);
                        var upToUserCount = tier.UpTo.HasValue ? $" for up to {tier.UpTo.Value} users" : string.Empty;
                        var phrase = then + monthlyRate + upToUserCount;
                        then = "then ";
                        yield return phrase;
                    }

                    yield return "per month";
                    break;
                }
            }
        }
    }

    public static IEnumerable<string> ExtractFeatures(this PlanDto planDto)
    {
        if (planDto == null)
        {
            throw new ArgumentNullException(nameof(planDto), "[NullGuard] planDto is null.");
        }

        return ExtractFeaturesIterator();

        IEnumerable<string> ExtractFeaturesIterator()
        {
            yield return "Personal use";
            yield return "Commercial use";
            yield return "High-performance, resilient content-delivery network";
            yield return "Single sign-on for Google accounts";

            // Each limit yields one line: 1 reads as "One", 2 up to int.MaxValue minus 1 as the
            // number, int.MaxValue as unlimited, and zero or less adds nothing. The same rule
            // applies to templates and domains.
            switch (planDto.AllowsActiveUsers)
            {
                case 1:
                    yield return "One active user";
                    break;
                case > 1 when planDto.AllowsActiveUsers < int.MaxValue:
                    yield return $"{planDto.AllowsActiveUsers} active users";
                    break;
                case int.MaxValue:
                    yield return "Unlimited active users";
                    break;
            }

            switch (planDto.AllowsCustomTemplates)
            {
                case 1:
                    yield return "One custom template";
                    break;
                case > 1 when planDto.AllowsCustomTemplates < int.MaxValue:
                    yield return $"{planDto.AllowsCustomTemplates} custom templates";
                    break;
                case int.MaxValue:
                    yield return "Unlimited custom templates";
                    break;
            }

            switch (planDto.AllowsCustomDomains)
            {
                case 1:
                    yield return "One custom domain";
                    break;
                case > 1 when planDto.AllowsCustomDomains < int.MaxValue:
                    yield return $"{planDto.AllowsCustomDomains} custom domains";
                    break;
                case int.MaxValue:
                    yield return "Unlimited custom domains";
                    break;
            }

            yield return "Custom fields";
            yield return "Bulk updates via spreadsheet upload";

            // A plan that is no longer available gets a closing note as the last line.
            if (!planDto.IsAvailable)
            {
                yield return "(This plan is grandfathered an no longer available for new subscriptions.)";
            }
        }
    }
}
