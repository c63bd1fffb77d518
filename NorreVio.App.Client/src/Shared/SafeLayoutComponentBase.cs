/*
 * The layout counterpart of SafeComponentBase, built on LayoutComponentBase. It calls
 * AttachSafeRenderChecks when constructed and runs the DoNowThen undo actions on Dispose(true).
 * Each async lifecycle hook ends with Task.Yield, so ComponentBase receives an incomplete task and
 * renders before awaiting it during initialization and parameter setting.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace NorreVio.App.Client.Shared
{
    public abstract class SafeLayoutComponentBase : LayoutComponentBase, IDisposable
    {
        protected SafeLayoutComponentBase()
        {
            this.AttachSafeRenderChecks();
        }

        protected DisposeActions DoNowThen { get; } = new();
        
        public void Dispose() => Dispose(true);

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await Task.Yield();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            await Task.Yield();
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            await Task.Yield();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            DoNowThen.Dispose();
        }
    }
}
