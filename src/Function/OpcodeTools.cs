/*
 * Looks up and builds opcode objects held in relations of two data stores: the handle's own access
 * and the one stored in it under "DataKernel". The constructor resolves every accessor, relation
 * and generator once, mostly preferring an entry placed in the handle and otherwise taking the
 * store's default. The GetOpcodeSequenceInfo overloads narrow sequence entries by name, then
 * optionally by argument schema and by address. The ProcessArguments and GetArguments helpers
 * evaluate argument expressions against a function processor, using the shared Flags container.
 * NopOpcode fills an address gap with a linked run of NOP opcodes.
 */
namespace torneTec.EIF.Datamanager.Opcode.Function
{
    using Container = torneTec.EIF.Container.Container;
    using torneTec.EIF.Action;
    using TorneTec.Hbc.Data;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Holds cloned Handle and Flags containers plus the resolved accessors; all lookup and
    /// generation methods read these fields, so they rely on the constructor having completed.
    /// </summary>
    public class OpcodeTools
    {
        /// <summary>
        /// Expression that reads the generator's validity value; the address filter below builds
        /// its own instance per candidate instead of using this field.
        /// </summary>
        internal ActionBase<ValueTypeUInt64> ActionGeneratorValid = ActionExpression<ValueTypeUInt64>.GetAction("generator.valid");
        internal IDataAccessor<IObjectBase> iDatOpcodeNext;
        internal IDataAccessor<IObjectBase> iDatOpcodeNextCall;
        internal IDataAccessor<IObjectBase> iDatOpcodeNextContinuous;
        internal IDataAccessor<IObjectBase> iDatOpcodeNextExecution;
        internal IDataAccessor<IObjectBase> iDatOpcodeNextNegative;
        internal IDataAccessor<IObjectBase> iDatOpcodeNextPositive;
        internal IDataAccessor<bool> iDatIsCustom;
        internal IDataAccessor<IList<ulong>> iDatAddressNext;
        internal IDataAccessor<uint> iDatFlags;
        internal IDataAccessor<ulong> iDatAddress;
        internal IDataAccessor<ulong> iDatAddressEnd;
        internal IDataAccessor<IList<byte>> iDatKernelCode;
        internal IDataAccessor<byte> iDatKernelSize;
        internal IDataAccessor<IList<byte>> iDatKernelMask;
        internal IDataAccessor<uint> iDatKernelFlags;
        internal IDataAccessor<ulong> iDatKernelAddress;
        internal IDataAccessor<IList<string>> iDatKernelArguments;
        internal IDataAccessor<IList<string>> iDatParameter;
        internal IDataAccessor<IList<string>> iDatArguments;
        internal IDataAccessor<string> iDatEntityType;
        internal IDataAccessor<string> iDatName;
        internal IDataAccessor<string> iDatKernelName;
        internal IDataAccessor<IList<Type>> iDatParameterType;
        internal IDataAccessor<IList<string>> iDatSequenceArguments;
        internal IDataAccessor<string> iDatSequenceName;
        internal IFunctionProcessor iFunctionProcessor;
        internal IRelationAccessor iRelKernelOpcode2OpcodeAccess;
        internal IRelationAccessor iRelKernelOpcode2OpcodeCode;
        internal IRelationAccessor iRelKernelOpcode2OpcodeCondition;
        internal IRelationAccessor iRelKernelOpcodeCode2OpcodeInfo;
        internal IRelationAccessor iRelKernelOpcodeExecute;
        internal IRelationAccessor iRelKernelOpcodeFormat;
        internal IRelationAccessor iRelKernelOpcodeModificationPost;
        internal IRelationAccessor iRelKernelOpcodeModificationPre;
        internal IRelationAccessor iRelKernelOpcodePost;
        internal IRelationAccessor iRelKernelOpcodePrepare;
        internal IRelationAccessor iRelKernelOpcodeSequenceInfo;
        internal IRelationAccessor iRelOpcode;
        internal IRelationAccessor iRelOpcodeExecute;
        /// <summary>
        /// Overwritten by every GetOpcodeInfo call, so it only reflects the most recent lookup.
        /// </summary>
        private IRelationAccessor iRelOpcodeInfo;
        internal IRelationAccessor iRelOpcodeInfoProvider;
        internal IRelationAccessor iRelOpcodeLast;
        internal IRelationAccessor iRelOpcodePost;
        internal IRelationAccessor iRelOpcodePrepare;
        internal IRelationAccessor iRelOpcodeSequence;
        internal IRelationAccessor iRelOpcodeSequenceExecute;
        internal IRelationAccessor iRelOpcodeSequenceInfo;
        internal IRelationAccessor iRelOpcodeSequenceProvider;
        internal IRelationAccessor iRelOpcodeSubSequence;
        internal IRelationAccessor iRelOpcodeSubSequenceElementInfoExecute;
        internal IRelationAccessor iRelOpcodeSubSequenceElementInfoPost;
        internal IRelationAccessor iRelOpcodeSubSequenceElementInfoPrepare;
        internal IRelationAccessor iRelOpcodeSubSequenceInfo;
        internal IGenerator<IObjectBase> iGenKernelOpcode;
        internal IGenerator<IObjectBase> iGenKernelOpcodeAccess;
        internal IGenerator<IObjectBase> iGenKernelOpcodeCode;
        internal IGenerator<IObjectBase> iGenKernelOpcodeCondition;
        internal IGenerator<IObjectBase> iGenKernelOpcodeSequence;
        internal IGenerator<IObjectBase> iGenKernelOpcodeSequenceInfo;
        internal IDataAccessor<string> iDatActionGenerate;
        internal IDataAccessor<string> iDatActionValidate;
        internal IDataAccessor<string> iDatGenerator;
        /// <summary>
        /// Clone of the caller's flags container; the argument helpers pass it to every action they
        /// process or evaluate.
        /// </summary>
        internal Container Flags;
        internal Container Handle;
        internal TorneTec.Hbc.Data.Access dataKernel;
        internal TorneTec.Hbc.Data.Access access;

