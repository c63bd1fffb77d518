/*
 * Lists one person's signatures as a Blazor page, attaching to each signature the owner of the
 * email address it belongs to, which is either the person or an organization. The Signatures
 * property rebuilds that list from the signature, organization and person stores on every read,
 * hiding archived signatures unless ShowArchived is set. OnInitialized subscribes to change events
 * on those sources, and each subscription is removed on dispose. The handlers re-render only when
 * a change can affect this person's list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using NorreVio.Api.Client;
using NorreVio.Api.Contracts.Organizations;
using NorreVio.Api.Contracts.Person;
using NorreVio.Api.Contracts.Person.Signatures;
using NorreVio.App.Client.CascadingValueProviders;
using NorreVio.App.Client.Infrastructure.State;
using NorreVio.App.Client.Services.Alerts;
using NorreVio.Common.ExtensionMethods;

namespace NorreVio.App.Client.Pages.Signatures;

[Route("/person/{personId:guid}/signatures")]
[Authorize]
public partial class List : SafeComponentBase
{
    [Inject] protected SignatureStateStore SignatureStateStore { get; set; } = null!;
    [Inject] protected OrganizationsStateStore OrganizationsStateStore { get; set; } = null!;
    [Inject] protected PersonProvider PersonProvider { get; set; } = null!;
    [Inject] protected IApiClient ApiClient { get; set; } = null!;
    [Inject] protected IAlertCollection AlertCollection { get; set; } = null!;

    [Required]
    public PersonReadDto Person => PersonProvider.Value;
    private bool ShowArchived { get; set; }

    /// <summary>
    /// Sends the archive or unarchive command but does not change the list or re-render itself, so
    /// the view changes only once a subscribed change event fires. Only UserErrorApiClientException
    /// is caught and shown as an error alert; any other exception propagates.
    /// </summary>
    private async Task SetArchived(SignatureReadDto signature, bool archive)
    {
        try
        {
            if (archive)
            {
                await ApiClient.Do(new ArchiveSignatureCommandV1(signature.PersonId, signature.Id), CancellationToken.None);
            }
            else
            {
                await ApiClient.Do(new UnarchiveSignatureCommandV1(signature.PersonId, signature.Id), CancellationToken.None);
            }
        }
        catch (UserErrorApiClientException ex)
        {
            AlertCollection.Notify(Severity.Error, ex.Message);
        }
    }

    [Parameter] [Required] public Guid PersonId { get; set; }

    /// <summary>
    /// Recomputed on every access, so each render reflects the current store contents and the
    /// current ShowArchived value.
    /// </summary>
    private IReadOnlyCollection<SignatureViewModel> Signatures
    {
        get
        {
            var person = Person;
            var signatures = SignatureStateStore.ForPerson(PersonId)
                .Where(s => ShowArchived || !s.IsArchived)
                .ToArray();

            // An address counts as the person's own only when OwnedBy equals the person's id;
            // every other address is treated as organization-owned.
            var personEmailAddresses = person.EmailAddresses.Where(ea => ea.OwnedBy == person.PersonId).ToArray();
            var organizationEmailAddresses = person.EmailAddresses.Except(personEmailAddresses).ToArray();
            // A signature shows up only if its EmailAddressId matches one of the person's
            // addresses, so signatures on addresses the person no longer lists appear nowhere.
            var personSignatures = personEmailAddresses
                .SelectMany(ea => signatures.Where(s => s.EmailAddressId == ea.Id))
                .Select(s => new SignatureOwnedByPersonViewModel(s, person)).ToArray();
            var organizationSignatures = organizationEmailAddresses
                .SelectMany(ea =>
                {
                    var organization = OrganizationsStateStore.Organization(ea.OwnedBy);
                    // Signatures on addresses of an organization not yet in the store are left
                    // out; OnOrganizationChanged re-renders once that organization arrives.
                    if (organization is null)
                    {
                        return [];
                    }

                    return signatures
                        .Where(s => s.EmailAddressId == ea.Id)
                        .Select(s => new SignatureOwnedByOrganizationViewModel(s, organization));
                }).ToArray();

            // Person and organization signatures are merged and sorted by signature name, so owner
            // type does not affect the order.
            return Enumerable.Empty<SignatureViewModel>()
                .Concat(personSignatures)
                .Concat(organizationSignatures)
                .OrderBy(vm => vm.Signature.Name)
                .ToArray();
        }
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Each subscription is paired with its removal, so handlers stop firing after the
        // component is disposed.
        DoNowThen.UndoOnDispose(
            () => PersonProvider.ValueChanged += OnPersonChanged,
            () => PersonProvider.ValueChanged -= OnPersonChanged);
        DoNowThen.UndoOnDispose(
            () => SignatureStateStore.SignatureChanged += OnSignatureChanged,
            () => SignatureStateStore.SignatureChanged -= OnSignatureChanged);
        DoNowThen.UndoOnDispose(
            () => SignatureStateStore.StateHasChanged += OnSignatureStoreChanged,
            () => SignatureStateStore.StateHasChanged -= OnSignatureStoreChanged);
        DoNowThen.UndoOnDispose(
            () => OrganizationsStateStore.OrganizationChanged += OnOrganizationChanged,
            () => OrganizationsStateStore.OrganizationChanged -= OnOrganizationChanged);
    }

    private void OnOrganizationChanged(OrganizationReadDto organization)
    {
        // Skips the render when the organization owns none of this person's addresses, since its
        // name cannot appear in the list.
        if (Person.EmailAddresses.None(ea => ea.OwnedBy == organization.Id))
        {
            return;
        }

        // InvokeAsync runs the render on the renderer's synchronization context, because store
        // events may be raised from elsewhere.
        InvokeAsync(StateHasChanged);
    }

    private void OnSignatureStoreChanged()
    {
        InvokeAsync(StateHasChanged);
    }

    private void OnSignatureChanged(SignatureReadDto signature)
    {
        // Changes to other persons' signatures cannot alter this page.
        if (signature.PersonId != PersonId)
        {
            return;
        }

        InvokeAsync(StateHasChanged);
    }

    private void OnPersonChanged(PersonReadDto person)
    {
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Pairs a signature with the owner name shown for it; subclasses compute that name from a
    /// person or an organization.
    /// </summary>
    private abstract class SignatureViewModel(SignatureReadDto signature)
    {
        public SignatureReadDto Signature { get; } = signature;
        public abstract string OwnerName { get; }
    }

    private class SignatureOwnedByPersonViewModel(SignatureReadDto signature, PersonReadDto person)
        : SignatureViewModel(signature)
    {
        private PersonReadDto Person { get; } = person;

        /// <summary>
        /// For example, given name "Ann" and family name "Lee" display as "Ann Lee".
        /// </summary>
        public override string OwnerName => $"{Person.GivenName} {Person.FamilyName}";
    }

    private class SignatureOwnedByOrganizationViewModel(SignatureReadDto signature, OrganizationReadDto organization)
        : SignatureViewModel(signature)
    {
        private OrganizationReadDto Organization { get; } = organization;

        public override string OwnerName => Organization.Name;
    }
}
