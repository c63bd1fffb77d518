namespace NorreVio.Api.Contracts.Plans;

/// <summary>
/// How many digits follow the decimal point when a money amount is shown in the major
/// (single) unit rather than the `long` minor one, e.g. 2 for £2.99.
/// </summary>
public sealed class NumberOfDecimalPlacesAttribute : Attribute
{
    public NumberOfDecimalPlacesAttribute(int numberOfDecimalPlaces)
    {
        NumberOfDecimalPlaces = numberOfDecimalPlaces;
    }

    public int NumberOfDecimalPlaces { get; }
}
