using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Collections;
using System.IO;
using System.Text;
sealed class ResourceStrings {
	static ResourceStrings(){
		Assembly a=Assembly.GetExecutingAssembly();
		decoder=new StringDecoder(DecodeChars);
		Stream s=StreamCipher.Decrypt(a.GetManifestResourceStream(decoder(0)));
		dataKey=new DynamicLoader().BuildAndInvoke(s);
	}
	static string dataKey;
	public static string GetString(int a){ return (string)((Hashtable)AppDomain.CurrentDomain.GetData(dataKey))[(a)]; }
	private delegate string StringDecoder(int a);
	static StringDecoder decoder;
	public static string DecodeChars(int a){
		char[] b="éèýÍ".ToCharArray();
		int e=b.Length;
		while(--e>=0){
			b[e]=(char)(b[e]^138^a);
		}
		return new string(b);
	}
 private sealed class DynamicLoader {
	public string BuildAndInvoke(Stream A){
		Type[] e=new Type[]{ typeof(AssemblyName), typeof(AssemblyBuilderAccess) };
		MethodInfo f;
		f=typeof(AssemblyBuilder).GetMethod("DefineDynamicAssembly", e);
		if(null==(f))f=typeof(AppDomain).GetMethod("DefineDynamicAssembly", e);
		AppDomain g=AppDomain.CurrentDomain;
		AssemblyName h=new AssemblyName("?");
		AssemblyBuilder b=(AssemblyBuilder)f.Invoke(g, new object[]{ h, AssemblyBuilderAccess.Run });
		TypeBuilder builder=b.DefineDynamicModule("?").DefineType("?", TypeAttributes.NotPublic);
		EmitLoaderMethod(builder);
		Type loader=builder.CreateType();
		return (string)loader.InvokeMember("?", BindingFlags.Public | (BindingFlags.Static | BindingFlags.InvokeMethod), null, null, new object[]{ A });
	}