        /// <summary>
        /// The containers are cloned in InitAccessors, so later Add calls on the clones here do not
        /// alter the caller's containers.
        /// </summary>
        public OpcodeTools(Container Handle, Container Flags)
        {
            this.InitAccessors(Handle, Flags);
        }

        /// <summary>
        /// Resolution rule: where a line reads Handle.Get(...) ?? store.GetRelationAccessor(...),
        /// an accessor placed in the handle under that name overrides the store default. Lines
        /// without the fallback may leave a field null when the handle lacks the entry.
        /// </summary>
        private void InitAccessors(Container Handle, Container Flags)
        {
            this.Handle = Handle.Clone();
            this.Flags = Flags.Clone();
            // The unnamed entry is the general data access; the "DataKernel" entry is the store
            // that holds the kernel's opcode definitions, codes and generators.
            this.access = Handle.Get<TorneTec.Hbc.Data.Access>(null);
            this.dataKernel = Handle.Get<TorneTec.Hbc.Data.Access>("DataKernel");
            this.iRelKernelOpcodePrepare = this.dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Prepare");
            this.iRelKernelOpcodeExecute = this.dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Execute");
            this.iRelKernelOpcodePost = this.dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Post");
            this.iRelKernelOpcodeSequenceInfo = this.dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Info");
            // No fallback here, so the name-only GetOpcodeSequenceInfo overload depends on the
            // handle providing this relation.
            this.iRelOpcodeSequenceInfo = Handle.Get<IRelationAccessor>("torneTec_EIF_Opcode_Sequence_Info");
            this.iRelOpcodeSubSequenceInfo = Handle.Get<IRelationAccessor>("torneTec_EIF_Opcode_SubSequence_Info") ?? this.dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_SubSequence_Info");
            this.iRelOpcodeSubSequenceElementInfoPrepare = Handle.Get<IRelationAccessor>("torneTec_EIF_Opcode_SubSequence_Element_Info_Prepare") ?? this.dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_SubSequence_Element_Info_Prepare");
            this.iRelOpcodeSubSequenceElementInfoExecute = Handle.Get<IRelationAccessor>("torneTec_EIF_Opcode_SubSequence_Element_Info_Execute") ?? this.dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_SubSequence_Element_Info_Execute");
            this.iRelOpcodeSubSequenceElementInfoPost = Handle.Get<IRelationAccessor>("torneTec_EIF_Opcode_SubSequence_Element_Info_Post") ?? this.dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_SubSequence_Element_Info_Post");
            // The access-side fallbacks also receive the handle, unlike the kernel-side lookups,
            // which take only the relation name.
            this.iRelOpcode = Handle.Get<IRelationAccessor>("torneTec_EIF_Opcode") ?? this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode", Handle);
            // Prepare, execute and post relations for instances start out empty; nothing in this
            // class assigns them afterwards.
            this.iRelOpcodePrepare = null;
            this.iRelOpcodeExecute = null;
            this.iRelOpcodePost = null;
            this.iRelOpcodeLast = Handle.Get<IRelationAccessor>("torneTec_EIF_Opcode_Last") ?? this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Last", Handle);
            // Provider relations have no fallback and stay null if the handle does not carry them;
            // GetOpcodeInfo passes this one on unchecked.
            this.iRelOpcodeInfoProvider = Handle.Get<IRelationAccessor>("torneTec_EIF_Opcode_Info");
            this.iRelOpcodeSequenceProvider = Handle.Get<IRelationAccessor>("torneTec_EIF_Opcode_Sequence");
            this.iRelOpcodeSequence = Handle.Get<IRelationAccessor>("torneTec_EIF_Opcode_Sequence") ?? this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence", Handle);
            this.iRelOpcodeSequenceExecute = Handle.Get<IRelationAccessor>("torneTec_EIF_Opcode_Sequence_Execute") ?? this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Execute", Handle);
            this.iDatEntityType = this.access.DataAspect.GetDataAccessor<string>("EntityTypeName");
            this.iDatName = this.access.DataAspect.GetDataAccessor<string>("Name");
            this.iDatSequenceName = this.access.DataAspect.GetDataAccessor<string>("SequenceName");
            this.iDatSequenceArguments = this.access.DataAspect.GetDataAccessor<IList<string>>("SequenceArguments");
            this.iDatGenerator = this.access.DataAspect.GetDataAccessor<string>("Generator");
            this.iDatActionGenerate = this.access.DataAspect.GetDataAccessor<string>("ActionGenerate");
            this.iDatActionValidate = this.access.DataAspect.GetDataAccessor<string>("ActionValidate");
            this.iDatParameter = this.access.DataAspect.GetDataAccessor<IList<string>>("Parameter");
            this.iDatParameterType = this.access.DataAspect.GetDataAccessor<IList<Type>>("ParameterType");
            this.iDatArguments = this.access.DataAspect.GetDataAccessor<IList<string>>("Arguments");
            this.iDatAddress = this.access.DataAspect.GetDataAccessor<ulong>("Address");
            this.iDatAddressEnd = this.access.DataAspect.GetDataAccessor<ulong>("AddressEnd");
            this.iDatAddressNext = this.access.DataAspect.GetDataAccessor<IList<ulong>>("AddressNext");
            this.iDatFlags = this.access.DataAspect.GetDataAccessor<uint>("Flags");
            this.iDatIsCustom = this.access.DataAspect.GetDataAccessor<bool>("IsCustom");
            // The six OpcodeNext* accessors follow the same override-then-default rule as the
            // relations above.
            this.iDatOpcodeNext = Handle.Get<IDataAccessor<IObjectBase>>("OpcodeNext") ?? this.access.DataAspect.GetDataAccessor<IObjectBase>("OpcodeNext");
            this.iDatOpcodeNextExecution = Handle.Get<IDataAccessor<IObjectBase>>("OpcodeNextExecution") ?? this.access.DataAspect.GetDataAccessor<IObjectBase>("OpcodeNextExecution");
            this.iDatOpcodeNextPositive = Handle.Get<IDataAccessor<IObjectBase>>("OpcodeNextPositive") ?? this.access.DataAspect.GetDataAccessor<IObjectBase>("OpcodeNextPositive");
            this.iDatOpcodeNextNegative = Handle.Get<IDataAccessor<IObjectBase>>("OpcodeNextNegative") ?? this.access.DataAspect.GetDataAccessor<IObjectBase>("OpcodeNextNegative");
            this.iDatOpcodeNextCall = Handle.Get<IDataAccessor<IObjectBase>>("OpcodeNextCall") ?? this.access.DataAspect.GetDataAccessor<IObjectBase>("OpcodeNextCall");
            this.iDatOpcodeNextContinuous = Handle.Get<IDataAccessor<IObjectBase>>("OpcodeNextContinuous") ?? this.access.DataAspect.GetDataAccessor<IObjectBase>("OpcodeNextContinuous");
            // Kernel-side data accessors read fields of kernel opcode definitions and are separate
            // from the same-named access-side accessors above.
            this.iDatKernelName = this.dataKernel.DataAspect.GetDataAccessor<string>("Name");
            this.iDatKernelAddress = this.dataKernel.DataAspect.GetDataAccessor<ulong>("Address");
            this.iDatKernelArguments = this.dataKernel.DataAspect.GetDataAccessor<IList<string>>("Arguments");
            this.iDatKernelCode = this.dataKernel.DataAspect.GetDataAccessor<IList<byte>>("Code");
            this.iDatKernelSize = this.dataKernel.DataAspect.GetDataAccessor<byte>("Size");
            this.iDatKernelMask = this.dataKernel.DataAspect.GetDataAccessor<IList<byte>>("Mask");
            this.iDatKernelFlags = this.dataKernel.DataAspect.GetDataAccessor<uint>("Flags");
            // Taken from the handle only; it stays null if the handle has no "IFunctionProcessor"
            // entry.
            this.iFunctionProcessor = Handle.Get<IFunctionProcessor>("IFunctionProcessor");
            this.iRelKernelOpcode2OpcodeCode = this.dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode2Opcode_Code");
            this.iRelKernelOpcode2OpcodeAccess = this.dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Access");
            this.iRelKernelOpcode2OpcodeCondition = this.dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Condition");
            this.iRelKernelOpcodeCode2OpcodeInfo = this.dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Code2Opcode_Info");
            this.iRelKernelOpcodeFormat = this.dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Format");
            this.iRelKernelOpcodeModificationPre = this.dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification_Pre");
            this.iRelKernelOpcodeModificationPost = this.dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification_Post");
            // Generators that create new kernel objects of each opcode kind.
            this.iGenKernelOpcode = this.dataKernel.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Opcode");
            this.iGenKernelOpcodeCode = this.dataKernel.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Opcode_Code");
            this.iGenKernelOpcodeAccess = this.dataKernel.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Opcode_Access");
            this.iGenKernelOpcodeCondition = this.dataKernel.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Opcode_Condition");
            this.iGenKernelOpcodeSequence = this.dataKernel.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Opcode_Sequence");
            this.iGenKernelOpcodeSequenceInfo = this.dataKernel.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Opcode_Sequence_Info");
        }

