using System.Reflection;

namespace NorreVio.Common.ExtensionMethods;

/// <summary>
/// Extension methods for SemaphoreSlim to get the max count from the semaphore...  FML
/// </summary>
public static class SemaphoreSlimExtensions
{
	/// <summary>
	/// Resolved once per process; if the field is absent the static constructor throws and every
	/// later use fails with TypeInitializationException.
	/// </summary>
	private static readonly FieldInfo _maxSlotsField;

	static SemaphoreSlimExtensions()
	{
		_maxSlotsField = NullEliminationExtensions.AssertNotNull(
			typeof(SemaphoreSlim).GetField("m_maxCount", 
				BindingFlags.NonPublic|BindingFlags.Instance), 
			"Oh oh! Looks like the implementation of SemaphoreSlim has changed " +
			"and we can't get its maximum slot count any more.");
	}

	/// <summary>
	/// Asynchronously acquires all of the semaphore's slots.
	/// </summary>
	/// <param name="semaphore">The Semaphore that will be acquired</param>
	/// <param name="cancellationToken">Cancels waiting for the slots.</param>
	public static Task WaitAll(this SemaphoreSlim semaphore, CancellationToken cancellationToken)
	{
		NullEliminationExtensions.AssertNotNull(semaphore, nameof(semaphore));
		return WaitAllSlots();

		async Task WaitAllSlots()
		{
			// Reads the maximum given at construction; a semaphore built with no maximum has no fixed
			// number of slots, so the slots free now are taken.
			var maxSlots = (int)SemaphoreSlimExtensions._maxSlotsField.GetValue(semaphore)!;
			if (maxSlots == int.MaxValue) maxSlots = semaphore.CurrentCount;
			// Slots are taken one at a time, so cancelling midway releases the slots already taken.
			var i = 0;
			try
			{
				for (; i < maxSlots; i++) await semaphore.WaitAsync(cancellationToken);
			}
			catch (OperationCanceledException)
			{
				if (i > 0) semaphore.Release(i);
				throw;
			}
		}
	}
}
