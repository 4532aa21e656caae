// Stand-in for the host CAD program: loads the subassembly class by its full name and calls the
// jobs named on the command line, or all four.
using System;

namespace Host
{
  internal static class Program
  {
    private static void Main(string[] args)
    {
      Type type = Type.GetType("Subassembly.RStO12_Tafel_6_Zeile_2_V2020_1, RStO12_Tafel_6_Zeile_2_V2020_1", true);
      object subassembly = Activator.CreateInstance(type);
      if (args.Length == 0)
        args = new string[] { "GetInputParameters", "GetOutputParameters", "GetLogicalNames", "Draw" };
      foreach (string method in args)
        type.GetMethod(method).Invoke(subassembly, null);
    }
  }
}
