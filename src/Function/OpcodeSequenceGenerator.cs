// TEMPORARY SKELETON - replaced by the real implementation
using System.Collections.Generic;
using TorneTec.Hbc.Data;

namespace torneTec.EIF.Datamanager.Opcode.Function
{
  using Container = torneTec.EIF.Container.Container;

  public class OpcodeSequenceGenerator
  {
    public OpcodeSequenceGenerator(Container Handle, Container Flags) { }
    public IEnumerable<IObjectBase> Generate(int n, ulong address, string name, IEnumerable<object> Arguments) => null;
    public IEnumerable<IObjectBase> Generate(int n, string name, IEnumerable<object> Arguments) => null;
    public IEnumerable<IObjectBase> Generate(int n, IObjectBase iObjectSequence, ulong address) => null;
    public IEnumerable<IObjectBase> Generate(int n, IObjectBase iObjectSequence, IEnumerable<object> Arguments) => null;
    public IEnumerable<IObjectBase> Generate(int n, IObjectBase iObjectSequence, string name) => null;
  }
}
