using NorreVio.Api.Contracts.Validation;

namespace NorreVio.Api.Contracts.Templates;

/// <summary>
/// Whether templates outside their availability window are shown; both off by default.
/// </summary>
public class TemplateAvailabilitySettings
{
    [Optional]
    public bool ShowFutureTemplates { get; set; }

    [Optional]
    public bool ShowExpiredTemplates { get; set; }

    /// <summary>
    /// Both flags are false by default, so templates outside their window are hidden.
    /// </summary>
    public static TemplateAvailabilitySettings Off() => new();
}
