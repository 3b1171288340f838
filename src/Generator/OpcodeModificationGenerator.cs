/*
 * Adapts the opcode modification function to the generator interface. The constructor builds the
 * underlying Function.OpcodeModificationGenerator from two Container values. GenerateMultiple1
 * forwards n, a ulong and either two object collections or two single objects to the matching
 * Generate overload.
 */
using System.Collections;
using System.Collections.Generic;
using torneTec.EIF.Datamanager;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Generator;
using torneTec.EIF.Tools;
using TorneTec.Hbc.Data.Management;
using System;
namespace torneTec.EIF.Datamanager.Opcode.Generator
{
    using Container = torneTec.EIF.Container.Container;
    public class OpcodeModificationGenerator : GeneratorBase<IObjectBase>
    {
        private torneTec.EIF.Datamanager.Opcode.Function.OpcodeModificationGenerator Generator;

        /// <summary>
        /// Index 0 takes two collections, index 1 two single objects; both end with a ulong.
        /// </summary>
        private static Type[][] ParameterSets = new Type[][]{
                new Type[] { typeof(IEnumerable<IObjectBase>), typeof(IEnumerable<IObjectBase>), typeof(ulong)},
                new Type[] { typeof(IObjectBase), typeof(IObjectBase), typeof(ulong)}
        };

        public OpcodeModificationGenerator( IList args ) //Container Handle, Container Flags
        {
            // args must hold the two Container values at positions 0 and 1, or the casts throw.
            Container Handle = (Container)args[0];
            Container Flags = (Container)args[1];
            this.Generator = new torneTec.EIF.Datamanager.Opcode.Function.OpcodeModificationGenerator(Handle, Flags);
        }

        public override IEnumerable<IObjectBase> GenerateMultiple1( int n, IList args )
        {
            int setNo = args.CheckArgumentSchema( ParameterSets ); 

            switch(setNo)
            {
                case 0:
                    return Generator.Generate(n, (IEnumerable<IObjectBase>)args[0], (IEnumerable<IObjectBase>)args[1], (ulong)args[2]);
                case 1:
                    return Generator.Generate(n, (IObjectBase)args[0], (IObjectBase)args[1], (ulong)args[2]);
                default:
                    // Any other index, including a negative no-match result, raises
                    // NotSupportedException rather than returning null.
                    throw new NotSupportedException();
            }

        }

        public override string ToString()
        {
            return "torneTec_EIF_Opcode_Modification";
        }

    }
}
