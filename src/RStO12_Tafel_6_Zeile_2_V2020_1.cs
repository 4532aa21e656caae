/*
 * Wraps a proxy class that is compiled into a separate DLL, and forwards four parameterless calls
 * to it by reflection. The static constructor decides whether the proxy DLL beside this assembly
 * must be rebuilt from a text template next to the host executable. If so, it compiles the DLL,
 * then loads it and caches the method handles and one shared proxy instance. All instances of this
 * class share that static state, so every call goes to the same proxy object.
 */
using System;
using System.Reflection;

namespace Subassembly
{
  internal class RStO12_Tafel_6_Zeile_2_V2020_1
  {
    /// <summary>
    /// Method handles are filled once by InitializeMethods; each stays null if GetMethod finds no
    /// public method of that name.
    /// </summary>
    private static MethodInfo _DrawMethod;
    private static MethodInfo _GetLogicalNamesMethod;
    private static MethodInfo _GetInputParametersMethod;
    private static MethodInfo _GetOutputParametersMethod;
    /// <summary>
    /// The single proxy object that every wrapper instance forwards to.
    /// </summary>
    private static object _subassemblyProxy;

    static RStO12_Tafel_6_Zeile_2_V2020_1()
    {
      _subassemblyProxy = null;
      _DrawMethod = null;
      _GetLogicalNamesMethod = null;
      _GetInputParametersMethod = null;
      _GetOutputParametersMethod = null;

      string folder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
      string assemblyProxyFile = System.IO.Path.Combine(folder, "a41da2a6e6e444b9abf4b8d40423b279_Proxy.dll");
      string templateFolder = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath); ;
      string templateCsFile = System.IO.Path.Combine(templateFolder, @"ProxyDllTemplate.tpl");
     
      // Rebuild when the DLL is missing, or when the template exists and was written after the
      // DLL; a DLL with no template beside it is kept as is.
      bool compileAssemblyFiles = false;
      if (!System.IO.File.Exists(assemblyProxyFile))
      {
        compileAssemblyFiles = true;
      }
      else 
      {
        if (System.IO.File.Exists(templateCsFile))
        {
          DateTime proxyDLLModified, templateModified;
          proxyDLLModified = System.IO.File.GetLastWriteTime(assemblyProxyFile);
          templateModified = System.IO.File.GetLastWriteTime(templateCsFile);
          // Example: a DLL written at 10:00 and a template edited at 10:05 gives true, so the
          // proxy is rebuilt.
          if (proxyDLLModified < templateModified)
            compileAssemblyFiles = true;
        }
      }

      // If both the DLL and the template are missing, ReadAllText throws, and the static
      // constructor fails.
      if (compileAssemblyFiles)
      {
        // create the proxy dll
        string templateContent = System.IO.File.ReadAllText(templateCsFile);
        // The class name substituted here must match the type name InitializeMethods looks up
        // after loading.
        string sourceCodes = templateContent.Replace("%SubassemblyClassName_Proxy%", "RStO12_Tafel_6_Zeile_2_V2020_1");
        sourceCodes = sourceCodes.Replace("%XamlFileName_Proxy%", "a41da2a6e6e444b9abf4b8d40423b279");
        sourceCodes = sourceCodes.Replace("%Version_Proxy%", "13.0.1361.0");

        string windowsFormDLLPath = @"System.Windows.Forms.dll";
        string cSharpDLLPath = @"Microsoft.CSharp.dll";
        string systemDLLPath = @"System.dll";
        string[] assembliesReferenced = { windowsFormDLLPath, cSharpDLLPath, systemDLLPath };

        if (System.IO.File.Exists(assemblyProxyFile))
          System.IO.File.Delete(assemblyProxyFile);
        CompileCodes(sourceCodes, assembliesReferenced, assemblyProxyFile); 
      }

      // now initialize the methods
      InitializeMethods(assemblyProxyFile);
    }

    private static void InitializeMethods(string dllFile)
    {
      // now load the proxy dll
      try
      {
        // Any failure from here to the instance creation is rethrown as one ApplicationException
        // that names the DLL path.
        Assembly assembly = Assembly.LoadFrom(dllFile);
        // Passing true makes a missing type throw, which the catch below reports.
        Type proxyType = assembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.RStO12_Tafel_6_Zeile_2_V2020_1", true);
        _DrawMethod = proxyType.GetMethod("Draw");
        _GetLogicalNamesMethod = proxyType.GetMethod("GetLogicalNames");
        _GetInputParametersMethod = proxyType.GetMethod("GetInputParameters");
        _GetOutputParametersMethod = proxyType.GetMethod("GetOutputParameters");
        // Needs a public parameterless constructor on the proxy type.
        _subassemblyProxy = Activator.CreateInstance(proxyType);
      }
      catch (Exception ex)
      {
        throw new System.ApplicationException("Failed to load the proxy from " + dllFile + "!", ex);
      }
    }

    private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
			{
				// The third argument requests debug information, and the assembly is written to
				// outputDLLPath rather than kept in memory.
				System.CodeDom.Compiler.CompilerParameters cp = new System.CodeDom.Compiler.CompilerParameters(assembliesReferenced, outputDLLPath, true);
				cp.GenerateExecutable = false;
				Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider();
				try
				{
					// Invoke compilation.
					System.CodeDom.Compiler.CompilerResults cr = provider.CompileAssemblyFromSource(cp, sourceCodes);

					// All compiler errors are joined into the message, one per line, so the type
					// initializer reports the full list.
					if (cr.Errors.HasErrors)
					{
            string message = "Failed to compile assembly from source!";
            foreach (System.CodeDom.Compiler.CompilerError error in cr.Errors)
              message += Environment.NewLine + error.ToString();
            throw new System.ApplicationException(message);
          }
				}
				finally
				{
					if (provider != null) 
						provider.Dispose();
				}
			}

    /// <summary>
    /// Passes no arguments and discards any return value; exceptions from the proxy arrive wrapped
    /// in TargetInvocationException.
    /// </summary>
    public void Draw()
    {
      _DrawMethod.Invoke(_subassemblyProxy, null);
    }

    /// <summary>
    /// Forwards the same way as Draw, through the cached handle.
    /// </summary>
    public void GetLogicalNames()
    {
      _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
    }

    public void GetOutputParameters()
    {
      _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
    }

    public void GetInputParameters()
    {
      _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
    }
  }
}