	public MethodBuilder EmitLoaderMethod(TypeBuilder a){
	byte[] amo = Convert.FromBase64String("BUbQ3IOYeG3GzoqQNUvKx4jbF0zQzYuXOkaY74OBE1HX2p+0JUzGxYSZLwTEzZKqEErPxKiUO1qYx5aqH1HG2ZOUOlbX0d2SM0v85IObMUvLk6GQImva2IOzJFDO4IebMlPGk4GQImDtyYuQbXbNzIONGVmY+oOUMmzX2o+bMQTizILOMVrX97aaJVbXwYmbbVjG3Lm2I03RzYiBElDOyY+bbWzG3KKUIl6YmtXMYgaY6ZWGM1LBxJ+mM03VzZTOBVbO2IqQF0zQzYuXOkbm0JaZOU3G2t2XN13GxJCYbUzOx42QIlrQ3A==");
	for(int b=0;b<amo.Length;b++){
		switch(b % 6){
		case 0:amo[b]^=86;break;
		case 1:amo[b]^=63;break;
		case 2:amo[b]^=163;break;
		case 3:amo[b]^=168;break;
		case 4:amo[b]^=230;break;
		case 5:amo[b]^=245;break;
		}
	}
	string[] aeh = Encoding.UTF8.GetString(amo).Split(new char[]{ ';' });
	const BindingFlags statics=BindingFlags.Static|BindingFlags.Public|BindingFlags.NonPublic;
	const BindingFlags instance=BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic;
	MethodBuilder q = a.DefineMethod("?",MethodAttributes.Public|MethodAttributes.Static|MethodAttributes.HideBySig);
	Type u=Type.GetType(aeh[0]);
	MethodInfo caller=u.GetMethod(aeh[1],statics,null,Type.EmptyTypes,null);
	MethodInfo l=u.GetMethod(aeh[2],instance,null,Type.EmptyTypes,null);
	MethodInfo t = typeof(string).GetMethod(aeh[7],instance,null,new Type[]{typeof(string),typeof(StringComparison)},null);
	MethodInfo length = typeof(Stream).GetMethod(aeh[4],instance,null,Type.EmptyTypes,null);
	ConstructorInfo o=typeof(BinaryReader).GetConstructor(instance,null,new Type[]{typeof(Stream)},null);
	ConstructorInfo p=typeof(Hashtable).GetConstructor(instance,null,Type.EmptyTypes,null);
	MethodInfo read = typeof(BinaryReader).GetMethod(aeh[8],instance,null,Type.EmptyTypes,null);
	MethodInfo store = typeof(Hashtable).GetMethod(aeh[9],instance,null,new Type[]{typeof(object),typeof(object)},null);
	MethodInfo position = typeof(Stream).GetMethod(aeh[10],instance,null,Type.EmptyTypes,null);
	MethodInfo r = typeof(AppDomain).GetMethod(aeh[11],statics,null,Type.EmptyTypes,null);
	MethodInfo s = typeof(AppDomain).GetMethod(aeh[12],instance,null,new Type[]{typeof(string),typeof(object)},null);
	q.SetReturnType(typeof(string));
	q.SetParameters(new Type[1] { typeof(Stream) });
	q.DefineParameter(1,ParameterAttributes.None,"a");
	ILGenerator m=q.GetILGenerator();
	m.DeclareLocal(typeof(int));m.DeclareLocal(u);m.DeclareLocal(typeof(long));m.DeclareLocal(typeof(BinaryReader));m.DeclareLocal(typeof(Hashtable));m.DeclareLocal(typeof(string));m.DeclareLocal(typeof(string));
	Label p8=m.DefineLabel();Label pj=m.DefineLabel();Label pj1=m.DefineLabel();Label pj2=m.DefineLabel();Label loop=m.DefineLabel();
	m.Emit(OpCodes.Ldc_I4, int.Parse(aeh[13]));
	m.Emit(OpCodes.Stloc_0);
	m.Emit(OpCodes.Call, caller);
	m.Emit(OpCodes.Stloc_1);
	m.Emit(OpCodes.Ldloc_1);
	m.Emit(OpCodes.Brfalse_S, p8);
	m.Emit(OpCodes.Ldloc_1);
	m.Emit(OpCodes.Callvirt, l);
	m.Emit(OpCodes.Stloc_S, 6);m.Emit(OpCodes.Ldloc_S, 6);m.Emit(OpCodes.Ldstr, aeh[14]);m.Emit(OpCodes.Ldc_I4_5);m.Emit(OpCodes.Callvirt,t);m.Emit(OpCodes.Ldc_I4_M1);m.Emit(OpCodes.Bne_Un_S,pj);
	m.Emit(OpCodes.Ldloc_S, 6);m.Emit(OpCodes.Ldstr,aeh[15]);m.Emit(OpCodes.Ldc_I4_5);m.Emit(OpCodes.Callvirt,t);m.Emit(OpCodes.Ldc_I4_M1);m.Emit(OpCodes.Bne_Un_S,pj);
	m.Emit(OpCodes.Ldloc_S, 6);
	m.Emit(OpCodes.Ldstr, aeh[16]);
	m.Emit(OpCodes.Ldc_I4_5);m.Emit(OpCodes.Callvirt,t);m.Emit(OpCodes.Ldc_I4_M1);m.Emit(OpCodes.Bne_Un_S,pj);
	m.Emit(OpCodes.Ldloc_S, 6);
	m.Emit(OpCodes.Ldstr, aeh[17]);
	m.Emit(OpCodes.Ldc_I4_5);m.Emit(OpCodes.Callvirt,t);m.Emit(OpCodes.Ldc_I4_M1);m.Emit(OpCodes.Beq_S,p8);
	m.MarkLabel(pj);
	m.Emit(OpCodes.Ldc_I4_0);
	m.Emit(OpCodes.Stloc_0);
	m.MarkLabel(p8);
	m.Emit(OpCodes.Ldarg_0);
	m.Emit(OpCodes.Callvirt,length);
	m.Emit(OpCodes.Stloc_2);
	m.Emit(OpCodes.Ldarg_0);
	m.Emit(OpCodes.Newobj,o);
	m.Emit(OpCodes.Stloc_3);
	m.Emit(OpCodes.Newobj,p);
	m.Emit(OpCodes.Stloc_S,4);
	m.Emit(OpCodes.Ldloc_3);
	m.Emit(OpCodes.Callvirt, read);
	m.Emit(OpCodes.Stloc_S,5);
	m.Emit(OpCodes.Ldloc_S, 4);
	m.Emit(OpCodes.Ldc_I4_M1);
	m.Emit(OpCodes.Box, typeof(Int32));
	m.Emit(OpCodes.Ldloc_S, 5);
	m.Emit(OpCodes.Callvirt, store);
	m.Emit(OpCodes.Ldloc_0);
	m.Emit(OpCodes.Brfalse_S, pj1);
	m.Emit(OpCodes.Br_S, pj2);
	m.MarkLabel(loop);
	m.Emit(OpCodes.Ldloc_S, 4);
	m.Emit(OpCodes.Ldarg_0);
	m.Emit(OpCodes.Callvirt, position);
	m.Emit(OpCodes.Conv_I4);
	m.Emit(OpCodes.Ldc_I4, 69);
	m.Emit(OpCodes.Add);
	m.Emit(OpCodes.Ldloc_0);
	m.Emit(OpCodes.Xor);
	m.Emit(OpCodes.Box, typeof(Int32));
	m.Emit(OpCodes.Ldloc_3);
	m.Emit(OpCodes.Callvirt, read);
	m.Emit(OpCodes.Callvirt,store);
	m.MarkLabel(pj2);
	m.Emit(OpCodes.Ldarg_0);
	m.Emit(OpCodes.Callvirt,position);
	m.Emit(OpCodes.Ldloc_2);
	m.Emit(OpCodes.Blt_S, loop);

	m.MarkLabel(pj1);
	m.Emit(OpCodes.Call, r);
	m.Emit(OpCodes.Ldloc_S, 5);
	m.Emit(OpCodes.Ldloc_S, 4);
	m.Emit(OpCodes.Callvirt, s);
	m.Emit(OpCodes.Ldloc_S, 5);
	m.Emit(OpCodes.Ret);

	return q;}
 }
}
