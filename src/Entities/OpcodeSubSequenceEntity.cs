/*
 * Adds two accessors to the sub-sequence info property set. One is a read-only view of the
 * kernel's ActionGenerate text. The other is an IsDeleted accessor built from the kernel's
 * three-state flag and the management layer's boolean flag. The constructor must store both Access
 * objects before InitAccessors runs, because the container and every accessor lookup read them.
 * The three element-info relations fetched there are grouped under IsDeleted as its PreDelete
 * relation.
 */
using System.Collections;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.DataAccessor;
using TorneTec.Hbc.Data.Helpers.Function;
using TorneTec.Hbc.Data.Helpers.RelationAccessor;
using TorneTec.Hbc.Data.Management;
using torneTec.Common.Foundation.FundamentalTypes;

namespace torneTec.EIF.Datamanager.Opcode.Entities
{
  using Container = torneTec.EIF.Container.Container;
  [PropertySet("torneTec_EIF_Opcode_SubSequence_Info")]
  public class OpcodeSubSequenceEntity
  {
    private Access dataKernel;
    private Access dataManagement;
    /// <summary>
    /// Carries the management access, keyed by type, and the kernel access, under the name
    /// DataKernel, into the three relation lookups.
    /// </summary>
    private Container Handle;

    private IDataAccessor<Bool3> iDatIsDeleted;
    private IDataAccessor<bool> iDatClientIsDeleted;
    private IDataAccessor<string> iDatActionGenerate;

    private IRelationAccessor iRelOpcodeSubSeqElemInfoPrep;
    private IRelationAccessor iRelOpcodeSubSeqElemInfoExec;
    private IRelationAccessor iRelOpcodeSubSeqElemInfoPost;

    private void InitAccessors()
    {
      Handle = new Container("torneTec_EIF_OpcodeSequence", "Handle handling opcode_sequence objects");
      Handle.Add(typeof(Access), dataManagement);
      Handle.Add("DataKernel", typeof(Access), dataKernel);

      iDatActionGenerate = dataKernel.DataAspect.GetDataAccessor<string>("ActionGenerate");
      iDatIsDeleted = dataKernel.DataAspect.GetDataAccessor<Bool3>("IsDeleted");
      iDatClientIsDeleted = dataManagement.DataAspect.GetDataAccessor<bool>("IsDeleted");
      iRelOpcodeSubSeqElemInfoPrep = dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_SubSequence_Element_Info_Prepare", Handle);
      iRelOpcodeSubSeqElemInfoExec = dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_SubSequence_Element_Info_Execute", Handle);
      iRelOpcodeSubSeqElemInfoPost = dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_SubSequence_Element_Info_Post", Handle);
    }

    public OpcodeSubSequenceEntity(IInitializationInfo initInfo)
    {
      dataKernel = initInfo.BaseAccess;
      dataManagement = initInfo.Access;
      InitAccessors();
    }

    [DataAccessorProvider("ActionGenerate")]
    public IDataAccessor<string> ActionGenerate(IList args)
    {
      // Wraps the kernel accessor instead of building a getter, and marks it not settable through
      // this property set.
      var result = new SimpleDecoratorDataAccessor<string>(iDatActionGenerate);
      result.SettableFunction = SettableFunctions.ReadOnly;
      return result;
    }

    [DataAccessorProvider]
    public IDataAccessor<bool> IsDeleted(IList args)
    {
      // The kernel flag is Bool3 while the client flag is bool, and both go to the propagation
      // accessor. Each call builds a fresh accessor and a fresh combined relation.
      var result = new DeletePropagationDataAccessor(iDatIsDeleted, iDatClientIsDeleted);

      result.PreDelete = new CombinedRelationAccessor(new[]{
        iRelOpcodeSubSeqElemInfoPrep,
        iRelOpcodeSubSeqElemInfoExec,
        iRelOpcodeSubSeqElemInfoPost});
      return result;
    }
  }
}
