// Stand-in for the NullGuard.Fody package, which no registry here serves: only the attributes
// NorreVio's code carries. No weaving happens; the hand-written null checks do the work.
namespace NullGuard;

[Flags]
public enum ValidationFlags
{
    None = 0,
    Properties = 1,
    Arguments = 2,
    OutValues = 4,
    ReturnValues = 8,
    NonPublic = 16,
    All = Properties | Arguments | OutValues | ReturnValues | NonPublic
}

[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue | AttributeTargets.Field)]
public sealed class AllowNullAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
public sealed class NullGuardAttribute : Attribute
{
    public NullGuardAttribute(ValidationFlags flags)
    {
        Flags = flags;
    }

    public ValidationFlags Flags { get; }
}
