/*
 * Checks how billing schemes become display lines and an approximate monthly rate, with amounts in
 * minor units: 1999 in AUD shows as 19.99.
 */
using NorreVio.Api.Contracts.Plans;
using NorreVio.Common.Plans;
using Xunit;

namespace NorreVio.Tests;

public class PricingExtensionMethodsTests
{
	[Fact]
	public void ExtractPricing_FlatRateShiftsByCurrencyDecimals()
	{
		Assert.Equal(["AUD 19.99", "per month"], new FlatRateBillingSchemeDto(Currency.AUD, 1999).ExtractPricing());
	}

	[Fact]
	public void ExtractPricing_TieredPrefixesFirstLineAndOmitsZeroUnitAmount()
	{
		var scheme = new TieredBillingSchemeDto(Currency.AUD,
		[
			new TierDto(5, 1999, 0),
			new TierDto(null, 1999, 300)
		]);

		// The first tier gets the currency and its user limit, and its zero per-user amount adds
		// nothing. The 300 in the unbounded tier shows as "+ 3.00 per user".
		Assert.Equal(
			["AUD 19.99 for up to 5 users", "then 19.99 + 3.00 per user", "per month"],
			scheme.ExtractPricing());
	}

	[Fact]
	public void ExtractApproximateMonthlyRate_TieredUsesLowestBoundedTierEvenWhenUnboundedComesFirst()
	{
		var scheme = new TieredBillingSchemeDto(Currency.AUD,
		[
			new TierDto(null, 9000, 300),
			new TierDto(10, 4000, 0),
			new TierDto(3, 1999, 0)
		]);

		// List order does not matter: the tier with the lowest bound, 3, gives 1999.
		Assert.Equal(1999, scheme.ExtractApproximateMonthlyRate());
	}
}
