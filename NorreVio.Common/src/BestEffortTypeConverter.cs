/*
 * Converts one stored object to a requested type by trying each strategy in turn: direct
 * assignment, case-insensitive enum parsing from a string, the target type's converter, the source
 * type's converter, string to Uri, then ToString. When none applies it throws
 * NotSupportedException.
 */
using System.ComponentModel;
using System.Reflection;
using NullGuard;

namespace NorreVio.Common;

public class BestEffortTypeConverter
{
	private readonly object _source;

	public BestEffortTypeConverter([AllowNull] object source)
	{
		if (source == null) throw new ArgumentNullException(nameof(source));
		
		_source = source;
	}

	public T To<T>()
	{
		var sourceType = _source.GetType();
		var resultType = typeof(T).GetTypeInfo();
		// This check runs first, so a value that already is T, or derives from it, is returned
		// unchanged. For example, a string requested as object is returned as-is.
		if (resultType.IsAssignableFrom(sourceType))
			return (T) _source;

		// Matches names case-insensitively, so "active" parses to a member named Active.
		if (resultType.IsEnum && sourceType == typeof(string))
			return (T) Enum.Parse(resultType, (string) _source, ignoreCase: true);
		
		var toConverter = TypeDescriptor.GetConverter(resultType);
		if (toConverter.CanConvertFrom(sourceType))
			return (T) toConverter.ConvertFrom(_source);
		
		var fromConverter = TypeDescriptor.GetConverter(sourceType);
		if (fromConverter.CanConvertTo(resultType))
			return (T)fromConverter.ConvertTo(_source, resultType);
        	
		// Reached only when neither TypeConverter claims the pair of types.
		if (_source is string url && resultType == typeof(Uri))
			return (T)(object) new Uri(url);
        
		if (resultType == typeof(string))
			return (T)(object) _source.ToString()!;

		throw new NotSupportedException($"Cannot convert from {sourceType} to {resultType}.");
	}
}
