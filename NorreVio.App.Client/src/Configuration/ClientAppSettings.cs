/*
 * Typed client configuration; the [Required] members mark settings that are expected to be bound.
 */
namespace NorreVio.App.Client.Configuration;

public class ClientAppSettings
{
    /// <summary>
    /// The parameterless constructor allows creation by configuration binding, which then sets the
    /// properties.
    /// </summary>
    public ClientAppSettings()
    {

    }

    public ClientAppSettings(ApiEndpointConfiguration apiEndpoint, AppEndpointConfiguration appEndpoint, string hostingDomain, GoogleConfiguration googleSettings, string stripePublishableClientKey, bool paymentsEnabled = false)
    {
        PaymentsEnabled = paymentsEnabled;
        ApiEndpoint = apiEndpoint;
        AppEndpoint = appEndpoint;
        HostingDomain = hostingDomain;
        GoogleSettings = googleSettings;
        StripePublishableClientKey = stripePublishableClientKey;
    }

    [Required] public ApiEndpointConfiguration ApiEndpoint { get; set; } = default!;
    [Required] public AppEndpointConfiguration AppEndpoint { get; set; } = default!;
    [Required] public string HostingDomain { get; set; } = default!;
    [Required] public GoogleConfiguration GoogleSettings { get; set; } = default!;
    [Required] public string StripePublishableClientKey { get; set; }
    /// <summary>
    /// Payments are off unless configured otherwise.
    /// </summary>
    public bool PaymentsEnabled { get; set; } = false;
}
