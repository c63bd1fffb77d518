/*
 * Resolves the current organization id into an OrganizationReadDto taken from
 * OrganizationsStateStore. It refreshes when the id provider changes. It also refreshes when the
 * store reports a change to the organization with the current id. A missing store entry becomes a
 * NullOrganizationDto.
 */
namespace NorreVio.App.Client.CascadingValueProviders;

public class OrganizationProvider : ValueProvider<OrganizationReadDto>
{
    public OrganizationProvider(OrganizationIdProvider organizationIdProvider, OrganizationsStateStore organizationsStateStore)
    {
        _organizationIdProvider = organizationIdProvider;
        _organizationsStateStore = organizationsStateStore;
        DoNowThen.UndoOnDispose(
            () => organizationsStateStore.OrganizationChanged += OnOrganizationChanged,
            () => organizationsStateStore.OrganizationChanged -= OnOrganizationChanged);
        
        DoNowThen.UndoOnDispose(
            () => organizationIdProvider.ValueChanged += OnOrganizationIdChanged,
            () => organizationIdProvider.ValueChanged -= OnOrganizationIdChanged);

        RefreshValue();
    }

    private void OnOrganizationChanged(OrganizationReadDto organization)
    {
        // The store reports changes to every organization; only a change to the currently selected
        // one matters here.
        if (organization.Id != _organizationIdProvider.Value)
            return;

        RefreshValue();
    }

    private void OnOrganizationIdChanged(Guid organizationId)
    {
        RefreshValue();
    }

    private void RefreshValue()
    {
        // The fallback keeps Value non-null and carries the requested id. For example, with an id
        // of Guid.Empty and no stored entry, Value becomes NullOrganizationDto(Guid.Empty).
        Value = _organizationsStateStore.Organization(_organizationIdProvider.Value) ?? new NullOrganizationDto(_organizationIdProvider.Value);
    }

    private readonly OrganizationIdProvider _organizationIdProvider;
    private readonly OrganizationsStateStore _organizationsStateStore;
}
