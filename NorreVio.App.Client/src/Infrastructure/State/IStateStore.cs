/*
 * Lets a state store announce that its state changed, without details.
 */
namespace NorreVio.App.Client.Infrastructure.State;

public interface IStateStore
{
    event Action StateHasChanged;
}
