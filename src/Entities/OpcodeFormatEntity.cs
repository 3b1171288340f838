/*
 * Adds a read-only Length to the format property set, computed from the kernel's byte Size field
 * as Size divided by eight, rounded up.
 */
using System.Collections;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.DataAccessor;
using TorneTec.Hbc.Data.Helpers.Function;
using TorneTec.Hbc.Data.Management;

namespace torneTec.EIF.Datamanager.Opcode.Entities
{
  [PropertySet("torneTec_EIF_Opcode_Format")]
  public class OpcodeFormatEntity
  {
    private Access dataKernel;
    private Access dataManagement;

    private IDataAccessor<byte> iDatSize;

    private void InitAccessors()
    {
      iDatSize = dataKernel.DataAspect.GetDataAccessor<byte>("Size");
    }

    public OpcodeFormatEntity(IInitializationInfo initInfo)
    {
      dataKernel = initInfo.BaseAccess;
      dataManagement = initInfo.Access;
      InitAccessors();
    }

    [DataAccessorProvider("Length")]
    public IDataAccessor<ulong> Length(IList args)
    {
      var result = new SimpleDataAccessor<ulong>();
      // Size is promoted to int before 7 is added, so 255 gives 262/8 = 32 with no byte overflow;
      // 13 gives 20/8 = 2, and 0 gives 0.
      result.SetGetterFunction(iObject => (ulong)(iDatSize.GetValue(iObject) + 7)/8);
      result.ValueTypeFunction = ValueTypeFunctions<ulong>.Instance;
      result.SettableFunction = SettableFunctions.ReadOnly;
      return result;
    }
  }
}
