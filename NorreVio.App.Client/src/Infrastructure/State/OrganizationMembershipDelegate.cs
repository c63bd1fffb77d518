/*
 * Callback signature carrying an organization membership DTO.
 */
namespace NorreVio.App.Client.Infrastructure.State;

public delegate void OrganizationMembershipDelegate(OrganizationMembershipDto membership);
