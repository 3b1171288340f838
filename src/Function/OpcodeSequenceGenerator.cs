/*
 * Builds opcode sequence objects in the kernel. Each sequence is linked to its sequence info,
 * stores its start address and argument strings, and holds generated elements (opcodes or nested
 * sequences) under Prepare, Execute and Post parts. The public Generate overloads create sequences
 * from an info found by name, copy sequences to new addresses, regenerate one in place, or wrap an
 * object as a custom sequence; they build through Fill or Place, which advance the address via
 * AddressEnd and chain each element's first opcode behind the previous last opcode via Add. On
 * failure, what was made is marked deleted and the overloads return iEnErrorReturn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;
using torneTec.EIF.Action;
using torneTec.Common.Foundation.FundamentalTypes;

namespace torneTec.EIF.Datamanager.Opcode.Function
{
  using Container = torneTec.EIF.Container.Container;
  public class OpcodeSequenceGenerator
  {
    /// <summary>
    /// Entity type value that IsSequence compares against to tell sequences from opcodes.
    /// </summary>
    private const string EntityTypeSequence = "torneTec_EIF_Opcode_Sequence";
    /// <summary>
    /// Generator name used for NOP padding and for relocating the opcodes of custom sequences.
    /// </summary>
    private const string GeneratorOpcode = "torneTec_EIF_Opcode";
    /// <summary>
    /// Failure result of the public Generate overloads: an enumerable with a single null element,
    /// so callers get one null rather than an empty result.
    /// </summary>
    private readonly IEnumerable<IObjectBase> iEnErrorReturn = new IObjectBase[] { null };
    internal OpcodeTools OpcodeTools;
    /// <summary>
    /// Cache filled by GetGenerator, so each generator name is looked up once per instance.
    /// </summary>
    private IDictionary<string, IGenerator<IObjectBase>> iGenElements = new Dictionary<string, IGenerator<IObjectBase>>();

    public OpcodeSequenceGenerator(Container Handle, Container Flags)
    {
      this.OpcodeTools = new OpcodeTools(Handle, Flags);
    }

    /// <summary>Sequences of the named sequence info whose ActionGenerate accepts the address and whose ParameterType fits the arguments, one after the other from the address.</summary>
    public IEnumerable<IObjectBase> Generate(int count, UInt64 address, string name, IEnumerable<object> Arguments)
    {
      List<object> arguments = new List<object>(Arguments ?? new object[0]);
      // The info lookup is a delegate so the private loop can ask for an info afresh at each
      // sequence's start address; the arguments are converted to strings once and stored on every
      // sequence made.
      return this.Generate(count, address, addressCurrent => this.OpcodeTools.GetOpcodeSequenceInfo(name, addressCurrent, arguments), this.OpcodeTools.GetArguments(arguments));
    }

    /// <summary>Sequences of the named sequence info whose ParameterType fits the arguments, one after the other from address 0.</summary>
    public IEnumerable<IObjectBase> Generate(int count, string name, IEnumerable<object> Arguments)
    {
      List<object> arguments = new List<object>(Arguments ?? new object[0]);
      // Here the lookup ignores the address, so the info chosen does not depend on where each
      // sequence lands; placement still starts at 0.
      return this.Generate(count, 0, addressCurrent => this.OpcodeTools.GetOpcodeSequenceInfo(name, arguments), this.OpcodeTools.GetArguments(arguments));
    }

    /// <summary>Copies of the sequence placed one after the other from the address.</summary>
    public IEnumerable<IObjectBase> Generate(int count, IObjectBase iObjectSequence, UInt64 address)
    {
      List<IObjectBase> result = new List<IObjectBase>(count);
      for (int i = 0; i < count; i++)
      {
        // Each copy starts where the previous one ended: if the first copy's last opcode has
        // AddressEnd 0x105, the next copy starts at 0x106.
        IObjectBase iObjectSequenceCopy = this.Place(iObjectSequence, address);
        if (null == iObjectSequenceCopy)
        {
          // Copies made so far are marked deleted, so a failed call leaves no partial run behind.
          this.DeleteOpcodes(result);
          return this.iEnErrorReturn;
        }
        result.Add(iObjectSequenceCopy);
        address = this.AddressEnd(iObjectSequenceCopy, address);
      }
      return result;
    }

    /// <summary>The sequence generated anew in place with other arguments, within the bytes it took (the rest filled with NOP opcodes).</summary>
    public IEnumerable<IObjectBase> Generate(int count, IObjectBase iObjectSequence, IEnumerable<object> Arguments)
    {
      List<object> arguments = new List<object>(Arguments ?? new object[0]);
      // Only sequences made from an info can be regenerated; custom sequences and those without an
      // info are refused unchanged.
      IObjectBase iObjectSequenceInfo = this.OpcodeTools.iRelKernelOpcodeSequenceInfo.Children(iObjectSequence).FirstOrDefault();
      if (null == iObjectSequenceInfo || this.OpcodeTools.iDatIsCustom.GetValue(iObjectSequence))
      {
        return this.iEnErrorReturn;
      }
      UInt64 address = this.OpcodeTools.iDatKernelAddress.GetValue(iObjectSequence);
      // The new info is looked up by the old info's name at the sequence's own address with the
      // new arguments, so another info of the same name can be picked.
      iObjectSequenceInfo = this.OpcodeTools.GetOpcodeSequenceInfo(this.OpcodeTools.iDatKernelName.GetValue(iObjectSequenceInfo), address, arguments).FirstOrDefault();
      if (null == iObjectSequenceInfo)
      {
        return this.iEnErrorReturn;
      }

      // Old elements are listed before Fill, which adds the new ones under the same parts; listed
      // afterwards they could not be told apart.
      List<IObjectBase> iEnElementsOld = this.Elements(iObjectSequence).ToList();
      List<IObjectBase> iEnElementsNew = new List<IObjectBase>();
      List<string> argumentsNew = this.OpcodeTools.GetArguments(arguments);
      // The old end is computed before Fill runs and passed as the end up to which NOP opcodes pad
      // the new code. On failure only the new elements are deleted and the old ones stay.
      if (!this.Fill(iObjectSequence, iObjectSequenceInfo, address, argumentsNew, iEnElementsNew, this.AddressEnd(iObjectSequence, address)))
      {
        this.DeleteOpcodes(iEnElementsNew);
        return this.iEnErrorReturn;
      }
      // Old elements are deleted only after the new ones were made, and the info relation is
      // replaced rather than added to, since the new info can differ.
      this.DeleteOpcodes(iEnElementsOld);
      this.OpcodeTools.iRelKernelOpcodeSequenceInfo.Set(iObjectSequence, new IObjectBase[] { iObjectSequenceInfo });
      this.OpcodeTools.iDatKernelArguments.SetValue(iObjectSequence, argumentsNew);
      return new List<IObjectBase> { iObjectSequence };
    }

    /// <summary>A custom sequence of the named sequence info over the object: at the object's address, holding the object as its Execute part.</summary>
    public IEnumerable<IObjectBase> Generate(int count, IObjectBase iObject, string name)
    {
      // The info is found by name alone, without address or arguments, and none of its actions are
      // run for a custom sequence.
      IObjectBase iObjectSequenceInfo = this.OpcodeTools.GetOpcodeSequenceInfo(name).FirstOrDefault();
      if (null == iObjectSequenceInfo || null == iObject)
      {
        return this.iEnErrorReturn;
      }
      IObjectBase iObjectSequence = this.OpcodeTools.iGenKernelOpcodeSequence.Generate();
      this.OpcodeTools.iRelKernelOpcodeSequenceInfo.Add(iObjectSequenceInfo, iObjectSequence);
      // IsCustom makes Place relocate this sequence's parts instead of rebuilding it from its
      // info, and makes in-place regeneration refuse it.
      this.OpcodeTools.iDatIsCustom.SetValue(iObjectSequence, true);
      // The custom sequence takes the object's address as its start.
      this.OpcodeTools.iDatKernelAddress.SetValue(iObjectSequence, this.OpcodeTools.iDatAddress.GetValue(iObject));
      this.OpcodeTools.iDatKernelArguments.SetValue(iObjectSequence, new List<string>());
      IObjectBase iObjectOpcodeLast = null;
      // A fresh last-opcode holder: the object is the only element, so nothing is chained in front
      // of it.
      this.Add(iObjectSequence, this.OpcodeTools.iRelKernelOpcodeExecute, iObject, ref iObjectOpcodeLast);
      return new List<IObjectBase> { iObjectSequence };
    }

    /// <summary>The address after the last opcode that the object (an opcode, or a sequence through its parts) holds; the address given when it holds none.</summary>
    internal UInt64 AddressEnd(IObjectBase iObject, UInt64 address)
    {
      IObjectBase iObjectOpcodeLast = this.Opcodes(iObject).LastOrDefault();
      // The +1 treats AddressEnd as the last byte taken: with AddressEnd 0x101 the next address is
      // 0x102.
      return (null == iObjectOpcodeLast) ? address : this.OpcodeTools.iDatAddressEnd.GetValue(iObjectOpcodeLast) + 1;
    }

    /// <summary>Marks the objects deleted, a sequence with what its parts hold.</summary>
    internal void DeleteOpcodes(IEnumerable<IObjectBase> Objects)
    {
      var accessor = this.OpcodeTools.dataKernel.DataAspect.GetDataAccessor<Bool3>("IsDeleted");
      // Null entries are skipped and the list is copied first; a sequence's elements are deleted
      // before the sequence itself, down through nested sequences.
      foreach (var iObject in Objects.Where(iObject => null != iObject).ToList())
      {
        if (this.IsSequence(iObject))
        {
          this.DeleteOpcodes(this.Elements(iObject).ToList());
        }
        accessor.SetValue(iObject, Bool3.True);
      }
    }

    /// <summary>
    /// Each sequence's info is asked for at the address where it starts and only the first match is
    /// used; no match yields null and ends the run like a failed fill.
    /// </summary>
    private IEnumerable<IObjectBase> Generate(int count, UInt64 address, Func<UInt64, IEnumerable<IObjectBase>> GetOpcodeSequenceInfo, List<string> arguments)
    {
      List<IObjectBase> result = new List<IObjectBase>(count);
      for (int i = 0; i < count; i++)
      {
        IObjectBase iObjectSequence = this.Generate(GetOpcodeSequenceInfo(address).FirstOrDefault(), address, arguments);
        if (null == iObjectSequence)
        {
          this.DeleteOpcodes(result);
          return this.iEnErrorReturn;
        }
        result.Add(iObjectSequence);
        address = this.AddressEnd(iObjectSequence, address);
      }
      return result;
    }

    private IObjectBase Generate(IObjectBase iObjectSequenceInfo, UInt64 address, IList<string> arguments)
    {
      if (null == iObjectSequenceInfo)
      {
        return null;
      }
      IObjectBase iObjectSequence = this.OpcodeTools.iGenKernelOpcodeSequence.Generate();
      this.OpcodeTools.iRelKernelOpcodeSequenceInfo.Add(iObjectSequenceInfo, iObjectSequence);
      this.OpcodeTools.iDatKernelAddress.SetValue(iObjectSequence, address);
      this.OpcodeTools.iDatKernelArguments.SetValue(iObjectSequence, new List<string>(arguments));
      List<IObjectBase> iEnElements = new List<IObjectBase>();
      // Without an end address nothing is padded; the sequence takes as many bytes as its elements
      // need.
      if (!this.Fill(iObjectSequence, iObjectSequenceInfo, address, arguments, iEnElements, null))
      {
        // The sequence itself already exists, so it is deleted along with any elements Fill made
        // before failing.
        iEnElements.Add(iObjectSequence);
        this.DeleteOpcodes(iEnElements);
        return null;
      }
      return iObjectSequence;
    }

    private IObjectBase Place(IObjectBase iObjectSequence, UInt64 address)
    {
      // A sequence without an info cannot be placed; the copy loop in the caller then deletes what
      // it made.
      IObjectBase iObjectSequenceInfo = this.OpcodeTools.iRelKernelOpcodeSequenceInfo.Children(iObjectSequence).FirstOrDefault();
      if (null == iObjectSequenceInfo)
      {
        return null;
      }
      if (!this.OpcodeTools.iDatIsCustom.GetValue(iObjectSequence))
      {
        // Non-custom sequences are rebuilt from their info with their stored arguments at the new
        // address, which reruns validation and can fail there.
        return this.Generate(iObjectSequenceInfo, address, this.OpcodeTools.iDatKernelArguments.GetValue(iObjectSequence) ?? new List<string>());
      }

      // A custom sequence is not made from its info: its parts are relocated.
      IObjectBase iObjectSequenceCopy = this.OpcodeTools.iGenKernelOpcodeSequence.Generate(iObjectSequence);
      // The copy gets the same info and the new address, and is listed in iEnElements from the
      // start so a later failure deletes it too.
      this.OpcodeTools.iRelKernelOpcodeSequenceInfo.Add(iObjectSequenceInfo, iObjectSequenceCopy);
      this.OpcodeTools.iDatKernelAddress.SetValue(iObjectSequenceCopy, address);
      List<IObjectBase> iEnElements = new List<IObjectBase>() { iObjectSequenceCopy };
      IObjectBase iObjectOpcodeLast = null;
      foreach (var iRelPart in this.Parts())
      {
        foreach (var iObjectElement in iRelPart.Children(iObjectSequence))
        {
          // Nested sequences are placed recursively; opcodes are regenerated by the opcode
          // generator at the new address from the old opcode, and parts are walked in Prepare,
          // Execute, Post order, so addresses follow that order.
          IObjectBase iObjectElementCopy = this.IsSequence(iObjectElement)
            ? this.Place(iObjectElement, address)
            : this.GetGenerator(GeneratorOpcode).Generate(address, new List<IObjectBase> { iObjectElement });
          if (null == iObjectElementCopy)
          {
            this.DeleteOpcodes(iEnElements);
            return null;
          }
          iEnElements.Add(iObjectElementCopy);
          this.Add(iObjectSequenceCopy, iRelPart, iObjectElementCopy, ref iObjectOpcodeLast);
          address = this.AddressEnd(iObjectElementCopy, address);
        }
      }
      return iObjectSequenceCopy;
    }

    /// <summary>
    /// Fills the sequence from its info at the address: assigns the info's parameters, runs its ActionValidate and ActionGenerate (generator.valid
    /// must be non-zero after each; after the ActionValidate only when there is one) and each sub-sequence info's ActionGenerate, then, for
    /// Prepare, Execute and Post in turn, calls the generator of each element of each sub-sequence info with the address, the element's name and
    /// its arguments evaluated in that context. With an end address, the bytes up to it are filled with NOP opcodes. Whatever is made is added
    /// to iEnElements.
    /// </summary>
    private bool Fill(IObjectBase iObjectSequence, IObjectBase iObjectSequenceInfo, UInt64 address, IList<string> arguments, List<IObjectBase> iEnElements, UInt64? addressEnd)
    {
      // Each call builds its own processor chain, and every action and argument expression of this
      // fill runs against it.
      IFunctionProcessor iFunctionProcessor = new FunctionProcessorConcatenate(new FunctionProcessorStandard(), new FunctionProcessorValueContainer<ValueTypeUInt64>(true));
      IList<string> Parameter = this.OpcodeTools.iDatParameter.GetValue(iObjectSequenceInfo) ?? new List<string>();
      string ActionValidate = this.OpcodeTools.iDatActionValidate.GetValue(iObjectSequenceInfo);
      // Arguments beyond the info's parameters are allowed, fewer fail. opc.address is set before
      // parameters and actions run so their expressions can read it, and generator.valid read
      // after ActionGenerate decides even when there is no ActionValidate.
      if (arguments.Count < Parameter.Count
        || !ActionExpression<ValueTypeUInt64>.GetAction("opc.address = " + address.ToString()).Process(iFunctionProcessor, this.OpcodeTools.Flags)
        || !this.OpcodeTools.ProcessArguments(iFunctionProcessor, Parameter, arguments)
        || !ActionExpression<ValueTypeUInt64>.GetAction(ActionValidate).Process(iFunctionProcessor, this.OpcodeTools.Flags)
        || (!string.IsNullOrEmpty(ActionValidate) && 0 == (int)this.OpcodeTools.ActionGeneratorValid.GetValue(iFunctionProcessor, this.OpcodeTools.Flags))
        || !ActionExpression<ValueTypeUInt64>.GetAction(this.OpcodeTools.iDatActionGenerate.GetValue(iObjectSequenceInfo)).Process(iFunctionProcessor, this.OpcodeTools.Flags)
        || 0 == (int)this.OpcodeTools.ActionGeneratorValid.GetValue(iFunctionProcessor, this.OpcodeTools.Flags))
      {
        return false;
      }

      // Sub-sequence ActionGenerate runs after the info's own, in the same processor, and all of
      // them run before any element is generated.
      List<IObjectBase> iEnSubSequenceInfo = this.OpcodeTools.iRelOpcodeSubSequenceInfo.Children(iObjectSequenceInfo).ToList();
      foreach (var iObjectSubSequenceInfo in iEnSubSequenceInfo)
      {
        if (!ActionExpression<ValueTypeUInt64>.GetAction(this.OpcodeTools.iDatActionGenerate.GetValue(iObjectSubSequenceInfo)).Process(iFunctionProcessor, this.OpcodeTools.Flags))
        {
          return false;
        }
      }

      // Index-matched with Parts(): element infos linked under Prepare go to the sequence's
      // Prepare part, and so on.
      IRelationAccessor[] iRelElementInfo = { this.OpcodeTools.iRelOpcodeSubSequenceElementInfoPrepare, this.OpcodeTools.iRelOpcodeSubSequenceElementInfoExecute, this.OpcodeTools.iRelOpcodeSubSequenceElementInfoPost };
      IRelationAccessor[] iRelPart = this.Parts();
      IObjectBase iObjectOpcodeLast = null;
      for (int nPart = 0; nPart < iRelPart.Length; nPart++)
      {
        // For one part, the elements of all sub-sequence infos are taken in sub-sequence order
        // before the next part starts, so every Prepare element lies before every Execute element.
        foreach (var iObjectElementInfo in iEnSubSequenceInfo.SelectMany(iObjectSubSequenceInfo => iRelElementInfo[nPart].Children(iObjectSubSequenceInfo)).ToList())
        {
          // Element argument expressions are evaluated in this fill's processor, after the actions
          // above ran; a null list ends the fill as a failure.
          List<string> argumentsElement = this.OpcodeTools.GetArguments(iFunctionProcessor, this.OpcodeTools.iDatArguments.GetValue(iObjectElementInfo) ?? new List<string>());
          IObjectBase iObjectElement = (null == argumentsElement) ? null
            : this.GetGenerator(this.OpcodeTools.iDatGenerator.GetValue(iObjectElementInfo)).Generate(address, this.OpcodeTools.iDatName.GetValue(iObjectElementInfo), argumentsElement);
          if (null == iObjectElement)
          {
            return false;
          }
          iEnElements.Add(iObjectElement);
          this.Add(iObjectSequence, iRelPart[nPart], iObjectElement, ref iObjectOpcodeLast);
          // Each element starts where the previous one ended; an element with no opcodes leaves
          // the address unchanged.
          address = this.AddressEnd(iObjectElement, address);
        }
      }

      if (null != addressEnd)
      {
        // Padding runs from the address after the last element up to the given end through the
        // opcode generator; a single null among the NOPs fails the fill.
        List<IObjectBase> iEnNop = this.OpcodeTools.NopOpcode(address, addressEnd.Value, this.GetGenerator(GeneratorOpcode)).ToList();
        if (iEnNop.Contains(null))
        {
          return false;
        }
        foreach (var iObjectNop in iEnNop)
        {
          iEnElements.Add(iObjectNop);
          // Padding NOPs go into the Post part after any Post elements and are chained like other
          // elements.
          this.Add(iObjectSequence, this.OpcodeTools.iRelKernelOpcodePost, iObjectNop, ref iObjectOpcodeLast);
        }
      }
      return true;
    }

    /// <summary>Adds the element to the part of the sequence and to the opcodes the sequence has, and chains its first opcode behind the last one.</summary>
    private void Add(IObjectBase iObjectSequence, IRelationAccessor iRelPart, IObjectBase iObjectElement, ref IObjectBase iObjectOpcodeLast)
    {
      iRelPart.Add(iObjectElement, iObjectSequence);
      this.OpcodeTools.iRelOpcode.Add(iObjectElement, iObjectSequence);
      List<IObjectBase> iEnOpcode = this.Opcodes(iObjectElement).ToList();
      if (null != iObjectOpcodeLast && 0 < iEnOpcode.Count)
      {
        // The chain uses the same opcode relation: the element's first opcode is added under the
        // last opcode before it, so with opcode A followed by a sequence holding B and C, B is
        // added under A.
        this.OpcodeTools.iRelOpcode.Add(iEnOpcode.First(), iObjectOpcodeLast);
      }
      // An element without opcodes, such as an empty sequence, keeps the previous last opcode so
      // the next element still chains to it.
      iObjectOpcodeLast = iEnOpcode.LastOrDefault() ?? iObjectOpcodeLast;
    }

    private IRelationAccessor[] Parts()
    {
      return new IRelationAccessor[] { this.OpcodeTools.iRelKernelOpcodePrepare, this.OpcodeTools.iRelKernelOpcodeExecute, this.OpcodeTools.iRelKernelOpcodePost };
    }

    private IEnumerable<IObjectBase> Elements(IObjectBase iObjectSequence)
    {
      return this.Parts().SelectMany(iRelPart => iRelPart.Children(iObjectSequence));
    }

    private IEnumerable<IObjectBase> Opcodes(IObjectBase iObject)
    {
      // A sequence yields the opcodes of its elements in part order, nested sequences included; an
      // opcode yields itself.
      return this.IsSequence(iObject) ? this.Elements(iObject).SelectMany(this.Opcodes) : new IObjectBase[] { iObject };
    }

    private bool IsSequence(IObjectBase iObject)
    {
      // A sequence is recognized by its entity type string, not by its links.
      return EntityTypeSequence == this.OpcodeTools.iDatEntityType.GetValue(iObject);
    }

    private IGenerator<IObjectBase> GetGenerator(string name)
    {
      // A null generator name is cached under the empty string.
      name = name ?? string.Empty;
      if (!this.iGenElements.ContainsKey(name))
      {
        // Generators come from the data aspect with this instance's Handle and Flags, so every
        // element with the same generator name shares one generator.
        this.iGenElements.Add(name, this.OpcodeTools.access.DataAspect.GetGenerator<IObjectBase>(name, this.OpcodeTools.Handle, this.OpcodeTools.Flags));
      }
      return this.iGenElements[name];
    }
  }
}
