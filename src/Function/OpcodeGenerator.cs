/*
 * Creates opcode objects in a data kernel in four ways. It decodes raw bytes into opcodes,
 * assembles new opcodes from a name and argument strings, re-encodes existing opcodes with new
 * arguments, and copies opcode sequences to another address. Decoded opcodes with identical bytes
 * share one code object through OpcodeCache. For that reason, argument editing first splits a
 * shared code object off before changing it. Assembly and re-encoding run a parameter step, an
 * optional validate action and a generate action through one chained function processor. Failures
 * return the shared single-null sequence iEnErrorReturn, and objects created before a failure are
 * flagged deleted rather than removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;
using DBM = torneTec.EIF.Dataobject.Definitions.Opcode;
using torneTec.EIF.Action;
using torneTec.Common.Foundation.FundamentalTypes;
using ValueType = torneTec.EIF.Action.ValueType;

namespace torneTec.EIF.Datamanager.Opcode.Function
{
  using Container = torneTec.EIF.Container.Container;
  public class OpcodeGenerator
  {
    /// <summary>
    /// Failure sentinel: a one-element sequence holding null, with the same array instance handed
    /// to every failing call. Callers detect failure by a null first element, as the count-based
    /// assembly overload does.
    /// </summary>
    private readonly IEnumerable<IObjectBase> iEnErrorReturn = new IObjectBase[] { null };
    private OpcodeTools OpcodeTools;
    /// <summary>
    /// Maps encoded byte sequences to code objects that decoding has already created. Repeated
    /// decoding of the same bytes therefore reuses one code object for as long as this generator
    /// lives.
    /// </summary>
    private OpcodeInfo.OpcodeCache OpcodeCache = new OpcodeInfo.OpcodeCache();
    private Access dataKernel;
    private Access access;
    /// <summary>
    /// Info nodes and the code/mask lookup are both filled on the first OpcodeCache miss in the
    /// byte decoder and are never rebuilt. Info nodes added afterwards are not matched by this
    /// instance.
    /// </summary>
    private IEnumerable<IObjectBase> OpcodeInfoDB;
    private OpcodeInfo.OpcodeInfoCache OpcodeInfoCache;
    /// <summary>
    /// Replaced for each IOLL_BLOCK opcode during relocation; it holds the processor chain used to
    /// run that opcode's actions.
    /// </summary>
    private IFunctionProcessor iFunctionProcessorOpcode;

    public OpcodeGenerator(Container Handle, Container Flags)
    {
      // Gets the default Access and the one registered as "DataKernel". OpcodeTools receives the
      // same containers and supplies the accessors and relations used throughout.
      this.access = Handle.Get<Access>();
      this.dataKernel = Handle.Get<Access>("DataKernel");
      this.OpcodeTools = new OpcodeTools(Handle, Flags);
    }

    /// <summary>
    /// Decodes up to count consecutive opcodes from code, where address is the address of the byte
    /// at offset. Returns the error sentinel when offset is already past the end; otherwise returns
    /// whatever was decoded before a stop condition.
    /// </summary>
    public IEnumerable<IObjectBase> Generate(int count, UInt64 address, IList<byte> code, int offset, IList<UInt64> BreakPoints)
    {
      IList<IObjectBase> outputOpcodes = new List<IObjectBase>(count);
      var CodeSize = code.Count;
      if (offset >= CodeSize)
      {
        return this.iEnErrorReturn;
      }

      // The single-opcode path skips the breakpoint check. When the bytes match no known opcode,
      // it returns a list holding null rather than an empty list.
      if (1 == count)
      {
        outputOpcodes.Add(this.Generate(address, code, offset));
        return outputOpcodes;
      }

      IObjectBase iObjectOpcode = null;
      UInt64 addressNext = 0;

      for (int i = 0; i < count && (offset < CodeSize); i++)
      {
        // Checked before decoding, so an opcode starting at a breakpoint address is not decoded
        // and the list ends just before it. A breakpoint at the starting address yields an empty
        // list.
        if (BreakPoints.Contains(address))
          return outputOpcodes;
        iObjectOpcode = this.Generate(address, code, offset);
        if (null == iObjectOpcode)
        {
          return outputOpcodes;
        }
        outputOpcodes.Add(iObjectOpcode);
        DBM.Flags Flags = (DBM.Flags)this.OpcodeTools.iDatFlags.GetValue(iObjectOpcode);
        // The next address is one past this opcode's last byte, and offset advances by the same
        // distance. For example, an opcode at 0x100 ending at 0x103 gives 0x104, and offset grows
        // by 4.
        addressNext = this.OpcodeTools.iDatAddressEnd.GetValue(iObjectOpcode) + 1;
        offset += (int)(addressNext - address);
        address = addressNext;
        // Stops after any opcode with deterministc, SideEffect or BoundaryTesting set, unless
        // autoIncrement is also set; that opcode is still included in the result.
        if (((Flags & DBM.Flags.autoIncrement) == 0) && ((Flags & (DBM.Flags.deterministc | DBM.Flags.SideEffect | DBM.Flags.BoundaryTesting)) != 0))
          return outputOpcodes;
      }

      return outputOpcodes;
    }

    /// <summary>
    /// Copies a sequence of opcodes so the first starts at AddressDestination and each later one
    /// starts where the previous copy ends. Input order is layout order. Only REPEAT_UNTIL and
    /// IOLL_BLOCK opcodes are accepted; anything else, or a failed action, flags all copies made so
    /// far as deleted and returns the error sentinel. Passing the same opcode twice makes
    /// Dictionary.Add throw.
    /// </summary>
    public IEnumerable<IObjectBase> Generate(IEnumerable<IObjectBase> iObjectOpcodes, UInt64 AddressDestination)
    {
      IDictionary<IObjectBase, IObjectBase> dictOpcodes = new Dictionary<IObjectBase, IObjectBase>();
      UInt64 addressCurrent = AddressDestination;
      DBM.Flags flags;
      UInt64 addressOffset;
      IObjectBase iObjectOpcodeCopy = null;
      foreach (var iObjectOpcode in iObjectOpcodes)
      {
        string name = this.OpcodeTools.iDatName.GetValue(iObjectOpcode);
        flags = (DBM.Flags)this.OpcodeTools.iDatFlags.GetValue(iObjectOpcode);
        // The distance from the original's address to the current target, added to each stored
        // next address. For example, original 0x200 and target 0x300 give 0x100, so a next address
        // of 0x204 becomes 0x304.
        addressOffset = addressCurrent - this.OpcodeTools.iDatAddress.GetValue(iObjectOpcode);
        if ((flags & DBM.Flags.REPEAT_UNTIL) != 0)
        {
          iObjectOpcodeCopy = this.OpcodeTools.iGenKernelOpcode.Generate(iObjectOpcode);
          this.OpcodeTools.iDatKernelAddress.SetValue(iObjectOpcodeCopy, addressCurrent);
          
          // The copy is linked to the original's own code objects, so both share the same encoding
          // bytes.
          this.OpcodeTools.iRelKernelOpcode2OpcodeCode.Add(this.OpcodeTools.iRelKernelOpcode2OpcodeCode.Children(iObjectOpcode), iObjectOpcodeCopy);
          if ((flags & DBM.Flags.RIPE_STEAL) == 0)
          {
            IList<UInt64> nextAddress = this.OpcodeTools.iDatAddressNext.GetValue(iObjectOpcode);
            IList<UInt64> nextAddressNew = new List<UInt64>();
            foreach (UInt64 addressNext in nextAddress)
            {
              nextAddressNew.Add(addressNext + addressOffset);
            }
            this.OpcodeTools.iDatAddressNext.SetValue(iObjectOpcodeCopy, nextAddressNew);
            dictOpcodes.Add(iObjectOpcode, iObjectOpcodeCopy);
            // The following copy starts at the last entry of this copy's shifted next-address
            // list; an empty list makes Last() throw.
            addressCurrent = this.OpcodeTools.iDatAddressNext.GetValue(iObjectOpcodeCopy).Last();
          }
          else
          {
            // With RIPE_STEAL, next addresses are not shifted, and the following copy starts
            // directly after this copy's end address.
            dictOpcodes.Add(iObjectOpcode, iObjectOpcodeCopy);
            addressCurrent = this.OpcodeTools.iDatAddressEnd.GetValue(iObjectOpcodeCopy) + 1;
          }
        }
        else if ((flags & DBM.Flags.IOLL_BLOCK) != 0)
        {
          // RIPE_STEAL without ACTIVE ends the whole relocation, and every copy made so far is
          // flagged deleted.
          if ((flags & DBM.Flags.RIPE_STEAL) != 0 && (flags & DBM.Flags.ACTIVE) == 0)
          {
            DeleteOpcodes(dictOpcodes.Values);
            return this.iEnErrorReturn;
          }

          IFunctionProcessor iFunctionProcessorValueContainer = new FunctionProcessorValueContainer<ValueTypeUInt64>(true);
          // The lambda captures the variable iObjectOpcodeCopy, not its current value. Because the
          // actions run only after the copy is assigned below, the processor sees this opcode's
          // copy rather than the previous iteration's.
          iFunctionProcessorOpcode = new FunctionProcessorConcatenate(new FunctionProcessorOpcode<ValueTypeUInt64>(this.OpcodeTools.Handle, () => iObjectOpcodeCopy, this.OpcodeTools.Flags),
                                                                      new FunctionProcessorStandard(),
                                                                      iFunctionProcessorValueContainer);
       
          IObjectBase iObjectOpcodeCode = this.OpcodeTools.iRelKernelOpcode2OpcodeCode.Children(iObjectOpcode).FirstOrDefault();
          IObjectBase iObjectOpcodeInfoKernel = this.OpcodeTools.iRelKernelOpcodeCode2OpcodeInfo.Children(iObjectOpcodeCode).FirstOrDefault();
          // Unlike REPEAT_UNTIL, this copy gets its own copy of the code object, tied to the same
          // opcode info. The actions below therefore work on bytes that are not shared with the
          // original.
          iObjectOpcodeCopy = this.OpcodeTools.iGenKernelOpcode.Generate(iObjectOpcode);
          IObjectBase iObjectOpcodeCodeKernel = this.OpcodeTools.iGenKernelOpcodeCode.Generate(iObjectOpcodeCode);
          this.OpcodeTools.iRelKernelOpcode2OpcodeCode.Add(iObjectOpcodeCodeKernel, iObjectOpcodeCopy);
          this.OpcodeTools.iRelKernelOpcodeCode2OpcodeInfo.Add(iObjectOpcodeInfoKernel, iObjectOpcodeCodeKernel);
          this.OpcodeTools.iDatKernelAddress.SetValue(iObjectOpcodeCopy, addressCurrent);
          string ActionString;

          ActionString = this.OpcodeTools.iDatActionValidate.GetValue(iObjectOpcodeCopy);
          // An empty validate string means no validation; the generate action runs in every case.
          if ("" != ActionString)
          {
            var Action = ActionExpression<ValueTypeUInt64>.GetAction(ActionString);
            if (!Action.Process(iFunctionProcessorOpcode, this.OpcodeTools.Flags))
            {
              DeleteOpcodes(dictOpcodes.Values.Concat(new List<IObjectBase>() { iObjectOpcodeCodeKernel, iObjectOpcodeCopy }));
              return this.iEnErrorReturn;
            }

            ValueType valueValid = this.OpcodeTools.ActionGeneratorValid.GetValue(iFunctionProcessorOpcode, this.OpcodeTools.Flags);

            // The validity result fails both when it is false and, below, when it converts to 0.
            // Either way, the new code object and opcode copy are flagged deleted along with
            // earlier copies.
            if (!valueValid)
            {
              DeleteOpcodes(dictOpcodes.Values.Concat(new List<IObjectBase>() { iObjectOpcodeCodeKernel, iObjectOpcodeCopy }));
              return this.iEnErrorReturn;
            }
            if (0 == (int)valueValid)
            {
              DeleteOpcodes(dictOpcodes.Values.Concat(new List<IObjectBase>() { iObjectOpcodeCodeKernel, iObjectOpcodeCopy }));
              return this.iEnErrorReturn;
            }
          }
          ActionString = this.OpcodeTools.iDatActionGenerate.GetValue(iObjectOpcodeCopy);
          var ActionGenerate = ActionExpression<ValueTypeUInt64>.GetAction(ActionString);
          if (!ActionGenerate.Process(iFunctionProcessorOpcode, this.OpcodeTools.Flags))
          {
            DeleteOpcodes(dictOpcodes.Values.Concat(new List<IObjectBase>() { iObjectOpcodeCodeKernel, iObjectOpcodeCopy }));
            return this.iEnErrorReturn;
          }

          // Same next-address shift as the REPEAT_UNTIL branch. With RIPE_STEAL set (ACTIVE is
          // necessarily set by now), the copy is placed directly after its end instead.
          if ((flags & DBM.Flags.RIPE_STEAL) == 0)
          {
            IList<UInt64> nextAddress = this.OpcodeTools.iDatAddressNext.GetValue(iObjectOpcode);
            IList<UInt64> nextAddressNew = new List<UInt64>();
            foreach (UInt64 addressNext in nextAddress)
            {
              nextAddressNew.Add(addressNext + addressOffset);
            }
            this.OpcodeTools.iDatAddressNext.SetValue(iObjectOpcodeCopy, nextAddressNew);
            dictOpcodes.Add(iObjectOpcode, iObjectOpcodeCopy);
            addressCurrent = this.OpcodeTools.iDatAddressNext.GetValue(iObjectOpcodeCopy).Last();
          }
          else if ((flags & DBM.Flags.ACTIVE) != 0)
          {
            dictOpcodes.Add(iObjectOpcode, iObjectOpcodeCopy);
            addressCurrent = this.OpcodeTools.iDatAddressEnd.GetValue(iObjectOpcodeCopy) + 1;
          }
        }
        else
        {
          // Neither REPEAT_UNTIL nor IOLL_BLOCK is set, so the opcode cannot be copied here.
          DeleteOpcodes(dictOpcodes.Values);
          return this.iEnErrorReturn;
        }
      }
      // Rebuilds iRelOpcode links among the copies. When an original had a child that was also
      // copied, the child's copy is linked under the parent's copy; links to opcodes outside the
      // input are not carried over.
      foreach (var kvp in dictOpcodes)
      {
        foreach (var iObjectOpcodeChild in this.OpcodeTools.iRelOpcode.Children(kvp.Key))
        {
          if (dictOpcodes.ContainsKey(iObjectOpcodeChild))
          {
            this.OpcodeTools.iRelOpcode.Add(dictOpcodes[iObjectOpcodeChild], kvp.Value);
          }
        }
      }

      return dictOpcodes.Values;
    }

    /// <summary>
    /// Copies each opcode together with its first access and condition objects, when present. Each
    /// copy keeps the original's code objects and address, and parent/child links are then rebuilt
    /// among the copies as in relocation.
    /// </summary>
    public IEnumerable<IObjectBase> Generate(IEnumerable<IObjectBase> iObjectOpcodes)
    {
      IDictionary<IObjectBase, IObjectBase> dictOpcodes = new Dictionary<IObjectBase, IObjectBase>();
      IObjectBase iObjectOpcodeCopy;
      foreach (var iObjectOpcode in iObjectOpcodes)
      {
        iObjectOpcodeCopy = this.OpcodeTools.iGenKernelOpcode.Generate(iObjectOpcode);
        var iEnOpcodeCode = this.OpcodeTools.iRelKernelOpcode2OpcodeCode.Children(iObjectOpcode);
        var iObjectOpcodeAccess = this.OpcodeTools.iRelKernelOpcode2OpcodeAccess.Children(iObjectOpcode).FirstOrDefault();
        var iObjectOpcodeCondition = this.OpcodeTools.iRelKernelOpcode2OpcodeCondition.Children(iObjectOpcode).FirstOrDefault();
        IObjectBase iObjectOpcodeAccessCopy = (null == iObjectOpcodeAccess) ? null : this.OpcodeTools.iGenKernelOpcodeAccess.Generate(iObjectOpcodeAccess);
        IObjectBase iObjectOpcodeConditionCopy = (null == iObjectOpcodeCondition) ? null : this.OpcodeTools.iGenKernelOpcodeCondition.Generate(iObjectOpcodeCondition);
        // Shares the original's encoding; the argument-editing path splits it off before changing
        // it.
        this.OpcodeTools.iRelKernelOpcode2OpcodeCode.Add(iEnOpcodeCode, iObjectOpcodeCopy);
        this.OpcodeTools.iRelKernelOpcode2OpcodeAccess.Add(iObjectOpcodeAccessCopy, iObjectOpcodeCopy);
        this.OpcodeTools.iRelKernelOpcode2OpcodeCondition.Add(iObjectOpcodeConditionCopy, iObjectOpcodeCopy);
        dictOpcodes.Add(iObjectOpcode, iObjectOpcodeCopy);

      }
      foreach (var kvp in dictOpcodes)
      {
        foreach (var iObjectOpcodeChild in this.OpcodeTools.iRelOpcode.Children(kvp.Key))
        {
          if (dictOpcodes.ContainsKey(iObjectOpcodeChild))
          {
            this.OpcodeTools.iRelOpcode.Add(dictOpcodes[iObjectOpcodeChild], kvp.Value);
          }
        }
      }

      return dictOpcodes.Values;
    }

    private void DeleteOpcodes(IEnumerable<IObjectBase> Objects)
    {
      // Only sets IsDeleted to True; relations created before the failure remain in place.
      var accessor = this.OpcodeTools.dataKernel.DataAspect.GetDataAccessor<Bool3>("IsDeleted");
      foreach (var iObject in Objects)
      {
        accessor.SetValue(iObject, Bool3.True);
      }
    }

    /// <summary>
    /// Assembles count instances of the named opcode back to back. Each starts at the previous
    /// one's last next address, and an empty next-address list gives 0 through LastOrDefault. Any
    /// failure returns a list holding only null, discarding instances already built.
    /// </summary>
    public IEnumerable<IObjectBase> Generate(int count, UInt64 address, string name, IList<string> Arguments)
    {
      List<IObjectBase> result = new List<IObjectBase>(count);
      for (int i = 0; i < count; i++)
      {
        var iEnOpcode = this.Generate(address, name, Arguments);
        if (null == iEnOpcode.FirstOrDefault())
          return new List<IObjectBase> { null };
        result.AddRange(iEnOpcode);
        address = this.OpcodeTools.iDatAddressNext.GetValue(iEnOpcode.Last()).LastOrDefault();
      }
      return result;
    }

    /// <summary>
    /// Re-encodes the given opcode itself with new argument strings, without copying it first.
    /// </summary>
    public IEnumerable<IObjectBase> Generate(int count, IObjectBase iObjectOpcode, IList<string> Arguments)
    {
      return this.Generate(iObjectOpcode, Arguments, false);
    }

    /// <summary>
    /// Decodes one opcode at offset into a new opcode object at address, linked to a code object
    /// for the matched bytes. Returns null when the bytes match no known opcode or no opcode object
    /// could be created.
    /// </summary>
    private IObjectBase Generate(UInt64 address, IList<byte> code, int offset)
    {
      IObjectBase iObjectOpcode = null;
      IObjectBase iObjectOpcodeCode = null;
      IObjectBase iObjectOpcodeInfo = null;

      // On a cache hit, the new opcode object shares the existing code object.
      iObjectOpcodeCode = this.OpcodeCache.GetOpcode(code, offset);
      if (null == iObjectOpcodeCode)
      {
        if (null == OpcodeInfoDB)
        {
          OpcodeInfoDB = OpcodeTools.iRelOpcodeInfoProvider.TopNodes;
        }

        if (null == OpcodeInfoCache)
        {
          OpcodeInfoCache = new OpcodeInfo.OpcodeInfoCache();
          IObjectBase iObjectFormat = null;
          foreach (var iObjectInfo in OpcodeInfoDB)
          {
            // First() throws when an info node has no format child. Each info is stored under its
            // code together with its format's mask.
            iObjectFormat = this.OpcodeTools.iRelKernelOpcodeFormat.Children(iObjectInfo).First();
            OpcodeInfoCache.StoreOpcodeInfo(this.OpcodeTools.iDatKernelCode.GetValue(iObjectInfo), this.OpcodeTools.iDatKernelMask.GetValue(iObjectFormat), iObjectInfo);
          }
        }
        IList<byte> CodeCompare;
        // CodeCompare receives the matched bytes, which become both the new code object's bytes
        // and the OpcodeCache key.
        iObjectOpcodeInfo = OpcodeInfoCache.GetOpcodeInfo(code, offset, out CodeCompare);
        if (null == iObjectOpcodeInfo)
        {
          return null;
        }
        else
        {
          if (null == iObjectOpcodeCode)
          {
            iObjectOpcodeCode = this.OpcodeTools.iGenKernelOpcodeCode.Generate();
            this.OpcodeTools.iDatKernelCode.SetValue(iObjectOpcodeCode, CodeCompare);
            this.OpcodeTools.iRelKernelOpcodeCode2OpcodeInfo.Add(iObjectOpcodeInfo, iObjectOpcodeCode);
          }
          // Stored over the whole of CodeCompare, so a later decode of the same bytes hits the
          // cache and reuses this code object.
          this.OpcodeCache.StoreOpcode(CodeCompare, 0, CodeCompare.Count, iObjectOpcodeCode);
        }
      }

      iObjectOpcode = this.OpcodeTools.iGenKernelOpcode.Generate();
      if (null == iObjectOpcode)
      {
        Console.WriteLine("{0}: Error in generating new object", "torneTec_EIF_Opcode");
        return null;
      }
      this.OpcodeTools.iDatKernelAddress.SetValue(iObjectOpcode, address);
      this.OpcodeTools.iRelKernelOpcode2OpcodeCode.Add(iObjectOpcodeCode, iObjectOpcode);

      return iObjectOpcode;
    }

    private IEnumerable<IObjectBase> Generate(IObjectBase iObjectOpcode, IList<string> arguments, bool regenerate)
    {
      return Generate(iObjectOpcode, arguments, regenerate, new FunctionProcessorValueContainer<ValueTypeUInt64>(true));
    }

    /// <summary>
    /// Re-encodes an existing opcode, or a copy of it when regenerate is set, by applying the
    /// arguments and then the validate and generate actions. Returns a one-element list holding the
    /// opcode on success, an empty list when there is no opcode, and the error sentinel on failure.
    /// </summary>
    private IEnumerable<IObjectBase> Generate(IObjectBase iObjectOpcode, IList<string> Arguments, bool regenerate, IFunctionProcessor iFunctionProcessorValueContainer)
    {
      List<IObjectBase> result = new List<IObjectBase>();

      IFunctionProcessor iFunctionProcessor = null;

      // The lambda captures the variable iObjectOpcode, so after the regenerate step replaces it,
      // the processor works on the copy.
      iFunctionProcessor = new FunctionProcessorConcatenate(new FunctionProcessorOpcode<ValueTypeUInt64>(this.OpcodeTools.Handle, () => iObjectOpcode, this.OpcodeTools.Flags),
                                                               new FunctionProcessorStandard(),
                                                               iFunctionProcessorValueContainer);

      if (regenerate)
      {
        iObjectOpcode = this.Generate(new IObjectBase[] { iObjectOpcode }).FirstOrDefault();
      }

      if (null == iObjectOpcode)
      {
        return result;
      }

      IObjectBase iObjectOpcodeCode = this.OpcodeTools.iRelKernelOpcode2OpcodeCode.Children(iObjectOpcode).FirstOrDefault();
      var iObjectOpcodeInfo = this.OpcodeTools.iRelKernelOpcodeCode2OpcodeInfo.Children(iObjectOpcodeCode).FirstOrDefault();
      // When other opcodes share this code object, as decoded identical bytes do, a separate copy
      // is made and bound to this opcode with Set, pointing at the same info. Argument changes
      // then leave the others' encoding alone.
      var iEnOpcodeSharingCode = this.OpcodeTools.iRelKernelOpcode2OpcodeCode.InverseRelation.Children(iObjectOpcodeCode);
      if (iEnOpcodeSharingCode.Count() > 1)
      {
        var iObjectOpcodeCodeCopy = this.OpcodeTools.iGenKernelOpcodeCode.GenerateMultiple(1, iObjectOpcodeCode);
        this.OpcodeTools.iRelKernelOpcode2OpcodeCode.Set(iObjectOpcode, iObjectOpcodeCodeCopy);
        this.OpcodeTools.iRelKernelOpcodeCode2OpcodeInfo.Set(iObjectOpcodeCodeCopy.First(), new IObjectBase[] { iObjectOpcodeInfo });
        iObjectOpcodeCode = iObjectOpcodeCodeCopy.FirstOrDefault();
      }
      // Read before any processing; each failure path below writes this value back to the code
      // object.
      var Code = this.OpcodeTools.iDatKernelCode.GetValue(iObjectOpcodeCode);

      if (!this.OpcodeTools.ProcessArguments(iFunctionProcessor, this.OpcodeTools.iDatParameter.GetValue(iObjectOpcode), Arguments))
      {
        this.OpcodeTools.iDatKernelCode.SetValue(iObjectOpcodeCode, Code);
        return this.iEnErrorReturn;
      }

      string ActionString;
      ActionString = this.OpcodeTools.iDatActionValidate.GetValue(iObjectOpcode);
      if ("" != ActionString)
      {
        var Action = ActionExpression<ValueTypeUInt64>.GetAction(ActionString);
        if (!Action.Process(iFunctionProcessor, this.OpcodeTools.Flags))
        {
          this.OpcodeTools.iDatKernelCode.SetValue(iObjectOpcodeCode, Code);
          return this.iEnErrorReturn;
        }

        ValueType valueValid = this.OpcodeTools.ActionGeneratorValid.GetValue(iFunctionProcessor, this.OpcodeTools.Flags);

        if (!valueValid)
        {
          this.OpcodeTools.iDatKernelCode.SetValue(iObjectOpcodeCode, Code);
          return this.iEnErrorReturn;
        }
        // A validity result that converts to 0 counts as a failure, just like a false one.
        if (0 == (int)valueValid)
        {
          this.OpcodeTools.iDatKernelCode.SetValue(iObjectOpcodeCode, Code);
          return this.iEnErrorReturn;
        }
      }

      ActionString = this.OpcodeTools.iDatActionGenerate.GetValue(iObjectOpcode);
      var ActionGenerate = ActionExpression<ValueTypeUInt64>.GetAction(ActionString);
      if (!ActionGenerate.Process(iFunctionProcessor, this.OpcodeTools.Flags))
      {
        this.OpcodeTools.iDatKernelCode.SetValue(iObjectOpcodeCode, Code);
        return this.iEnErrorReturn;
      }

      // Success returns the opcode (or its copy) with its code object rewritten by the actions.
      result.Add(iObjectOpcode);
      return result;
    }

    private IEnumerable<IObjectBase> Generate(UInt64 address, string name, IList<string> Arguments)
    {
      return Generate(address, name, Arguments, new FunctionProcessorValueContainer<ValueTypeUInt64>(true));
    }

    /// <summary>
    /// Assembles one new opcode at address from a name and arguments, creating a fresh opcode
    /// object and code object. Any failure flags both as deleted and returns the error sentinel.
    /// </summary>
    private IEnumerable<IObjectBase> Generate(UInt64 address, string name, IList<string> Arguments, IFunctionProcessor iFunctionProcessorValueContainer)
    {
      List<IObjectBase> result = new List<IObjectBase>();
      IObjectBase iObjectOpcodeCurrent = null;
      IFunctionProcessor iFunctionProcessor = null;

      iFunctionProcessor = new FunctionProcessorConcatenate(new FunctionProcessorOpcode<ValueTypeUInt64>(this.OpcodeTools.Handle, () => iObjectOpcodeCurrent, this.OpcodeTools.Flags),
                                                               new FunctionProcessorStandard(),
                                                               iFunctionProcessorValueContainer);

      // Only the first info found for the name is used; an unknown name returns a list holding
      // null, with nothing created.
      var iObjectOpcodeInfo = this.OpcodeTools.GetOpcodeInfo(name).FirstOrDefault();
      if (null == iObjectOpcodeInfo)
      {
        return new List<IObjectBase> { null };
      }

      iObjectOpcodeCurrent = this.OpcodeTools.iGenKernelOpcode.Generate();
      IObjectBase iObjectOpcodeCode = this.OpcodeTools.iGenKernelOpcodeCode.Generate();
      this.OpcodeTools.iRelKernelOpcode2OpcodeCode.Add(iObjectOpcodeCode, iObjectOpcodeCurrent);
      this.OpcodeTools.iRelKernelOpcodeCode2OpcodeInfo.Add(iObjectOpcodeInfo, iObjectOpcodeCode);
      this.OpcodeTools.iDatKernelAddress.SetValue(iObjectOpcodeCurrent, address);

      // Starts from a copy of the info's code bytes, so argument processing and actions can change
      // them without altering the info's template.
      this.OpcodeTools.iDatKernelCode.SetValue(iObjectOpcodeCode, new List<byte>(this.OpcodeTools.iDatKernelCode.GetValue(iObjectOpcodeInfo)));

      if (!this.OpcodeTools.ProcessArguments(iFunctionProcessor, this.OpcodeTools.iDatParameter.GetValue(iObjectOpcodeCurrent), Arguments))
      {
        this.DeleteOpcodes(new List<IObjectBase>() { iObjectOpcodeCode, iObjectOpcodeCurrent });
        return this.iEnErrorReturn;
      }

      string ActionString;
      ActionString = this.OpcodeTools.iDatActionValidate.GetValue(iObjectOpcodeCurrent);
      if ("" != ActionString)
      {
        var Action = ActionExpression<ValueTypeUInt64>.GetAction(ActionString);
        if (!Action.Process(iFunctionProcessor, this.OpcodeTools.Flags))
        {
          this.DeleteOpcodes(new List<IObjectBase>() { iObjectOpcodeCode, iObjectOpcodeCurrent });
          return this.iEnErrorReturn;
        }

        ValueType valueValid = this.OpcodeTools.ActionGeneratorValid.GetValue(iFunctionProcessor, this.OpcodeTools.Flags);

        // Fails on a false result or one that converts to 0.
        if (!valueValid || 0 == (int)valueValid)
        {
          this.DeleteOpcodes(new List<IObjectBase>() { iObjectOpcodeCode, iObjectOpcodeCurrent });
          return this.iEnErrorReturn;
        }
      }

      ActionString = this.OpcodeTools.iDatActionGenerate.GetValue(iObjectOpcodeCurrent);
      var ActionGenerate = ActionExpression<ValueTypeUInt64>.GetAction(ActionString);
      if (!ActionGenerate.Process(iFunctionProcessor, this.OpcodeTools.Flags))
      {
        this.DeleteOpcodes(new List<IObjectBase>() { iObjectOpcodeCode, iObjectOpcodeCurrent });
        return this.iEnErrorReturn;
      }

      result.Add(iObjectOpcodeCurrent);

      return result;
    }

    /// <summary>
    /// Copies one REPEAT_UNTIL opcode to address, shifting its next addresses by the move distance
    /// and sharing its code objects. Any other opcode yields the error sentinel.
    /// </summary>
    public IEnumerable<IObjectBase> Generate(IObjectBase iObjectOpcode, UInt64 address)
    {
      return this.Generate(iObjectOpcode, address, new FunctionProcessorStandard());
    }

    private IEnumerable<IObjectBase> Generate(IObjectBase iObjectOpcode, UInt64 address, IFunctionProcessor iFunctionProcessorValueContainer)
    {
      DBM.Flags Flags = (DBM.Flags)this.OpcodeTools.iDatFlags.GetValue(iObjectOpcode);
      List<IObjectBase> outputOpcodes = new List<IObjectBase>(1);

      if ((Flags & DBM.Flags.REPEAT_UNTIL) != 0)
      {
        // For example, an original at 0x200 moved to 0x280 gives 0x80, so a next address of 0x210
        // becomes 0x290.
        UInt64 addressOffset = address - this.OpcodeTools.iDatAddress.GetValue(iObjectOpcode);
        IObjectBase iObjectOpcodeCopy = this.OpcodeTools.iGenKernelOpcode.Generate(iObjectOpcode);
        this.OpcodeTools.iDatKernelAddress.SetValue(iObjectOpcodeCopy, address);
        IEnumerable<UInt64> nextAddress = this.OpcodeTools.iDatAddressNext.GetValue(iObjectOpcode);
        List<UInt64> nextAddressNew = new List<UInt64>();
        foreach (UInt64 addressNext in nextAddress)
        {
          nextAddressNew.Add(addressNext + addressOffset);
        }
        this.OpcodeTools.iDatAddressNext.SetValue(iObjectOpcodeCopy, nextAddressNew);
        outputOpcodes.Add(iObjectOpcodeCopy);
        this.OpcodeTools.iRelKernelOpcode2OpcodeCode.Add(this.OpcodeTools.iRelKernelOpcode2OpcodeCode.Children(iObjectOpcode), iObjectOpcodeCopy);

        return outputOpcodes;

      }

      return this.iEnErrorReturn;
    }
  }
}
