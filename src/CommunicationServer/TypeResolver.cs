using System;
using System.Reflection;

internal sealed class TypeResolver
{
    private static Module module;
    private static ModuleHandle moduleHandle;

    static TypeResolver()
    {
        AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
        module = typeof(TypeResolver).Assembly.ManifestModule;
        moduleHandle = module.ModuleHandle;
    }

    internal static Type ResolveType(Counters sig, DelegateTypeKey context = null)
    {
        Type result = null;
        if (sig.diu == 0)
        {
            int token = ((TypeTokenSig)sig).djj;
            if (token == 0)
                result = ResolveTypeByName(sig);
            else
                result = Type.GetTypeFromHandle(moduleHandle.ResolveTypeHandle(token));
        }
        else if (sig.diy)
        {
            GenericInstSig genericInst = (GenericInstSig)sig;
            result = ResolveType(((ElementSig)genericInst).din, context).MakeGenericType(ResolveTypes(genericInst.cqe, context));
        }
        else if (sig.dja)
        {
            if (context == null || context.cnb == null)
                throw new InvalidOperationException(string.Format("babel e8 {0}", sig.djf));
            GenericParamSig genericParam = (GenericParamSig)sig;
            if (genericParam.dhz is Counters)
                result = context.cnb.DeclaringType.GetGenericArguments()[genericParam.dia];
            else if (genericParam.dhz is MethodSig)
                result = context.cnb.GetGenericArguments()[genericParam.dia];
        }
        else if (sig.dix)
        {
            ArraySig arraySig = (ArraySig)sig;
            result = ResolveType(((ElementSig)arraySig).din, context);
            if (arraySig.dhv > 1)
                result = result.MakeArrayType(arraySig.dhv);
            else
                result = result.MakeArrayType();
        }
        else if (sig.diz)
        {
            result = ResolveType(((ByRefSig)sig).din, context).MakeByRefType();
        }
        else if (sig.djb)
        {
            result = ResolveType(((PointerSig)sig).din, context).MakePointerType();
        }
        return result;
    }

    internal static Type ResolveTypeByName(Counters sig)
    {
        Type type = Type.GetType(sig.djf);
        if (type == null)
        {
            type = Type.GetType(sig.djm);
            if (type == null && sig.djm != "<Module>")
            {
                throw new InvalidOperationException(string.Format("babel e9 {0}", sig.djf));
            }
        }
        return type;
    }

    internal static Type[] ResolveTypes(Counters[] sigs, DelegateTypeKey context = null)
    {
        Type[] types = new Type[sigs.Length];
        for (int i = 0; i < sigs.Length; i++)
            types[i] = ResolveType(sigs[i], context);
        return types;
    }

    internal static RuntimeTypeHandle[] GetTypeHandles(Type[] types)
    {
        RuntimeTypeHandle[] handles = new RuntimeTypeHandle[types.Length];
        for (int i = 0; i < types.Length; i++)
            handles[i] = types[i].TypeHandle;
        return handles;
    }

    private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs e)
    {
        Assembly assembly = typeof(AssemblyAnchor).Assembly;
        if (e.Name == assembly.FullName) return assembly;
        return null;
    }
}
