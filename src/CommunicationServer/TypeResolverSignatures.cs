using System.Reflection;

// The obfuscator's type signatures that TypeResolver reads.
internal class Counters
{
    internal int diu;
    internal bool diy;
    internal bool dja;
    internal bool dix;
    internal bool diz;
    internal bool djb;
    internal string djf;
    internal string djm;
}

internal class TypeTokenSig : Counters
{
    internal int djj;
}

internal class ElementSig : Counters
{
    internal Counters din;
}

internal sealed class GenericInstSig : ElementSig
{
    internal Counters[] cqe;
}

internal sealed class GenericParamSig : Counters
{
    internal object dhz;
    internal int dia;
}

internal sealed class MethodSig
{
}

internal sealed class ArraySig : ElementSig
{
    internal int dhv;
}

internal sealed class ByRefSig : ElementSig
{
}

internal sealed class PointerSig : ElementSig
{
}

internal sealed class DelegateTypeKey
{
    internal MethodBase cnb;
}

internal sealed class AssemblyAnchor
{
}
