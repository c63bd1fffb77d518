using System.Diagnostics.CodeAnalysis;
namespace NorreVio.Common.ExtensionMethods;

/// <summary>
/// Every assert here throws ArgumentNullException, so callers asserting a non-argument value still
/// see that exception type.
/// </summary>
public static class NullEliminationExtensions
{
	/// <summary>
	///     Asserts that this reference isn't null. If it is null, we throw an <see cref="ArgumentNullException" />.
	/// </summary>
	/// <param name="o">The reference you're asserting against.</param>
	/// <param name="message">The message to include should the value be null.</param>
	/// <returns>The reference put in if it wasn't null.</returns>
	[return: NotNull]
	public static T AssertNotNull<T>(
		[NotNull]this T? o, 
		string message = "Value was asserted to be not null but was null"
		) where T : class
	{
		ArgumentNullException.ThrowIfNull(message);
		// The message becomes the exception text while the parameter name is always "o".
		if (o is null) throw new ArgumentNullException(nameof(o), message);
		return o;
	}

	/// <summary>
	///     Asserts that this nullable isn't null. If it is null, we throw an <see cref="ArgumentNullException" />.
	/// </summary>
	/// <param name="o">The nullable you're asserting against.</param>
	/// <param name="message">The message to include should the value be null.</param>
	/// <returns>The nullable value put in if it wasn't null.</returns>
	[return: NotNull]
	public static T AssertNotNull<T>(
		[NotNull]this T? o, 
		string message = "Value was asserted to be not null but was null"
		) where T : struct
	{
		ArgumentNullException.ThrowIfNull(message);
		// The pattern both tests HasValue and unwraps, so the returned value is never the nullable
		// wrapper.
		if (o is not T x) throw new ArgumentNullException(nameof(o), message);
		return x;
	}
	
	/// <summary>
	/// Returns the elements of the input sequence that are not null.
	/// </summary>
	public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T?> items) where T : class
	{
		NullEliminationExtensions.AssertNotNull(items, nameof(items));
		// Filtering is deferred: nulls are dropped only as the result is enumerated, and only the
		// null check on items runs eagerly.
		return items.Where(item => item is not null)! ??
			throw new InvalidOperationException("LINQ.Where returned a null value?!");
	}
	
	/// <summary>
	/// A select that doesn't throw an exception if the target selection has a problem. Useful for something like parsing a bunch of 
	/// items that might not be parseable. 
	/// </summary>
	public static IEnumerable<TTarget> SelectOrSkipIfThrows<TSource, TTarget>(
		this IEnumerable<TSource> items, 
		Func<TSource, TTarget> map, 
		Action<Exception>? onError = null)
	{
		NullEliminationExtensions.AssertNotNull(items, nameof(items));
		NullEliminationExtensions.AssertNotNull(map, nameof(map));
		// The iterator sits in a local function so the null checks throw at call time instead of
		// on first enumeration.
		return SelectOrSkip();

		IEnumerable<TTarget> SelectOrSkip()
		{
			var handleError = onError ?? (_ => { });
			
			// Exceptions thrown by the source enumerator itself are not caught; only failures
			// inside map are skipped.
			foreach (var item in items)
			{
				TTarget result;
				try
				{
					result = map(item);
				}
				catch (Exception e)
				{
					// With no onError the failure is dropped silently and the item vanishes from
					// the output.
					handleError(e);
					continue;
				}

				yield return result;
			}
		}
	}
}
