/*
 * Spellcheck flag as an enum; default value zero is True, not False.
 */
namespace NorreVio.Common.SignatureFields;

public enum SpellCheck
{
    True,
    False
}
