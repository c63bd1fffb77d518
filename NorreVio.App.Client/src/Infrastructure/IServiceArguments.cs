namespace NorreVio.App.Client.Infrastructure;

/// <summary>
/// Marks a class that gathers a service's constructor arguments; ServiceArgumentsModule registers
/// each one as a singleton of its own type.
/// </summary>
public interface IServiceArguments
{
}
