/*
 * Marks a contract that refers to one organization by its id.
 */
using System;

namespace NorreVio.Api.Contracts;

public interface IRegardingOrganization
{
    Guid OrganizationId { get; }
}
