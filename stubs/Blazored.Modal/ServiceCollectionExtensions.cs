// Stand-in for the Blazored.Modal package, which no registry here serves: only the members
// NorreVio's client calls. Registers the one modal service that CascadingBlazoredModal shows.
using Blazored.Modal.Services;
using Microsoft.Extensions.DependencyInjection;

namespace Blazored.Modal;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddBlazoredModal(this IServiceCollection services) =>
        services.AddScoped<IModalService, ModalService>();
}
