/*
 * Classifies an instant against an optional availability window, then uses the settings to decide
 * whether a template outside that window is shown.
 */
using NodaTime;

namespace NorreVio.Api.Contracts.Templates;

public static class TemplateAvailability
{
    public static TemplateWindowStatus WindowStatus(Instant? notBefore, Instant? notAfter, Instant instant)
    {
        // Both bounds are inclusive: an instant equal to notBefore or notAfter counts as Current.
        // A null bound leaves that side open.
        if (notBefore != null && instant < notBefore) return TemplateWindowStatus.Future;
        if (notAfter != null && instant > notAfter) return TemplateWindowStatus.Expired;
        return TemplateWindowStatus.Current;
    }

    public static bool IsAvailableAt(Instant? notBefore, Instant? notAfter, Instant instant,
        TemplateAvailabilitySettings settings)
    {
        if (settings == null) throw new ArgumentNullException(nameof(settings));

        // Example: the window ends at noon and the instant is one second later, so the status is
        // Expired and the result is ShowExpiredTemplates.
        return WindowStatus(notBefore, notAfter, instant) switch
        {
            TemplateWindowStatus.Future => settings.ShowFutureTemplates,
            TemplateWindowStatus.Expired => settings.ShowExpiredTemplates,
            _ => true,
        };
    }
}
