// ReSharper disable once CheckNamespace
namespace NorreVio.Common.SignatureFields;

/// <summary>
/// Option for how input fields capitalize entered text.
/// </summary>
public enum AutoCapitalize
{
    Off,
    Sentences,
    Words,
    Characters
}
