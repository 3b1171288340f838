using System;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;

namespace torneTec.EIF.Datamanager.Opcode.Function
{
  using Container = torneTec.EIF.Container.Container;
  public class OpcodeModificationGenerator
  {
    /// <summary>
    /// The failure result holds one null element, not nothing, so callers must test the element
    /// rather than the count.
    /// </summary>
    private readonly IEnumerable<IObjectBase> iEnErrorReturn = new IObjectBase[] { null };
    private OpcodeTools OpcodeTools;
    private OpcodeSequenceGenerator OpcodeSequenceGenerator;
    private IGenerator<IObjectBase> iGenKernelOpcodeModification;
    private IDataAccessor<UInt64> iDatKernelLength;
    private IRelationAccessor iRelKernelOpcodeSequenceExecute;
    private IRelationAccessor iRelKernelOpcodeSequenceHookPre;

    public OpcodeModificationGenerator(Container Handle, Container Flags)
    {
      this.OpcodeSequenceGenerator = new OpcodeSequenceGenerator(Handle, Flags);
      this.OpcodeTools = this.OpcodeSequenceGenerator.OpcodeTools;
      this.iGenKernelOpcodeModification = this.OpcodeTools.dataKernel.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Opcode_Modification");
      this.iDatKernelLength = this.OpcodeTools.dataKernel.DataAspect.GetDataAccessor<UInt64>("Length");
      this.iRelKernelOpcodeSequenceExecute = this.OpcodeTools.dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Execute");
      this.iRelKernelOpcodeSequenceHookPre = this.OpcodeTools.dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_Pre");
    }

    /// <summary>Modifications one after the other from the address, each holding a copy of the sequence placed at its address and linked to the hook (none when null).</summary>
    public IEnumerable<IObjectBase> Generate(int count, IObjectBase hook, IObjectBase sequence, UInt64 address)
    {
      return this.Generate(count, new IObjectBase[] { hook }, new IObjectBase[] { sequence }, address);
    }

    /// <summary>
    /// Modifications one after the other from the address. Each holds as its Execute sequences copies of the sequences placed one after the
    /// other from its address, has the hooks as its Hook_Pre sequences, and the bytes its sequences take as its Length.
    /// </summary>
    public IEnumerable<IObjectBase> Generate(int count, IEnumerable<IObjectBase> hooks, IEnumerable<IObjectBase> sequences, UInt64 address)
    {
      // A negative count throws here from the list constructor; zero gives an empty result.
      List<IObjectBase> result = new List<IObjectBase>(count);
      // Records everything made in this call, across all modifications, so that one failed
      // placement deletes the whole batch.
      List<IObjectBase> iEnMade = new List<IObjectBase>();
      for (int i = 0; i < count; i++)
      {
        IObjectBase iObjectModification = this.iGenKernelOpcodeModification.Generate();
        iEnMade.Add(iObjectModification);
        this.OpcodeTools.iDatKernelAddress.SetValue(iObjectModification, address);
        UInt64 addressEnd = address;
        // The same sequences are enumerated once per modification, so they must be re-enumerable;
        // null counts as none.
        foreach (var iObjectSequence in sequences ?? Enumerable.Empty<IObjectBase>())
        {
          IObjectBase iObjectSequencePlaced = this.OpcodeSequenceGenerator.Generate(1, iObjectSequence, addressEnd).FirstOrDefault();
          if (null == iObjectSequencePlaced)
          {
            this.OpcodeSequenceGenerator.DeleteOpcodes(iEnMade);
            return this.iEnErrorReturn;
          }
          iEnMade.Add(iObjectSequencePlaced);
          this.iRelKernelOpcodeSequenceExecute.Add(iObjectSequencePlaced, iObjectModification);
          addressEnd = this.OpcodeSequenceGenerator.AddressEnd(iObjectSequencePlaced, addressEnd);
        }
        // Every modification gets the same hooks; null hooks are dropped.
        this.iRelKernelOpcodeSequenceHookPre.Add((hooks ?? Enumerable.Empty<IObjectBase>()).Where(hook => null != hook).ToList(), iObjectModification);
        // Example: address 0x1000 with sequences ending at 0x1006 gives Length 6; no sequences
        // give 0.
        this.iDatKernelLength.SetValue(iObjectModification, addressEnd - address);
        result.Add(iObjectModification);
        // The next modification starts where this one ends.
        address = addressEnd;
      }
      return result;
    }
  }
}
