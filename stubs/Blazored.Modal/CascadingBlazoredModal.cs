// Stand-in for the Blazored.Modal package, which no registry here serves: only the members
// NorreVio's client calls. Renders its child content with the IModalService cascaded, and after it
// each modal that is open, one dialog per modal.
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Blazored.Modal;

public class CascadingBlazoredModal : ComponentBase, IDisposable
{
    [Inject] private IModalService ModalService { get; set; } = null!;

    [Parameter] public RenderFragment? ChildContent { get; set; }

    private ModalService Service => (ModalService)ModalService;

    protected override void OnInitialized() => Service.Changed += OnModalsChanged;

    public void Dispose() => Service.Changed -= OnModalsChanged;

    private void OnModalsChanged() => _ = InvokeAsync(StateHasChanged);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<IModalService>>(0);
        builder.AddComponentParameter(1, "Value", ModalService);
        builder.AddComponentParameter(2, "IsFixed", true);
        builder.AddComponentParameter(3, "ChildContent", ChildContent);
        builder.CloseComponent();

        foreach (var reference in Service.Shown)
        {
            builder.OpenComponent<ModalDialog>(4);
            builder.SetKey(reference.Id);
            builder.AddComponentParameter(5, nameof(ModalDialog.Reference), reference);
            builder.AddComponentParameter(6, nameof(ModalDialog.Instance), reference.Instance);
            builder.CloseComponent();
        }
    }
}
