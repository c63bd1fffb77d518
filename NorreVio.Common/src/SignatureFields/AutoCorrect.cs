/*
 * Two-valued autocorrect switch; On is the default, with value zero.
 */
namespace NorreVio.Common.SignatureFields;

public enum AutoCorrect
{
    On,
    Off
}
