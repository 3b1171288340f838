// TEMPORARY SKELETON - replaced by the real implementation
using System.Collections.Generic;
using TorneTec.Hbc.Data;

namespace torneTec.EIF.Datamanager.Opcode.Function
{
  using Container = torneTec.EIF.Container.Container;

  public class OpcodeModificationGenerator
  {
    public OpcodeModificationGenerator(Container Handle, Container Flags) { }
    public IEnumerable<IObjectBase> Generate(int n, IEnumerable<IObjectBase> hooks, IEnumerable<IObjectBase> sequences, ulong address) => null;
    public IEnumerable<IObjectBase> Generate(int n, IObjectBase hook, IObjectBase sequence, ulong address) => null;
  }
}
