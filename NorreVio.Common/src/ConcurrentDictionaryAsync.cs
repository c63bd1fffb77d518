/*
 * Wraps a plain Dictionary behind a one-slot SemaphoreSlim taken through Nito.AsyncEx's LockAsync,
 * so every read and write runs one at a time. This includes awaiting the value factory in
 * GetOrAdd. The methods are virtual, so subclasses can change any of them.
 */
using Nito.AsyncEx;

namespace NorreVio.Common;

public class ConcurrentDictionaryAsync<TKey, TValue> where TKey : notnull
{
	private readonly Dictionary<TKey, TValue> _dictionary;
	private readonly SemaphoreSlim _semaphore;
	
	public ConcurrentDictionaryAsync()
	{
		_semaphore = new SemaphoreSlim(1, 1);
		_dictionary = new Dictionary<TKey, TValue>();
	}
	
	public virtual async Task<TValue> TryGet(TKey key, CancellationToken cancellationToken)
	{
		if (key == null) throw new ArgumentNullException(nameof(key));
		
		using var _ = await _semaphore.LockAsync(cancellationToken);
		
		// A missing key is not an error here; the caller gets default(TValue), which is null for
		// reference types.
		_dictionary.TryGetValue(key, out var value);
		
		return value!;
	}
	
	public virtual async Task AddOrUpdate(TKey key, TValue value, CancellationToken cancellationToken)
	{
		if (key == null) throw new ArgumentNullException(nameof(key));
		if (value == null) throw new ArgumentNullException(nameof(value));
		
		using var _ = await _semaphore.LockAsync(cancellationToken);
		
		_dictionary[key] = value;
	}

	public virtual async Task<TValue> GetOrAdd(TKey key, Func<CancellationToken, Task<TValue>> valueFunc, CancellationToken cancellationToken)
	{
		if (key == null) throw new ArgumentNullException(nameof(key));
		if (valueFunc == null) throw new ArgumentNullException(nameof(valueFunc));
		
		using var _ = await _semaphore.LockAsync(cancellationToken);
		
		if (_dictionary.TryGetValue(key, out var val))
		{
			return val ?? throw new InvalidOperationException();
		}
		
		// The factory runs while the lock is held, so callers for every key wait on it. The
		// semaphore is not re-entrant, so the factory must not call back into this instance.
		var newValue = await valueFunc(cancellationToken);
		// If valueFunc throws, nothing is stored and the using still releases the lock.
		_dictionary[key] = newValue;
		return newValue ?? throw new InvalidOperationException();
	}
}
