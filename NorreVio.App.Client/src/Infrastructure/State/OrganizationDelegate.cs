/*
 * Callback signature carrying an organization read DTO.
 */
namespace NorreVio.App.Client.Infrastructure.State;

public delegate void OrganizationDelegate(OrganizationReadDto organization);
