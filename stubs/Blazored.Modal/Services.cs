// Stand-in for the Blazored.Modal package, which no registry here serves: only the members
// NorreVio's client calls. Show<T> queues a modal for CascadingBlazoredModal to display, and the
// returned reference's Result completes when the modal closes.
using Microsoft.AspNetCore.Components;

namespace Blazored.Modal.Services;

public interface IModalService
{
    IModalReference Show<TComponent>(string title, ModalParameters? parameters = null) where TComponent : IComponent;
}

public interface IModalReference
{
    Task<ModalResult> Result { get; }
}

internal sealed class ModalReference : IModalReference
{
    private readonly TaskCompletionSource<ModalResult> _result = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public ModalReference(ModalService service, string title, Type componentType, ModalParameters parameters)
    {
        Instance = new BlazoredModalInstance(service, this);
        Title = title;
        ComponentType = componentType;
        Parameters = parameters;
    }

    public Guid Id { get; } = Guid.NewGuid();
    public BlazoredModalInstance Instance { get; }
    public string Title { get; }
    public Type ComponentType { get; }
    public ModalParameters Parameters { get; }
    public Task<ModalResult> Result => _result.Task;

    public void Complete(ModalResult result) => _result.TrySetResult(result);
}

internal sealed class ModalService : IModalService
{
    private readonly List<ModalReference> _shown = new();

    /// <summary>
    /// Raised whenever a modal opens or closes, so the display can render again.
    /// </summary>
    public event Action? Changed;

    public IReadOnlyList<ModalReference> Shown => _shown;

    public IModalReference Show<TComponent>(string title, ModalParameters? parameters = null) where TComponent : IComponent
    {
        var reference = new ModalReference(this, title, typeof(TComponent), parameters ?? new ModalParameters());
        _shown.Add(reference);
        Changed?.Invoke();
        return reference;
    }

    public void Close(ModalReference reference, ModalResult result)
    {
        if (!_shown.Remove(reference)) return;
        Changed?.Invoke();
        reference.Complete(result);
    }
}
