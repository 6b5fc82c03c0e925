/*
 * Builds a proxy class at run time for a type T by emitting C# source and compiling it in memory.
 * The emitted class derives from or implements T, and each public instance method forwards its
 * name and arguments to the IDeviceProxyFactory in its FactoryParameter property. Task-returning
 * methods await InvokeAsyncMethod; the others call InvokeMethod and cast the returned object.
 * GetInstance compiles once per T and caches the resulting assembly. Each call then creates a new
 * instance and stores the supplied parameters in FactoryParameter.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Microsoft.CSharp;
using Alrora.Core;
using Alrora.Share.Logger;

namespace Alrora.Share
{
  public static class DeviceProxyFactory
  {
    /// <summary>
    /// Keyed by the requested type. A null value records a compilation that failed.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, Assembly> s_cache = new ConcurrentDictionary<Type, Assembly>();
    private static readonly CSharpCodeProvider s_codeProvider = new CSharpCodeProvider();
    private static readonly Logger.Logger s_logger = LogManager.GetLogger("FactoryParameter");
    
    public static T GetInstance<T>(IDeviceUIParams deviceUiParams) where T : class
    {
      var t = typeof(T);
      // A null cached after a failed compile is returned on later calls as well, so compilation is
      // not retried and GetInstance keeps returning null for that T. Under concurrent first calls
      // GetOrAdd may run LoadType more than once but stores a single result.
      var asm = s_cache.GetOrAdd(t, type => LoadType<T>());
      if (asm != null) return LoadInstance<T>(asm, deviceUiParams);
      return default(T);
    }

    private static T LoadInstance<T>(Assembly assembly, IDeviceUIParams deviceUiParams)
    {
      // This name must match the namespace and class that LoadType writes into the source.
      var instance = assembly.CreateInstance("Alrora.Generated.DeviceUI");
      if (instance == null) throw new Exception("Error while creating instance");
      var pp = instance.GetType().GetProperty("FactoryParameter");
      // The cast throws if deviceUiParams does not also implement IDeviceProxyFactory, so callers
      // must pass an object that implements both.
      pp.SetValue(instance, (IDeviceProxyFactory)deviceUiParams);
      return (T)instance;
    }

    private static Assembly LoadType<T>() where T : class
    {
      var sw = Stopwatch.StartNew();
      var t = typeof(T);

      try
      {
        //creating assembly code
        var code = new StringBuilder(string.Format("namespace Alrora.Generated{{public class DeviceUI: {0}{{public Alrora.Share.IDeviceProxyFactory FactoryParameter{{get;set;}}",t.FullName));

        //constructing methodes
        foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod))
        {
          // Task and Task<T> returns are treated as async and awaited through InvokeAsyncMethod;
          // other returns go through InvokeMethod.
          var isAsync = typeof(Task).IsAssignableFrom(m.ReturnType);
          var parameters = m.GetParameters();
          // For example, int Get(string id) becomes a public System.Int32 Get method that returns
          // (System.Int32)FactoryParameter.InvokeMethod("Get", new object[]{...}) with the
          // parameter names inside the array.
          code.Append(ConvertToExecutor(m, parameters, isAsync));
        }
        // Appended as literal text, not as a format string, so these are two braces: one closes
        // the class and one closes the namespace opened in the header.
        code.Append("}}");

        //compiling
        var result = CompileCode(code.ToString(), t);

        // Errors are logged and null is returned, and GetInstance then caches that null for T.
        if (result.Errors.HasErrors)
        {
          s_logger.ErrorFormat(5752,"Error creating the object: {0}", result.Errors.Cast<CompilerError>().Stringify());
          return null;
        }

        return result.CompiledAssembly;
      }
      finally
      {
        // Runs on success, on failure and on exception alike. Note that the arguments are
        // reversed, so {1} is the elapsed milliseconds and {0} is the type name.
        s_logger.TraceFormat("Took {1} to generate devices proxy: {0}", t.Name, sw.ElapsedMilliseconds);
      }
    }

    private static string GetMethodParameter(ParameterInfo p)
    {
      // Generic parameter types are spelled in C# angle-bracket form, because FullName of a
      // constructed generic type is not valid source text.
      return string.Format("{0} {1}", p.ParameterType.IsGenericType ? p.ParameterType.ToGenericTypeString() : p.ParameterType.FullName, p.Name);
    }
    /// <summary>
    /// Returns the source for one forwarding method. A plain Task return gets an async Task that
    /// only awaits InvokeAsyncMethod. Task&lt;X&gt; gets an async Task&lt;X&gt; that casts the
    /// awaited object to X. Every other return type goes through InvokeMethod, with a cast unless
    /// the method returns void.
    /// </summary>
    private static string ConvertToExecutor(MethodInfo methodInfo, IEnumerable<ParameterInfo> parameters, bool isAsync)
    {
      var pseudoCall = parameters.Select(p => p.Name).Stringify();
      var signature = parameters.Select(GetMethodParameter).Stringify();
      var isVoid = methodInfo.ReturnType == typeof (void);
      if (isAsync)
      {
        if (isVoid || methodInfo.ReturnType == typeof (Task))
          return string.Format("public async System.Threading.Tasks.Task {0}({2}){{await FactoryParameter.InvokeAsyncMethod(\"{0}\", new object[]{{{1}}});}}", methodInfo.Name, pseudoCall, signature);
        // For Task<X> this takes X. A non-generic Task subtype keeps its own type as the result.
        var resultType = methodInfo.ReturnType.IsGenericType ? methodInfo.ReturnType.GetGenericArguments()[0] : methodInfo.ReturnType;
        var resultTypeName = resultType.IsGenericType ? resultType.ToGenericTypeString() : resultType.FullName;
        return string.Format("public async System.Threading.Tasks.Task<{0}> {1}({3}){{ return ({0})await FactoryParameter.InvokeAsyncMethod(\"{1}\", new object[]{{{2}}}); }}", resultTypeName, methodInfo.Name, pseudoCall, signature);
      }
      if (isVoid)
        return string.Format("public void {0}({2}){{FactoryParameter.InvokeMethod(\"{0}\", new object[]{{{1}}});}}", methodInfo.Name, pseudoCall, signature);
      var returnType = methodInfo.ReturnType.IsGenericType ? methodInfo.ReturnType.ToGenericTypeString() : methodInfo.ReturnType.FullName;
      return string.Format("public {0} {1}({3}){{ return ({0})FactoryParameter.InvokeMethod(\"{1}\", new object[]{{{2}}}); }}", returnType, methodInfo.Name, pseudoCall, signature);
    }

    private static CompilerResults CompileCode(string code, Type t)
    {
      var options = new CompilerParameters();
      // The assembly is kept in memory and loaded, so result.CompiledAssembly can be returned
      // without writing a file.
      options.GenerateInMemory = true;
      options.CompilerOptions = "/target:library /optimize";
      var parameters = options;
      // T's own assembly, this one (for IDeviceProxyFactory) and every referenced assembly that can
      // be resolved are passed to the compiler; names that fail to resolve are skipped.
      parameters.ReferencedAssemblies.Add(t.Assembly.Location);
      parameters.ReferencedAssemblies.Add(typeof(IDeviceProxyFactory).Assembly.Location);
      var referencedAssemblies = t.Assembly.GetReferencedAssemblies();
      for (var i = 0; i < referencedAssemblies.Length; i++)
      {
        var n = referencedAssemblies[i];
        try
        {
          // A name that fails to resolve is skipped by the empty catch. If the generated code
          // needs that assembly, the failure shows up later as compile errors instead.
          var a = AssemblyResolver.Instance.Resolve(n);
          if (a != null) parameters.ReferencedAssemblies.Add(a.Location);
        }
        catch { }
      }
      options.TreatWarningsAsErrors = false;
      options.WarningLevel = 2;
      options.IncludeDebugInformation = false;
      return s_codeProvider.CompileAssemblyFromSource(parameters, code);
    }

    /// <summary>
    /// Renders a type as C# source text, recursing into type arguments. For
    /// List&lt;Dictionary&lt;string,int&gt;&gt; the definition name
    /// System.Collections.Generic.List`1 is cut at the backtick, giving
    /// System.Collections.Generic.List&lt;System.Collections.Generic.Dictionary&lt;System.String,System.Int32&gt;&gt;.
    /// </summary>
    public static string ToGenericTypeString(this Type t)
    {
      if (!t.IsGenericType)
        return t.FullName;
      string genericTypeDefinition = t.GetGenericTypeDefinition().FullName;
      string arg = genericTypeDefinition.Substring(0, genericTypeDefinition.IndexOf('`'));
      string str = string.Join(",", t.GetGenericArguments().Select(ToGenericTypeString).ToArray());
      return arg + "<" + str + ">";
    }
  }
}
