/*
 * Callback signature carrying a person read DTO.
 */
namespace NorreVio.App.Client.Infrastructure.State;

public delegate void PersonDelegate(PersonReadDto person);
