// Stand-in for the Blazored.Modal package, which no registry here serves: only the members
// NorreVio's client calls. Handed to the shown component as a cascading value; closing through it
// removes the modal and completes the Result that Show returned.
using Blazored.Modal.Services;

namespace Blazored.Modal;

public class BlazoredModalInstance
{
    private readonly ModalService _service;
    private readonly ModalReference _reference;

    internal BlazoredModalInstance(ModalService service, ModalReference reference)
    {
        _service = service;
        _reference = reference;
    }

    public Task CloseAsync(ModalResult result)
    {
        _service.Close(_reference, result);
        return Task.CompletedTask;
    }

    public Task CancelAsync() => CloseAsync(ModalResult.Cancel());
}
