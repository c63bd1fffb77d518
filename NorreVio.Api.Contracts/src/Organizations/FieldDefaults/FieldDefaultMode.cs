/*
 * Field default modes numbered 0 to 2: Default, Enforce, Disabled.
 */
namespace NorreVio.Api.Contracts.Organizations.FieldDefaults;

public enum FieldDefaultMode
{
    Default,
    Enforce,
    Disabled
}
