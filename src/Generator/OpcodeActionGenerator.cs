/*
 * Creates Action objects and stores a name on each. The constructor resolves a kernel generator
 * and a string accessor named "Action", taking each from the handle container first and from the
 * data kernel's data aspect otherwise. Generate1 checks the arguments against ParameterSets,
 * generates a bare object and writes the string onto it. GenerateMultiple1 repeats that n times.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Generator;
using torneTec.EIF.Tools;

namespace torneTec.EIF.Datamanager.Opcode.Generator
{
    using Container = torneTec.EIF.Container.Container;
    public class OpcodeActionGenerator : GeneratorBase<IObjectBase>
    {
        private IDataAccessor<string> iDatAction;       
        private IGenerator<IObjectBase> iGenKernelAction;
        private TorneTec.Hbc.Data.Access dataKernel;

        public OpcodeActionGenerator(IList args)
        {
            // args must hold the handle container at index 0 and the flags container at index 1;
            // other types make these casts throw InvalidCastException.
            Container Handle = (Container)args[0];
            Container Flags = (Container)args[1];
            Initialize(Handle, Flags);
        }

        private void Initialize(Container Handle, Container Flags)
        {
            dataKernel = Handle.Get<Access>("DataKernel");
            // When the handle yields null, the accessor comes from the data kernel, so a container
            // entry overrides the kernel's own accessor.
            iDatAction = Handle.Get<IDataAccessor<String>>("Action") ??
                         dataKernel.DataAspect.GetDataAccessor<String>("Action");

            iGenKernelAction = Handle.Get<IGenerator<IObjectBase>>("torneTec_EIF_Opcode_Action") ??
                               dataKernel.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Opcode_Action");
        }

        public IObjectBase Generate1(IList args)
        {
            IObjectBase Action = null;
            // The result indexes ParameterSets; a negative value means no schema matched, and the
            // call ends with null.
            var ParameterSet = ArgumentParser.CheckArgumentSchema(args, ParameterSets);
            if (0 > ParameterSet)
            {
                Console.WriteLine("{0}: Detected generator call with invalid parameter set", "torneTec_EIF_Opcode_Action");
                return null;
            }
            switch (ParameterSet)
            {
                case 0:
                    {//Parameter Action
                        var name = (string)args[0];

                        Action = iGenKernelAction.Generate();
                        if (Action == null)
                        {
                            Console.WriteLine("{0}: Error in generating new object", "torneTec_EIF_Opcode_Action");
                            return null;
                        }

                        // The name is written only after generation succeeded; a null object
                        // already returned above.
                        iDatAction.SetValue(Action, name);                        
                        break;
                    }
                default:
                    return null;
            }
            return Action;
        }

        public override IEnumerable<IObjectBase> GenerateMultiple1(int n, IList args)
        {
            List<IObjectBase> retVal = new List<IObjectBase>();
            for (int i = 0; i < n; ++i)
            {
                // The same args are checked again on each pass, and a failed pass adds a null
                // entry, so the list holds n items for positive n and is empty otherwise.
                retVal.Add(Generate1(args));
            }
            return retVal;
        }

        public override string ToString()
        {
            return "torneTec_EIF_Opcode_Action";
        }

        private static Type[][] ParameterSets =
            {
                new[] {
                    typeof(string),//Action
                },
            };
    }
}
