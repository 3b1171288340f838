/*
 * Adapts a loose argument list to the typed Generate overloads of
 * Function.OpcodeSequenceGenerator. The constructor builds that helper from the handle and flags
 * containers at args[0] and args[1]. GenerateMultiple1 matches args against ParameterSets and
 * forwards n and the cast arguments to the overload for the matching index. When nothing matches,
 * it writes a console message and returns null; an index the switch lacks throws
 * NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using torneTec.EIF.Datamanager.Opcode.Function;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Generator;
using TorneTec.Hbc.Data.Management;
using torneTec.EIF.Tools;

namespace torneTec.EIF.Datamanager.Opcode.Generator
{
    using Container = torneTec.EIF.Container.Container;
    public class OpcodeSequenceGenerator : GeneratorBase<IObjectBase>
    {
        /// <summary>
        /// Fully qualified so that it names the Function-namespace helper and not this class of the
        /// same name.
        /// </summary>
        private Function.OpcodeSequenceGenerator Generator;

        public OpcodeSequenceGenerator(IList args)
        {
            var Handle = (Container)args[0];
            var Flags = (Container)args[1];
            Generator = new Function.OpcodeSequenceGenerator(Handle, Flags);
        }

        public override IEnumerable<IObjectBase> GenerateMultiple1(int n, IList args)
        {
            var ParameterSet = ArgumentParser.CheckArgumentSchema(args, ParameterSets);
            if (0 > ParameterSet)
            {
                Console.WriteLine("{0}: Detected generator call with invalid parameter set", "torneTec_EIF_Opcode_Sequence");
                return null;
            }
            switch (ParameterSet)
            {
                // An empty List<object> converts to IEnumerable<object>, so case 0 reaches the
                // same overload as case 2 with no elements.
                case 0 : return Generator.Generate(n,(ulong)args[0], (string)args[1] , new List<object>());
                case 1 : return Generator.Generate(n,(ulong)args[0], (string)args[1] , (IEnumerable<IObjectBase>)args[2]); 
                case 2 : return Generator.Generate(n,(ulong)args[0], (string)args[1] , (IEnumerable<object>)args[2]);
                case 3 : return Generator.Generate(n , (string)args[0], (IEnumerable<IObjectBase>)args[1]);
                case 4 : return Generator.Generate(n , (string)args[0], (IEnumerable<object>)args[1]);
                // Schema 5 lists the ulong first, so the object is at args[1] and the two are
                // passed in reverse order.
                case 5 : return Generator.Generate(n , (IObjectBase)args[1] , (ulong)args[0]);
                case 6 : return Generator.Generate(n , (IObjectBase)args[0] , (IEnumerable<IObjectBase>)args[1]);
                case 7 : return Generator.Generate(n , (IObjectBase)args[0] , (IEnumerable<object>)args[1]);
                case 8 : return Generator.Generate(n , (IObjectBase)args[0] , (string)args[1]);
                default :
                    throw new NotSupportedException();
            }
        }

        public override string ToString()
        {
            return "torneTec_EIF_Opcode";
        }

        /// <summary>
        /// Each entry's position is its case number in GenerateMultiple1, so inserting or
        /// reordering entries changes which overload a call reaches.
        /// </summary>
        private static Type[][] ParameterSets =
            {
                new[] {
                    typeof(ulong),//ActionAddress
                    typeof(string),//Name
                },
                new[] { typeof(ulong), typeof(string) , typeof(IEnumerable<IObjectBase>) },
                new[] { typeof(ulong), typeof(string) , typeof(object) },
                new[] { typeof(string), typeof(IEnumerable<IObjectBase>) },
                new[] { typeof(string), typeof(IEnumerable<object>) },
                new[] { typeof(ulong), typeof(IObjectBase) },
                new[] { typeof(IObjectBase), typeof(IEnumerable<IObjectBase>) },
                new[] { typeof(IObjectBase), typeof(IEnumerable<object>) },
                new[] { typeof(IObjectBase), typeof(string) },
            };
    }
}
