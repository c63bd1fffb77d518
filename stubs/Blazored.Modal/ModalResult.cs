// Stand-in for the Blazored.Modal package, which no registry here serves: only the members
// NorreVio's client calls. How a modal closed: Ok with data, or cancelled.
namespace Blazored.Modal;

public class ModalResult
{
    private ModalResult(object? data, bool cancelled)
    {
        Data = data;
        Cancelled = cancelled;
    }

    public object? Data { get; }

    public bool Cancelled { get; }

    public static ModalResult Ok(object? data) => new(data, false);

    public static ModalResult Cancel() => new(null, true);
}
