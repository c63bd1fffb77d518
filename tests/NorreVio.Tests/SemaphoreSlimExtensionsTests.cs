/*
 * Tests the WaitAll extension, which takes every slot of a SemaphoreSlim, both when it finishes
 * and when it is cancelled partway.
 */
using NorreVio.Common.ExtensionMethods;
using Xunit;

namespace NorreVio.Tests;

public class SemaphoreSlimExtensionsTests
{
	[Fact]
	public async Task WaitAll_OnSemaphoreWithoutMaximumTakesItsSlotsAndReturns()
	{
		var semaphore = new SemaphoreSlim(2);

		// The five-second limit makes a hang fail the test instead of stalling the run.
		await semaphore.WaitAll(CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(5));

		Assert.Equal(0, semaphore.CurrentCount);
	}

	[Fact]
	public async Task WaitAll_CancelledMidwayReleasesTheSlotsItTook()
	{
		var semaphore = new SemaphoreSlim(3, 3);
		await semaphore.WaitAsync();
		using var cancellation = new CancellationTokenSource();

		// With one of three slots held, WaitAll takes the two free slots at once, so the count is
		// 0 before anything is awaited, and then waits for the third. Cancelling must hand back
		// only those two.
		var waitAll = semaphore.WaitAll(cancellation.Token);
		Assert.Equal(0, semaphore.CurrentCount);
		await cancellation.CancelAsync();

		await Assert.ThrowsAnyAsync<OperationCanceledException>(() => waitAll);
		Assert.Equal(2, semaphore.CurrentCount);
	}
}
