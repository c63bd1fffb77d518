/*
 * Callback signature carrying a signature read DTO.
 */
namespace NorreVio.App.Client.Infrastructure.State;

public delegate void SignatureDelegate(SignatureReadDto signature);
