/*
 * Keeps a set of placeholder signature fields in step with the current organization. It rebuilds
 * the fields in its constructor and again each time OrganizationProvider raises ValueChanged.
 */
namespace NorreVio.App.Client.CascadingValueProviders;

public class DummySignatureFieldsProvider : ValueProvider<DummySignatureFields>
{
    public DummySignatureFieldsProvider(OrganizationProvider organizationProvider, ISignatureDtoDataExtractor signatureDtoDataExtractor)
    {
        _organizationProvider = organizationProvider;
        _signatureDtoDataExtractor = signatureDtoDataExtractor;
        // The subscribe/unsubscribe pair is registered with DoNowThen, which the base Dispose
        // disposes.
        DoNowThen.UndoOnDispose(
            () => organizationProvider.ValueChanged += OnOrganizationChanged,
            () => organizationProvider.ValueChanged -= OnOrganizationChanged);
        
        // Sets Value at construction, so readers get fields before any organization change.
        ResetValue();
    }

    private void OnOrganizationChanged(OrganizationReadDto organizationReadDto) => ResetValue();

    private void ResetValue()
    {
        var organization = _organizationProvider.Value;
        Value = organization is null or NullOrganizationDto
            ? new(_signatureDtoDataExtractor.PlaceholderFields())
            : new(_signatureDtoDataExtractor.PlaceholderFieldsForOrganization(organization));
    }

    private readonly OrganizationProvider _organizationProvider;

    private readonly ISignatureDtoDataExtractor _signatureDtoDataExtractor;
}
