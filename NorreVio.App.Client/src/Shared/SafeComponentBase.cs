/*
 * A component base that calls AttachSafeRenderChecks in its constructor and runs every DoNowThen
 * undo action when disposed. Each async lifecycle hook ends with Task.Yield, so its returned task
 * is not already complete. For initialization and parameter setting, ComponentBase therefore
 * renders once before awaiting the rest. Derived classes add cleanup by overriding Dispose(bool)
 * and calling the base.
 */
using System;
using System.Threading.Tasks;

namespace NorreVio.App.Client.Shared
{
    public abstract class SafeComponentBase : Microsoft.AspNetCore.Components.ComponentBase, IDisposable
    {
        protected SafeComponentBase()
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
