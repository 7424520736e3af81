using System;
using System.Reflection;

internal sealed class TypeResolver
{
    private static Module module;
    private static ModuleHandle moduleHandle;

    static TypeResolver()
    {
        // Lets requests for AssemblyAnchor's assembly by full name resolve to the already loaded
        // assembly.
        AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
        module = typeof(TypeResolver).Assembly.ManifestModule;
        moduleHandle = module.ModuleHandle;
    }

    internal static Type ResolveType(Counters sig, DelegateTypeKey context = null)
    {
        Type result = null;
        if (sig.Kind == 0)
        {
            int token = ((TypeTokenSig)sig).Token;
            // A zero token means the type has no token in this module and is looked up by name
            // instead.
            if (token == 0)
                result = ResolveTypeByName(sig);
            else
                result = Type.GetTypeFromHandle(moduleHandle.ResolveTypeHandle(token));
        }
        else if (sig.IsGenericInstance)
        {
            GenericInstSig genericInst = (GenericInstSig)sig;
            result = ResolveType(genericInst.ElementType, context).MakeGenericType(ResolveTypes(genericInst.GenericArguments, context));
        }
        else if (sig.IsGenericParameter)
        {
            if (context == null || context.Method == null)
                throw new InvalidOperationException(string.Format("babel e8 {0}", sig.TypeName));
            GenericParamSig genericParam = (GenericParamSig)sig;
            // Type-level parameters index the declaring type's arguments and method-level ones the
            // method's own; any other owner leaves the result null.
            if (genericParam.Owner is Counters)
                result = context.Method.DeclaringType.GetGenericArguments()[genericParam.Position];
            else if (genericParam.Owner is MethodSig)
                result = context.Method.GetGenericArguments()[genericParam.Position];
        }
        else if (sig.IsArray)
        {
            ArraySig arraySig = (ArraySig)sig;
            result = ResolveType(arraySig.ElementType, context);
            // Rank 1 uses the parameterless overload because MakeArrayType(1) yields a
            // multidimensional rank-1 type rather than a zero-based vector.
            if (arraySig.Rank > 1)
                result = result.MakeArrayType(arraySig.Rank);
            else
                result = result.MakeArrayType();
        }
        else if (sig.IsByRef)
        {
            result = ResolveType(((ByRefSig)sig).ElementType, context).MakeByRefType();
        }
        else if (sig.IsPointer)
        {
            result = ResolveType(((PointerSig)sig).ElementType, context).MakePointerType();
        }
        // Null when the signature matches none of the kinds above.
        return result;
    }

    internal static Type ResolveTypeByName(Counters sig)
    {
        Type type = Type.GetType(sig.TypeName);
        if (type == null)
        {
            type = Type.GetType(sig.FallbackTypeName);
            // Only a "<Module>" fallback may come back unresolved; the method then returns null
            // instead of throwing.
            if (type == null && sig.FallbackTypeName != "<Module>")
            {
                throw new InvalidOperationException(string.Format("babel e9 {0}", sig.TypeName));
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
