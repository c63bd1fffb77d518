/*
 * Collects undo actions so that setup steps can be reversed at disposal. Dispose drains the bag,
 * so a second Dispose runs nothing. The undo is stored before doNow runs, so it still runs on
 * Dispose even if doNow throws. ConcurrentBag removes actions in no guaranteed order.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components;

namespace NorreVio.App.Client.Shared
{
    [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
    public class DisposeActions : IDisposable
    {
        private readonly ConcurrentBag<Action> _disposeActions = new();

        public void Dispose()
        {
            while (_disposeActions.TryTake(out var dispose))
            {
                dispose();
            }
        }

        public void UndoOnDispose(Action doNow, Action doOnDispose)
        {
            _disposeActions.Add(doOnDispose);
            doNow();
        }
    }
}
