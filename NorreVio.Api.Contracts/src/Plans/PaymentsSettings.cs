using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Plans;

/// <summary>
/// Switches on how payments are handled.
/// </summary>
public class PaymentsSettings
{
    /// <summary>
    /// Whether payments are enabled; off by default.
    /// </summary>
    [Optional]
    public bool Enabled { get; set; }

    public static PaymentsSettings Off() => new();

    public static PaymentsSettings On() => new() { Enabled = true };
}
