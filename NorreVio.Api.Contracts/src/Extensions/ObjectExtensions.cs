/*
 * Inline helpers: one Apply runs an action and returns the same object, the other returns whatever
 * the function returns.
 */
using System;

namespace NorreVio.Api.Contracts.Extensions;

public static class ObjectExtensions
{
    public static T Apply<T>(this T target, Action<T> action)
        where T : class
    {
        action(target);
        return target;
    }

    public static TResult Apply<T, TResult>(this T target, Func<T, TResult> action)
        where T : class
    {
        return action(target);
    }
}
