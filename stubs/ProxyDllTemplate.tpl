// Stand-in for the ProxyDllTemplate.tpl that the host CAD program ships: each job prints its name
// and the three values that the subassembly fills in.
using System;

namespace Autodesk.SubassemblyComposer.CivilRuntime
{
  public class %SubassemblyClassName_Proxy%
  {
    private const string Values = " %SubassemblyClassName_Proxy% %XamlFileName_Proxy% %Version_Proxy%";

    public void Draw()
    {
      Console.WriteLine("Draw" + Values);
    }

    public void GetLogicalNames()
    {
      Console.WriteLine("GetLogicalNames" + Values);
    }

    public void GetInputParameters()
    {
      Console.WriteLine("GetInputParameters" + Values);
    }

    public void GetOutputParameters()
    {
      Console.WriteLine("GetOutputParameters" + Values);
    }
  }
}
