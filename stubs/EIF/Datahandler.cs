// Stand-in for the parts of the EIF data handler plug-in that the delete of a modification (OpcodeModificationEntity) calls: the generator
// torneTec_EIF_Datahandler_ACM_Opcode_Sequence. The relation torneTec_EIF_Datahandler_SWModule_Occurrence (an object to its occurrences) and
// the attributes ParentSWModule (an object to its SW module) and Type (of an occurrence) are plain kernel data that the management access
// already answers, so they are not registered; the generator writes them through the same accessors the delete reads them with.
using System;
using System.Collections;
using System.Collections.Generic;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Management;

namespace torneTec.EIF.Datahandler
{
    [Generator(AcmOpcodeSequenceGenerator.Name)]
    public class DatahandlerGenerators
    {
        /// <summary>(handle, swModule, flags): gives a sequence back to the SW module (see AcmOpcodeSequenceGenerator).</summary>
        [GeneratorProvider(AcmOpcodeSequenceGenerator.Name)]
        public static IGenerator<IObjectBase> AcmOpcodeSequence(IInitializationInfo initInfo, IList args)
        {
            return new AcmOpcodeSequenceGenerator(initInfo, args.Count > 1 ? args[1] as IObjectBase : null);
        }
    }

    /// <summary>
    /// Generate(sequence, type) makes the sequence an opcode sequence of the SW module again: it sets the sequence's ParentSWModule to the
    /// module, gives it a new occurrence (torneTec_EIF_Datahandler_SWModule_Occurrence) of that Type, and returns the sequence itself.
    /// Other arguments give null.
    /// </summary>
    internal class AcmOpcodeSequenceGenerator : IGenerator<IObjectBase>
    {
        internal const string Name = "torneTec_EIF_Datahandler_ACM_Opcode_Sequence";
        private const string OccurrenceName = "torneTec_EIF_Datahandler_SWModule_Occurrence";
        private readonly IInitializationInfo initInfo;
        private readonly IObjectBase swModule;

        internal AcmOpcodeSequenceGenerator(IInitializationInfo initInfo, IObjectBase swModule)
        {
            this.initInfo = initInfo;
            this.swModule = swModule;
        }

        public IObjectBase Generate(params object[] args)
        {
            if (args.Length != 2 || !(args[0] is IObjectBase sequence) || (args[1] != null && !(args[1] is string)))
            {
                return null;
            }
            var occurrence = initInfo.BaseAccess.DataAspect.GetGenerator<IObjectBase>(OccurrenceName).Generate();
            initInfo.Access.DataAspect.GetDataAccessor<string>("Type").SetValue(occurrence, (string)args[1]);
            initInfo.Access.DataAspect.GetRelationAccessor(OccurrenceName).Add(occurrence, sequence);
            initInfo.Access.DataAspect.GetDataAccessor<IObjectBase>("ParentSWModule").SetValue(sequence, swModule);
            return sequence;
        }

        public IEnumerable<IObjectBase> GenerateMultiple(int count, params object[] args)
        {
            if (count != 1)
            {
                throw new NotSupportedException(Name + " gives one sequence back at a time");
            }
            return new List<IObjectBase> { Generate(args) };
        }
    }
}
