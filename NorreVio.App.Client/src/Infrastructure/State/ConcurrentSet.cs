/*
 * Wraps a HashSet so that Add, Contains and Clear each run under a lock on that set.
 */
namespace NorreVio.App.Client.Infrastructure.State;

public class ConcurrentSet<T>
{
  private readonly HashSet<T> _hashSet = new();

  public bool Add(T item)
  {
    lock (_hashSet)
    {
      return _hashSet.Add(item);
    }
  }

  public bool Contains(T item)
  {
    lock (_hashSet)
    {
      return _hashSet.Contains(item);
    }
  }

  public void Clear()
  {
    lock (_hashSet)
    {
      _hashSet.Clear();
    }
  }
}
