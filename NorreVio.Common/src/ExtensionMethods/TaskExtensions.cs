namespace NorreVio.Common.ExtensionMethods;

// ReSharper disable once InconsistentNaming
// ReSharper disable once UnusedType.Global
public static class TaskExtensions
{
	/// <summary>
	/// Extension form of the static Task.WhenAll method: completes once all of the input tasks have completed.
	/// </summary>
	/// <param name="tasks">The tasks to await.</param>
	public static Task WhenAll(this IEnumerable<Task> tasks)
	{
		NullEliminationExtensions.AssertNotNull(tasks, nameof(tasks));
		// The null check runs eagerly; the local async function only wraps Task.WhenAll.
		return WhenAllTasks();

		// Task.WhenAll enumerates the sequence once, starting nothing itself; tasks must already
		// be running or this never completes.
		async Task WhenAllTasks() => await Task.WhenAll(tasks);
	}
	
	/// <summary>
	/// Extension form of the static Task.WhenAll method: completes once all of the input tasks have completed.
	/// </summary>
	/// <param name="tasks">The tasks to await.</param>
	public static Task<T[]> WhenAll<T>(this IEnumerable<Task<T>> tasks)
	{
		NullEliminationExtensions.AssertNotNull(tasks, nameof(tasks));
		return WhenAllTasks();

		// Results come back in the order of the input sequence, and an empty sequence gives an
		// empty array.
		async Task<T[]> WhenAllTasks() =>
			await Task.WhenAll(tasks) ?? 
			throw new InvalidOperationException("Task.WhenAll shouldn't have returned a null.");
	}

	/// <summary>
	/// Task.WhenAll, except this one takes an IAsyncEnumerable instead.
	/// </summary>
	/// <param name="tasks">The tasks to await.</param>
	public static Task WhenAll(this IAsyncEnumerable<Task> tasks)
	{
		NullEliminationExtensions.AssertNotNull(tasks, nameof(tasks));
		return WhenAllTasks();

		// The whole async sequence is read into an array before any waiting, so an endless
		// sequence never completes.
		async Task WhenAllTasks() => await Task.WhenAll(await tasks.ToArrayAsync());
	}
	
	/// <summary>
	/// Task.WhenAll, except this one takes an IAsyncEnumerable instead.
	/// </summary>
	/// <param name="tasks">The tasks to await.</param>
	public static Task<T[]> WhenAll<T>(this IAsyncEnumerable<Task<T>> tasks)
	{
		NullEliminationExtensions.AssertNotNull(tasks, nameof(tasks));
		return WhenAllTasks();

		// Results follow the order the async sequence produced its tasks, not the order they
		// finished.
		async Task<T[]> WhenAllTasks() =>
			await Task.WhenAll(await tasks.ToArrayAsync()) ?? 
			throw new InvalidOperationException("Task.WhenAll shouldn't have returned a null.");
	}
}
