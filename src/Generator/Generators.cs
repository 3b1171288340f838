/*
 * Maps four property-set names to factory methods that each build one generator for that set. Each
 * name appears twice, once as a class-level GeneratorAttribute and once on its provider method.
 * Every provider ignores initInfo and passes args straight to the generator constructor.
 */
using System.Collections.Generic;
using System.Collections;

using TorneTec.Hbc.Data.Management;
using TorneTec.Hbc.Data;

using torneTec.EIF.Datamanager.Opcode.Generator;
    
namespace torneTec.EIF.Datamanager.Opcode.Generator
{
    /// <summary>
    /// Collection of all Opcode generators.
    /// </summary>
    [GeneratorAttribute("torneTec_EIF_Opcode")]       
    [GeneratorAttribute("torneTec_EIF_Opcode_Sequence")]
    [GeneratorAttribute("torneTec_EIF_Opcode_Modification")]
    [GeneratorAttribute("torneTec_EIF_Opcode_Action")]
    public class Generators
    {
        /// <summary>
        /// Keep this name identical to the matching class-level GeneratorAttribute.
        /// </summary>
        [GeneratorProviderAttribute("torneTec_EIF_Opcode")]
        public static IGenerator<IObjectBase> Opcode(IInitializationInfo initInfo, IList args)
        {
            // args is forwarded unchecked as the same list instance, null included.
            return new OpcodeGenerator(args);
        }

        [GeneratorProviderAttribute("torneTec_EIF_Opcode_Sequence")]
        public static IGenerator<IObjectBase> OpcodeSequence(IInitializationInfo initInfo, IList args)
        {
            return new OpcodeSequenceGenerator(args);
        }

        [GeneratorProviderAttribute("torneTec_EIF_Opcode_Modification")]
        public static IGenerator<IObjectBase> OpcodeModification(IInitializationInfo initInfo, IList args)
        {
            return new OpcodeModificationGenerator(args);
        }

        [GeneratorProviderAttribute("torneTec_EIF_Opcode_Action")]
        public static IGenerator<IObjectBase> OpcodeAction(IInitializationInfo initInfo, IList args)
        {
            // A new generator is created on every call; none is cached or shared.
            return new OpcodeActionGenerator(args);
        }

    }
}
