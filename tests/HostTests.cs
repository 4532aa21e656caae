/*
 * Tests the example host by running it under mono in a temporary folder that holds Host.exe, the
 * subassembly DLL and the proxy template, then checking its combined output, exit code and the
 * proxy DLL it builds. The constructor stages the files, Run starts one process per call, and
 * Dispose deletes the folder. Some tests edit or delete the template between runs to check when
 * the proxy is rebuilt, reused or fails to compile.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
  /// <summary>
  /// Runs the example host with mono in a fresh folder that holds Host.exe, the subassembly DLL and
  /// the template.
  /// </summary>
  public class HostTests : IDisposable
  {
    /// <summary>
    /// Expected text after the method name in every successful run's output; it begins with a
    /// space.
    /// </summary>
    private const string Values = " RStO12_Tafel_6_Zeile_2_V2020_1 a41da2a6e6e444b9abf4b8d40423b279 13.0.1361.0";
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own random folder.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private readonly string _proxyDll;
    private readonly string _template;

    public HostTests()
    {
      Directory.CreateDirectory(_folder);
      foreach (string file in new string[] { "Host.exe", "RStO12_Tafel_6_Zeile_2_V2020_1.dll", "ProxyDllTemplate.tpl" })
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(_folder, file));
      _proxyDll = Path.Combine(_folder, "a41da2a6e6e444b9abf4b8d40423b279_Proxy.dll");
      _template = Path.Combine(_folder, "ProxyDllTemplate.tpl");
    }

    public void Dispose()
    {
      Directory.Delete(_folder, true);
    }

    /// <summary>
    /// Returns the host's exit code; output holds standard output followed by standard error, so
    /// assertions see both streams.
    /// </summary>
    private int Run(string methods, out string output)
    {
      ProcessStartInfo start = new ProcessStartInfo("mono", "Host.exe " + methods);
      start.WorkingDirectory = _folder;
      start.UseShellExecute = false;
      start.RedirectStandardOutput = true;
      start.RedirectStandardError = true;
      using (Process process = Process.Start(start))
      {
        output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        return process.ExitCode;
      }
    }

    [Theory]
    [InlineData("Draw")]
    [InlineData("GetLogicalNames")]
    [InlineData("GetInputParameters")]
    [InlineData("GetOutputParameters")]
    public void EachJobIsForwardedToTheBuiltProxy(string method)
    {
      string output;
      Assert.Equal(0, Run(method, out output));
      Assert.Equal(method + Values + Environment.NewLine, output);
      Assert.True(File.Exists(_proxyDll));
    }

    [Fact]
    public void ProxyIsRebuiltOnlyWhenTheTemplateIsNewer()
    {
      string output;
      Run("Draw", out output);
      // Timestamp of the first build; a second run with an unchanged template must leave it as it
      // is.
      DateTime built = File.GetLastWriteTime(_proxyDll);
      Run("Draw", out output);
      Assert.Equal(built, File.GetLastWriteTime(_proxyDll));
      File.WriteAllText(_template, File.ReadAllText(_template).Replace("\"Draw\"", "\"Redrawn\""));
      // Dating the template one minute after the proxy makes it newer, whenever the rewrite
      // happened.
      File.SetLastWriteTime(_template, built.AddMinutes(1));
      Assert.Equal(0, Run("Draw", out output));
      Assert.Equal("Redrawn" + Values + Environment.NewLine, output);
    }

    [Fact]
    public void ExistingProxyIsLoadedWithoutTemplate()
    {
      string output;
      Run("Draw", out output);
      // Once the proxy is built, the host must run without the template.
      File.Delete(_template);
      Assert.Equal(0, Run("Draw", out output));
      Assert.Equal("Draw" + Values + Environment.NewLine, output);
    }

    [Fact]
    public void TemplateThatDoesNotCompileFailsWithTheCompilerErrors()
    {
      string output;
      File.WriteAllText(_template, "public class {");
      Assert.NotEqual(0, Run("Draw", out output));
      // \r?\n accepts either line ending.
      Assert.Matches(@"Failed to compile assembly from source!\r?\n.*error CS", output);
      Assert.False(File.Exists(_proxyDll));
    }
  }
}
