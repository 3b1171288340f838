/*
 * Builds sub-sequence element-info objects that record a name, a generator string and a list of
 * argument strings. The constructor takes the kernel access from the initialization info.
 * InitAccessors resolves the three data accessors and the kernel generator from its data aspect,
 * and Generate1 depends on them. Generate1 matches args against a single three-item schema,
 * generates a bare object and writes the three values onto it. GenerateMultiple1 calls Generate1 n
 * times with the same args.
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
    [GeneratorAttribute("torneTec_EIF_Opcode_SubSequence_Element_Info")]
    public class SubSequenceElementInfoGenerator : GeneratorBase<IObjectBase>
    {
        private IDataAccessor<string> iDatKernelName;
        private IDataAccessor<string> iDatKernelGenerator;
        private IDataAccessor<IList<string>> iDatKernelArguments;
        
        private IGenerator<IObjectBase> iGenKernelSubSequenceElement;

        private Access dataKernel;
        private Access dataManagement;

        public SubSequenceElementInfoGenerator(IInitializationInfo initInfo)
        {
            dataKernel = initInfo.BaseAccess;
            dataManagement = initInfo.Access;

            // Fills every accessor field; Generate1 dereferences all of them, so this must run
            // first.
            InitAccessors();
        }

        private void InitAccessors()
        {
            iDatKernelName = dataKernel.DataAspect.GetDataAccessor<string>("Name");
            iDatKernelGenerator = dataKernel.DataAspect.GetDataAccessor<string>("Generator");
            iDatKernelArguments = dataKernel.DataAspect.GetDataAccessor<IList<string>>("Arguments");
            
            iGenKernelSubSequenceElement = dataKernel.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Opcode_SubSequence_Element_Info");
        }

        public IObjectBase Generate1(IList args)
        {
            IObjectBase SequenceElementInfo = null;
            // Zero selects the only schema; a negative value means the arguments did not fit it.
            var ParameterSet = ArgumentParser.CheckArgumentSchema(args, ParameterSets);
            if (0 > ParameterSet)
            {
                Console.WriteLine("{0}: Detected generator call with invalid parameter set", "torneTec_EIF_Opcode_SubSequence_Element_Info");
                return null;
            }
            switch (ParameterSet)
            {
                case 0:
                    {//Parameter  Name, Generator, IList<string> arguments
                        var Name = (string)args[0];
                        var Generator = (string)args[1];
                        var Arguments = (IList<string>)args[2];

                        // On a null object the call ends before any value is written, so no partly
                        // filled element is returned.
                        SequenceElementInfo = iGenKernelSubSequenceElement.Generate();
                        if (SequenceElementInfo == null)
                        {
                            Console.WriteLine("{0}: Error in generating new object", "torneTec_EIF_Opcode_Sequence");
                            return null;
                        }

                        iDatKernelName.SetValue(SequenceElementInfo, Name);
                        iDatKernelGenerator.SetValue(SequenceElementInfo, Generator);
                        // All three values go onto the same object in this order. Nothing here
                        // checks Name, Generator or the list for null or emptiness.
                        iDatKernelArguments.SetValue(SequenceElementInfo, Arguments);                        
                        break;
                    }
                default:
                    return null;
            }
            return SequenceElementInfo;
        }

        public override IEnumerable<IObjectBase> GenerateMultiple1(int n, IList args)
        {
            List<IObjectBase> retVal = new List<IObjectBase>();
            for (int i = 0; i < n; ++i)
            {
                // Each pass generates a new object with identical values; a failed pass adds null
                // to the list.
                retVal.Add(Generate1(args));
            }
            return retVal;
        }

        public override string ToString()
        {
            return "torneTec_EIF_Opcode_SubSequence_Element_Info";
        }

        /// <summary>
        /// This is the sole schema, matched by index 0. Its order fixes args[0] as the name,
        /// args[1] as the generator string and args[2] as the argument list.
        /// </summary>
        private static Type[][] ParameterSets =
            {
                new[] { typeof(string), typeof(string),typeof(IList<string>) }, 
            };
    }
}
