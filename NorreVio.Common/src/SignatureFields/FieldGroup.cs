/*
 * Seven field categories; an unset FieldGroup defaults to Name, value zero.
 */
namespace NorreVio.Common.SignatureFields;

public enum FieldGroup
{
    Name,
    Role,
    Contact,
    Branding,
    Social,
    Footer,
    Other
}