        /// <summary>
        /// Narrows sequence info entries in three stages, each stage wrapping the previous
        /// relation: by name, then by whether the call's Arguments fit the entry's ParameterType
        /// schema, then by whether the entry's generate action marks the generator valid at
        /// Address. Only entries that pass all three appear in TopNodes.
        /// </summary>
        internal IEnumerable<IObjectBase> GetOpcodeSequenceInfo(string name, ulong Address, List<object> Arguments)
        {
            // Working copies, so the "torneTec_EIF_Nameable" entry added next and any flag changes
            // from the actions stay out of the shared containers.
            Container container = this.Handle.Clone();
            Container Flags = this.Flags.Clone();
            // The Nameable relation finds its source relation under this key, here the handle's
            // sequence info relation.
            container.Add("torneTec_EIF_Nameable", typeof(IRelationAccessor), this.Handle.Get<IRelationAccessor>("torneTec_EIF_Opcode_Sequence_Info"));
            IRelationAccessor iRelByName = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Nameable", new object[]
            {
                container,
                name,
                Flags
            });
            // The Filtered relation keeps an entry from its source only when the predicate returns
            // true.
            IRelationAccessor iRelByArguments = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Filtered", new object[]
            {
                container,
                iRelByName,
                (Func<IObjectBase, bool>) (iObj => torneTec.EIF.Tools.ArgumentParser.CheckArgumentSchema(Arguments,
                    this.iDatParameterType.GetValue(iObj)))
            });
            IRelationAccessor iRelByAddress = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Filtered", new object[]
            {
                container,
                iRelByArguments,
                (Func<IObjectBase, bool>) (iObj =>
                {
                    IFunctionProcessor iFunctionprocessor = new FunctionProcessorConcatenate(new IFunctionProcessor[] { new FunctionProcessorStandard(), new FunctionProcessorValueContainer<ValueTypeUInt64>() });
                    // The address is written into the expression as decimal text, e.g. Address
                    // 4096 gives "opc.address =4096".
                    ActionBase<ValueTypeUInt64> iActionOpcodeAddress = ActionExpression<ValueTypeUInt64>.GetAction("opc.address =" + Address.ToString());
                    ActionBase<ValueTypeUInt64> iActionOpcodeActionGenerate = ActionExpression<ValueTypeUInt64>.GetAction(this.iDatActionGenerate.GetValue(iObj));
                    ActionBase<ValueTypeUInt64> iActionOpcodeGeneratorValid = ActionExpression<ValueTypeUInt64>.GetAction("generator.valid");
                    // Order matters: the address must be assigned before the entry's generate
                    // expression runs, since the validity is read only after both have been
                    // processed.
                    iActionOpcodeAddress.Process(iFunctionprocessor, Flags);
                    iActionOpcodeActionGenerate.Process(iFunctionprocessor, Flags);
                    // A nonzero generator.valid keeps the entry; zero drops it.
                    return (int)iActionOpcodeGeneratorValid.GetValue(iFunctionprocessor, Flags) != 0;
                })
            });
            return iRelByAddress.TopNodes;
        }

        /// <summary>
        /// Same name and argument-schema narrowing as the overload above, without testing any
        /// address.
        /// </summary>
        internal IEnumerable<IObjectBase> GetOpcodeSequenceInfo(string name, List<object> Arguments)
        {
            Container container = this.Handle.Clone();
            Container Flags = this.Flags.Clone();
            container.Add("torneTec_EIF_Nameable", typeof(IRelationAccessor), this.Handle.Get<IRelationAccessor>("torneTec_EIF_Opcode_Sequence_Info"));
            IRelationAccessor iRelByName = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Nameable", new object[]
            {
                container,
                name,
                Flags
            });
            IRelationAccessor iRelByArguments = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Filtered", new object[]
            {
                container,
                iRelByName,
                (Func<IObjectBase, bool>) (iObj =>
                    torneTec.EIF.Tools.ArgumentParser.CheckArgumentSchema(Arguments,
                        this.iDatParameterType.GetValue(iObj)))
            });
            return iRelByArguments.TopNodes;
        }

        /// <summary>
        /// Name-only lookup over the sequence info relation resolved at construction, using fresh
        /// throwaway containers instead of clones of Handle and Flags; the result is not checked
        /// against any argument schema.
        /// </summary>
        internal IEnumerable<IObjectBase> GetOpcodeSequenceInfo(string name)
        {
            Container container = new Container("Dummy", "Dummy for opcode sequence genration preparation");
            Container Flags = new Container("Dummy", "Dummy for opcode sequence genration preparation");
            container.Add("torneTec_EIF_Nameable", typeof(IRelationAccessor), this.iRelOpcodeSequenceInfo);
            IRelationAccessor iRelByName = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Nameable", new object[]
            {
                container,
                name,
                Flags
            });
            return iRelByName.TopNodes;
        }

        /// <summary>
        /// Finds kernel opcode info entries by name through the handle's info provider, using the
        /// kernel's Name accessor for the comparison; the built relation is also kept in
        /// iRelOpcodeInfo.
        /// </summary>
        internal IEnumerable<IObjectBase> GetOpcodeInfo(string name)
        {
            Container container = this.Handle.Clone();
            container.Add("torneTec_EIF_Nameable", typeof(IRelationAccessor), this.iRelOpcodeInfoProvider);
            // Registers a null IObjectBase entry in the cloned container.
            container.Add(typeof(IObjectBase), null);
            container.Add("Name", typeof(IDataAccessor<string>), this.iDatKernelName);
            this.iRelOpcodeInfo = this.access.DataAspect.GetRelationAccessor("torneTec_EIF_Nameable", new object[]
            {
                container,
                (Func<string>) (() => name),/* Name of the opcode*/
                (Func<bool>)(() => false),
                Flags
            });
            return this.iRelOpcodeInfo.TopNodes;
        }

        /// <summary>
        /// Binds each parameter by processing an assignment expression "name = value", e.g.
        /// Parameter ["a","b"] with Arguments [3, 7] processes "a = 3" then "b = 7". Arguments must
        /// hold at least Parameter.Count items, as it is indexed by the parameter position.
        /// </summary>
        internal bool ProcessArguments(IFunctionProcessor iFunctionprocessor, IList<string> Parameter, IEnumerable<object> Arguments)
        {
            IList<object> list = System.Linq.Enumerable.ToList<object>(Arguments);
            for (int i = 0; i < Parameter.Count; i++)
            {
                ActionBase<ValueTypeUInt64> iActionOpcodeInstanceArgument = ActionExpression<ValueTypeUInt64>.GetAction(Parameter[i] + " = " + list[i].ToString());
                // Stops at the first failing assignment; assignments already processed stay in the
                // processor.
                if (!iActionOpcodeInstanceArgument.Process(iFunctionprocessor, Flags))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// String variant of the binding above; a null Parameter list binds nothing and reports
        /// success.
        /// </summary>
        internal bool ProcessArguments(IFunctionProcessor iFunctionprocessor, IList<string> Parameter, IEnumerable<string> Arguments)
        {
            if (Parameter != null)
            {
                IList<string> list = System.Linq.Enumerable.ToList<string>(Arguments);
                for (int i = 0; i < Parameter.Count; i++)
                {
                    ActionBase<ValueTypeUInt64> iActionOpcodeInstanceArgument = ActionExpression<ValueTypeUInt64>.GetAction(Parameter[i] + " = " + list[i].ToString());
                    if (!iActionOpcodeInstanceArgument.Process(iFunctionprocessor, Flags))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Processes each argument as a complete expression, in list order, stopping at the first
        /// one that fails; a null list succeeds without doing anything.
        /// </summary>
        internal bool ProcessArguments(IFunctionProcessor iFunctionprocessor, IList<string> Arguments)
        {
            if (Arguments != null)
            {
                for (int nArgument = 0; nArgument < Arguments.Count; nArgument++)
                {
                    ActionBase<ValueTypeUInt64> iActionArgumentCalculation = ActionExpression<ValueTypeUInt64>.GetAction(Arguments[nArgument]);
                    if (!iActionArgumentCalculation.Process(iFunctionprocessor, Flags))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Converts each argument to its ToString text; a null sequence yields an empty list.
        /// </summary>
        internal List<string> GetArguments(IEnumerable<object> Arguments)
        {
            List<string> arguments = new List<string>();
            if (Arguments != null)
            {
                foreach (object argument in Arguments)
                {
                    arguments.Add(argument.ToString());
                }
            }
            return arguments;
        }

        /// <summary>
        /// Stringifies the arguments first, then evaluates each string in the given context.
        /// </summary>
        internal List<string> GetArguments(IFunctionProcessor iFunctionprocessorArgumentContext, IEnumerable<object> Arguments)
        {
            return this.GetArguments(iFunctionprocessorArgumentContext, this.GetArguments(Arguments));
        }

        /// <summary>
        /// Evaluates each argument expression in the given processor and returns the UInt64 results
        /// as decimal strings, e.g. a value of 255 becomes "255". A single invalid value makes the
        /// whole result null rather than a shorter list.
        /// </summary>
        internal List<string> GetArguments(IFunctionProcessor iFunctionprocessorArgumentContext, IEnumerable<string> Arguments)
        {
            List<string> arguments = new List<string>();
            List<string> list = System.Linq.Enumerable.ToList(Arguments);
            for (int nArgument = 0; nArgument < list.Count; nArgument++)
            {
                ActionBase<ValueTypeUInt64> iActionOpcodeArgument = ActionExpression<ValueTypeUInt64>.GetAction(list[nArgument].ToString());
                torneTec.EIF.Action.ValueType iValue = iActionOpcodeArgument.GetValue(iFunctionprocessorArgumentContext, Flags);
                if (!iValue.ValueValid)
                {
                    return null;
                }
                arguments.Add(((UInt64)iValue).ToString());
            }
            return arguments;
        }

        /// <summary>
        /// Covers [AddressBegin, AddressEnd) with NOP opcodes from the generator, linking each to
        /// its predecessor through iRelOpcode. Each opcode's AddressEnd is inclusive, so the next
        /// begins one byte after it. Trace for 1..4: odd 1 gives NOP.8 ending at 1; 2 is not
        /// four-aligned with 2 bytes left, so NOP.16 ends at 3; begin becomes 4 and the loop stops.
        /// A list holding one null signals failure; an empty range returns an empty list.
        /// </summary>
        internal IEnumerable<IObjectBase> NopOpcode(ulong AddressBegin, ulong AddressEnd, IGenerator<IObjectBase> iGenOpcode)
        {
            List<IObjectBase> iOpc = new List<IObjectBase>();
            IObjectBase iObjPrev = null;
            while (AddressBegin < AddressEnd)
            {
                IObjectBase iObj = null;
                // A generator that returns null for one size leaves iObj null, so the checks below
                // try the next size.
                if (0 != (1 & AddressBegin))
                {
                    iObj = iGenOpcode.Generate(AddressBegin, "NOP.8", new List<string>()); // Maintain 8 bit alignment for odd addresses
                }
                // Only reached when no opcode was made yet; uses a 16-bit NOP on addresses that
                // are not four-byte aligned so later ones can reach alignment.
                if ((0 != (3 & AddressBegin)) && (AddressEnd - AddressBegin >= 2) && (iObj == null))
                {
                    iObj = iGenOpcode.Generate(AddressBegin, "NOP.16", new List<string>()); // Maintain 16 bit alignment for addresses aligned to two byte boundaries
                }
                // Aligned addresses with at least four bytes left take the 32-bit form.
                if ((iObj == null) && (AddressEnd - AddressBegin >= 4))
                {
                    iObj = iGenOpcode.Generate(AddressBegin, "NOP.32", new List<string>()); // Fast throughput commitment
                }
                if ((iObj == null) && (AddressEnd - AddressBegin >= 2)) // No 32 bit opcode found
                {
                    iObj  = iGenOpcode.Generate(AddressBegin, "NOP.16", new List<string>()); // Insert faster 16 bit nop
                }
                // Last resort; if even a single-byte NOP cannot be generated, the run is
                // abandoned.
                if (iObj == null) // No 16 bit opcode found
                {
                    iObj = iGenOpcode.Generate(AddressBegin, "NOP.8", new List<string>()); // Insert single byte nop
                    if (iObj == null)
                    {
                        return new List<IObjectBase>() { null };
                    }
                }
                /* Set address range and select next opcode */
                AddressBegin = iDatAddressEnd.GetValue(iObj) + 1;
                // The first opcode has no predecessor, so linking starts with the second.
                if (iObjPrev != null)
                {
                    iRelOpcode.Add(iObj, iObjPrev, null);
                }
                iOpc.Add(iObj);
                iObjPrev = iObj;
            }
            // True when the last opcode ran past AddressEnd, or when AddressBegin already exceeded
            // AddressEnd on entry and the loop never ran.
            if (AddressBegin > AddressEnd)
            {
                /* Address mismatch unable to insert protection code */
                return new List<IObjectBase>() { null };
            }
            return iOpc;
        }

        /// <summary>
        /// Bit flags that combine, e.g. MemReadAccess | AddressValid is 0x101; access kinds sit in
        /// the low bits, validity markers at 0x100 and above.
        /// </summary>
        [Flags]
        internal enum OpcodeAccessFlags
        {
            MemReadAccess = 1,
            MemWriteAccess = 2,
            AddressValid = 0x100,
            LengthValid = 0x200,
        }
    }
}
