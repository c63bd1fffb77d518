/*
 * Creates the component's model on a worker task during eventual initialization; a null result
 * reports failure, so initialization is tried again on the next parameter update.
 */
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;

namespace NorreVio.App.Client.Pages;

public abstract class ComponentWithModel<TModel> : ComponentWithEventualInitialization
{
    protected abstract TModel TryCreateModel();

    /// <summary>
    /// DataAnnotations validation of the component fails while Model is null.
    /// </summary>
    [Required]
    public TModel Model { get; private set; }

    protected override async Task<bool> TryInitializeAsync(CancellationToken cancellationToken) => 
        await Task.Run(() => {
            Model = TryCreateModel();
            return Model != null;
        }, cancellationToken);
}
