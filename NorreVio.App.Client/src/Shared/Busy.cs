/*
 * Tracks overlapping busy operations so the UI can show what is running and so logging can be
 * tagged with a correlation id. Start records a numbered operation, points the shared AsyncLocal
 * correlation id at the newest operation and raises StateHasChanged. Disposing the returned handle
 * removes that operation, points the id at the newest one left (null when none remain) and
 * completes its Serilog timing. For example, starting A and then B shows B's text, and disposing B
 * shows A's again.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SerilogTimings;
using SerilogTimings.Extensions;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;

namespace NorreVio.App.Client.Shared;

public class Busy
{
    private readonly ConcurrentDictionary<int, Operation> _operations;
    private int _nextId;

    public Busy()
    {
        _operations = new ConcurrentDictionary<int, Operation>();
    }

    /// <summary>
    /// Static, so a single value is shared by every Busy instance; as an AsyncLocal, it flows into
    /// async work started after it is set.
    /// </summary>
    public static AsyncLocal<string?> CorrelationId { get; } = new AsyncLocal<string?>();
    public Action StateHasChanged { get; set; }
    public bool IsBusy => _operations.IsEmpty == false;

    /// <summary>
    /// Newest means highest id, because ids come from Interlocked.Increment and only ever rise.
    /// </summary>
    private Operation? ActiveOperation => _operations.Values.OrderBy(o => o.Id).LastOrDefault();

    public string Text => ActiveOperation?.Description;

    public IDisposable Start(string description = "")
    {
        var id = Interlocked.Increment(ref _nextId);
        var correlationId = Guid.NewGuid().ToString("n");
        var operation = new Operation(id, this, description, correlationId);
        _operations.TryAdd(id, operation);
        CorrelationId.Value = ActiveOperation?.OperationCorrelationId;
        StateHasChanged?.Invoke();
        return operation;
    }

    private void Finish(Operation operation)
    {
        _operations.TryRemove(operation.Id, out var _);
        CorrelationId.Value = ActiveOperation?.OperationCorrelationId;
        StateHasChanged?.Invoke();
    }

    private class Operation : IDisposable
    {
        private readonly Busy _busy;
        private readonly SerilogTimings.Operation _operation;

        public Operation(int id, Busy busy, string description, string operationCorrelationId)
        {
            Id = id;
            _busy = busy;
            Description = description;
            OperationCorrelationId = operationCorrelationId;
            var log = Serilog.Log.Logger
                .ForContext<Busy.Operation>()
                .ForContext("CorrelationId", operationCorrelationId);
            _operation = log.BeginOperation(description);
        }

        public int Id { get; }
        public string Description { get; }
        public string OperationCorrelationId { get; }

        public void Dispose()
        {
            _busy.Finish(this);
            _operation.Complete();
        }

        public override string ToString()
        {
            return $"{Id} {Description}";
        }
    }
}
