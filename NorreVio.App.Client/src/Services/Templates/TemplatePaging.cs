/*
 * Cuts a collection into fixed-size pages. Page clamps the requested index into range and returns
 * a TemplatePage record that carries the slice plus the numbers a pager needs for navigation and
 * for an "items X to Y of N" display.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace NorreVio.App.Client.Services.Templates;

/// <summary>
/// One page of templates.
/// </summary>
public sealed record TemplatePage<T>(
    IReadOnlyCollection<T> Items,
    int PageIndex,
    int PageCount,
    int TotalCount,
    int PageSize)
{
    public bool HasPreviousPage => PageIndex > 0;

    public bool HasNextPage => PageIndex < PageCount - 1;

    /// <summary>
    /// 1-based.
    /// </summary>
    public int FirstItemNumber => TotalCount == 0 ? 0 : PageIndex * PageSize + 1;

    /// <summary>
    /// Example: 50 items, page size 24, page index 2 gives FirstItemNumber 49 and 2 items, so
    /// LastItemNumber is 49 + 2 - 1 = 50.
    /// </summary>
    public int LastItemNumber => TotalCount == 0 ? 0 : FirstItemNumber + Items.Count - 1;
}

public static class TemplatePaging
{
    public const int DefaultPageSize = 24;

    /// <summary>
    /// Cuts one page out of the items, with the page index clamped into
    /// the available pages.
    /// </summary>
    public static TemplatePage<T> Page<T>(this IReadOnlyCollection<T> items, int pageIndex, int pageSize = DefaultPageSize)
    {
        if (pageSize < 1)
        {
            throw new ArgumentOutOfRangeException(nameof(pageSize), pageSize, "Page size must be at least 1.");
        }

        // Ceiling division with a floor of one page, so an empty list still has page 0; for
        // example, 50 items at size 24 gives (50 + 23) / 24 = 3 pages.
        var pageCount = System.Math.Max(1, (items.Count + pageSize - 1) / pageSize);

        // Out-of-range indexes become the nearest valid page instead of throwing; with 3 pages, -1
        // becomes 0 and 99 becomes 2.
        var clampedPageIndex = System.Math.Clamp(pageIndex, 0, pageCount - 1);

        return new TemplatePage<T>(
            Items: items
                .Skip(clampedPageIndex * pageSize)
                .Take(pageSize)
                .ToArray(),
            PageIndex: clampedPageIndex,
            PageCount: pageCount,
            TotalCount: items.Count,
            PageSize: pageSize);
    }
}
