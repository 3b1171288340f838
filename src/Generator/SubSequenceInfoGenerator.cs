using System;
using System.Collections.Generic;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Generator;
using TorneTec.Hbc.Data.Management;

namespace torneTec.EIF.Datamanager.Opcode.Generator
{
    /// <summary>
    /// Generator for the SubSequenceInfo. It will create a new instance.
    /// No actions will be loaded there.
    /// </summary>
    [GeneratorAttribute("torneTec_EIF_Opcode_SubSequence_Info")]
    public class SubSequenceInfoGenerator : GeneratorBase<IObjectBase>
    {
        #region private field declaration

        /// <summary>
        /// Access object for the kernel data in developer toolenvironments and runtimes TargetDesk (New and Commander)
        /// </summary>
        private Access dataKernel;
        /// <summary>
        /// Access object for the management data in developer toolenvironments and runtimes TargetDesk (New and Commander)
        /// </summary>
        private Access dataManagement;

        /// <summary>
        /// Accessor to the actiongenerate reference
        /// </summary>
        private IDataAccessor<string> iDatKernelActionGenerate;
        /// <summary>
        /// Generator for SubSequenceInfo
        /// </summary>
        private IGenerator<IObjectBase> iGenKernelSubSequence;

        /// <summary>
        /// Static array for all parameter sets for the Generator
        /// </summary>
        private static Type[][] ParameterSets = new Type[][]
        {
            new Type[] {typeof(string)}
        };
        #endregion


        #region CTor/Init

        /// <summary>
        /// Initializes a new instance of the <see cref="SubSequenceInfoGenerator"/> class.
        /// </summary>
        /// <param name="initInfo">The initialization info.</param>
        public SubSequenceInfoGenerator(IInitializationInfo initInfo)
        {
            this.dataKernel = initInfo.BaseAccess;
            this.dataManagement = initInfo.Access;
            InitAccessors();
        }

        /// <summary>
        /// Initializes the acccesors.
        /// </summary>
        private void InitAccessors()
        {
            //ActionGenerate
            iDatKernelActionGenerate = dataKernel.DataAspect.GetDataAccessor<string>("ActionGenerate");
            //SubSequence Info
            iGenKernelSubSequence = dataKernel.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Opcode_SubSequence_Info");
        }
        #endregion

        #region IGenerator<IObjectBase> Members

        /// <summary>
        /// Generates the specified args.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns></returns>
        public IObjectBase Generate1(System.Collections.IList args)
        {
            IObjectBase generationResult = null;
            // The returned index selects the matching entry of ParameterSets, and a negative value
            // means no set matched. The only set is a single string.
            int paramSetIndex = Tools.ArgumentParser.CheckArgumentSchema(args, ParameterSets);
            if (paramSetIndex < 0)
            {
                Console.WriteLine("{0}: Detected generator call with invalid parameter set", "torneTec_EIF_Opcode_Format");
                return null;
            }
            else
            {
                string actionGen = null;
                switch (paramSetIndex)
                {
                    case 0:
                        actionGen = (string)args[0];
                        break;
                    // This branch is reached only if ParameterSets gains a set that has no case
                    // here.
                    default:
                        return null;
                }

                //Create Sequence
                generationResult = iGenKernelSubSequence.Generate();
                // The kernel generator may return null. In that case ActionGenerate is never
                // written and the caller gets null.
                if (generationResult == null)
                {
                    Console.WriteLine("{0}: Error in generating new object", "torneTec_EIF_Opcode_Sequence");
                    return null;
                }
                // The string from the arguments is stored as the ActionGenerate value of the new
                // object.
                iDatKernelActionGenerate.SetValue(generationResult, actionGen);
                return generationResult;
            }
        }

        /// <summary>
        /// Generates the multiple.
        /// </summary>
        /// <param name="n">The n.</param>
        /// <param name="args">The args.</param>
        /// <returns></returns>
        public override IEnumerable<IObjectBase> GenerateMultiple1(int n, System.Collections.IList args)
        {
            List<IObjectBase> generationResult = new List<IObjectBase>();
            // Zero or a negative n gives an empty list.
            for (int i = 0; i < n; i++)
            {
                // A failed generation adds null rather than being skipped, so for n of zero or
                // more the list always holds exactly n entries, e.g. n = 3 with one failure gives
                // three items, one of them null. The same args list is reused for every call.
                generationResult.Add(Generate1(args));
            }
            return generationResult;
        }

        #endregion

        public override string ToString()
        {
            // This matches the name given in the GeneratorAttribute.
            return "torneTec_EIF_Opcode_SubSequence_Info";
        }
    }
}
