using System.Collections.Generic;
using System.Linq;
using NodaTime;
using NorreVio.Api.Contracts.Templates;

namespace NorreVio.App.Client.Pages
{
    /// <summary>
    /// The pure part of the dashboard — picking which stock templates are worth advertising
    /// right now.
    /// </summary>
    public static class DashboardLogic
    {
        /// <summary>
        /// The <paramref name="count"/> stock templates that have just become available, or will 
        ///  soon: nothing already expired, and whose <c>NotBefore</c>
        /// is in the past or within <paramref name="lookAhead"/>.
        /// <para/>
        /// Sorted by <c>NotBefore</c>; a template with no <c>NotBefore</c> counts as having just
        /// become available.
        /// </summary>
        public static IReadOnlyCollection<StockTemplateDto> UpcomingSeasonalTemplates(
            IEnumerable<StockTemplateDto> stockTemplates, Instant now, Duration lookAhead, int count) =>
            stockTemplates
                .Where(t => t.NotAfter is not { } end
                    || end > now)
                .Where(t => t.NotBefore is not { } start
                    || start <= now + lookAhead)
                .OrderBy(t => t.NotBefore ?? now)
                .ThenBy(t => t.Name)
                .Take(count)
                .ToArray();
    }
}
