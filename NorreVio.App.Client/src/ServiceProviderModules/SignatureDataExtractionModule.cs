/*
 * Registers SignatureDtoDataExtractor as the single shared ISignatureDtoDataExtractor in the
 * container.
 */
using Microsoft.Extensions.DependencyInjection;
using NorreVio.Common.SignatureDataExtraction;

namespace NorreVio.App.Client.ServiceProviderModules;

public class SignatureDataExtractionModule : ServiceCollectionModule
{
    public override void Register(IServiceCollection services)
    {
        services.AddSingleton<ISignatureDtoDataExtractor, SignatureDtoDataExtractor>();
    }
}
