
// ReSharper disable InconsistentNaming

namespace NorreVio.Api.Contracts.Plans;

/// <summary>
/// The attribute gives the amount precision; AUD has 2 decimal places.
/// </summary>
public enum Currency
{
    [NumberOfDecimalPlaces(2)]
    AUD
}
