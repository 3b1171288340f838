/*
 * Builds sequence-info objects that carry a name, two action strings and a set of linked parameter
 * objects. The constructor takes the kernel access from the initialization info. InitAccessors
 * then resolves from it the three string accessors, the opcode-parameter relation and the kernel
 * generator that Generate1 uses. Generate1 checks the arguments against the single four-item
 * schema, generates a bare object, writes the strings and then links the parameters.
 * GenerateMultiple1 repeats that n times with the same arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Generator;
using torneTec.EIF.Tools;
using TorneTec.Hbc.Data.Management;

namespace torneTec.EIF.Datamanager.Opcode.Generator
{
    [GeneratorAttribute("torneTec_EIF_Opcode_Sequence_Info")]
    public class SequenceInfoGenerator : GeneratorBase<IObjectBase>
    {
        private IDataAccessor<string> iDatKernelName;
        private IDataAccessor<string> iDatKernelActionGenerate;
        private IDataAccessor<string> iDatKernelActionValidate;

        private IRelationAccessor iRelKernelOpcodeParameter;

        private IGenerator<IObjectBase> iGenKernelSequenceInfo;

        private Access dataKernel;
        private Access dataManagement;

        public SequenceInfoGenerator(IInitializationInfo initInfo)
        {
            dataKernel = initInfo.BaseAccess;
            dataManagement = initInfo.Access;

            // Must run before any Generate1 call, because every accessor field stays null until it
            // does.
            InitAccessors();
        }
        
        private void InitAccessors()
        {
            iDatKernelName = dataKernel.DataAspect.GetDataAccessor<string>("Name");
            iDatKernelActionGenerate = dataKernel.DataAspect.GetDataAccessor<string>("ActionGenerate");
            iDatKernelActionValidate = dataKernel.DataAspect.GetDataAccessor<string>("ActionValidate");

            iRelKernelOpcodeParameter = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Parameter");

            iGenKernelSequenceInfo = dataKernel.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Opcode_Sequence_Info");
        }

        public IObjectBase Generate1(IList args)
        {
            IObjectBase SequenceInfo = null;
            // Zero selects the only schema; a negative value means args did not match it.
            var ParameterSet = ArgumentParser.CheckArgumentSchema(args, ParameterSets);
            if (0 > ParameterSet)
            {
                Console.WriteLine("{0}: Detected generator call with invalid parameter set", "torneTec_EIF_Opcode_Format");
                return null;
            }
            switch (ParameterSet)
            {
                case 0:
                    {//Parameter  Name, Parameter list, ActionGenerate, ActionValidate
                        var Name = (string)args[0];
                        var Parameters = (IList<IObjectBase>)args[1];
                        var ActionGenerate = (string)args[2];
                        var ActionValidate = (string)args[3];

                        // A null result from the kernel generator stops the call before any value
                        // or relation is written.
                        SequenceInfo = iGenKernelSequenceInfo.Generate();
                        if (SequenceInfo == null)
                        {
                            Console.WriteLine("{0}: Error in generating new object", "torneTec_EIF_Opcode_Sequence");
                            return null;
                        }

                        iDatKernelName.SetValue(SequenceInfo, Name);
                        iDatKernelActionGenerate.SetValue(SequenceInfo, ActionGenerate);
                        iDatKernelActionValidate.SetValue(SequenceInfo, ActionValidate);
                        // The relation is written last, after the three strings. It links the
                        // objects in Parameters to the new object through the opcode-parameter
                        // relation.
                        iRelKernelOpcodeParameter.Add( Parameters,SequenceInfo);
                        break;
                    }
                default:
                    return null;
            }
            return SequenceInfo;
        }

        public override IEnumerable<IObjectBase> GenerateMultiple1(int n, IList args)
        {
            List<IObjectBase> retVal = new List<IObjectBase>();
            for (int i = 0; i < n; ++i)
            {
                // Each pass creates a separate object with the same values. A failed pass adds
                // null, so the list length is n for positive n.
                retVal.Add(Generate1(args));
            }
            return retVal;
        }

        public override string ToString()
        {
            return "torneTec_EIF_Opcode_Sequence_Info";
        }

        /// <summary>
        /// There is one entry, so only case 0 of the switch can be selected. Its order fixes
        /// args[0] as the name, args[1] as the parameter list, and args[2] and args[3] as the
        /// generate and validate actions.
        /// </summary>
        private static Type[][] ParameterSets =
            {
                new[] { typeof(string), typeof(IList<IObjectBase>), typeof(string), typeof(string), }, 
            };
    }
}
