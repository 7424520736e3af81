using System.Reflection;

// The obfuscator's type signatures that TypeResolver reads.
internal class Counters
{
    internal int Kind;
    internal bool IsGenericInstance;
    internal bool IsGenericParameter;
    internal bool IsArray;
    internal bool IsByRef;
    internal bool IsPointer;
    internal string TypeName;
    internal string FallbackTypeName;
}

internal class TypeTokenSig : Counters
{
    internal int Token;
}

/// <summary>
/// Base for signatures that wrap one inner type. Array, by-ref, pointer and generic instance
/// signatures all keep that inner type in ElementType and add only their own extra data.
/// </summary>
internal class ElementSig : Counters
{
    internal Counters ElementType;
}

internal sealed class GenericInstSig : ElementSig
{
    internal Counters[] GenericArguments;
}

internal sealed class GenericParamSig : Counters
{
    internal object Owner;
    internal int Position;
}

internal sealed class MethodSig
{
}

internal sealed class ArraySig : ElementSig
{
    internal int Rank;
}

internal sealed class ByRefSig : ElementSig
{
}

internal sealed class PointerSig : ElementSig
{
}

internal sealed class DelegateTypeKey
{
    internal MethodBase Method;
}

internal sealed class AssemblyAnchor
{
}
