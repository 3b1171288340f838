/*
 * Builds opcode format objects from a fixed list of five argument values. The constructor resolves
 * typed accessors for Name, Mask, Size, ActionPrepare and ActionGenerate, and a kernel generator,
 * all from the base access, so they must be available before any call. Generate1 checks the
 * arguments against the one schema, asks the kernel generator for a blank object and writes the
 * five values onto it through the accessors. GenerateMultiple1 repeats that n times with the same
 * arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Management;
using torneTec.EIF.Tools;
using TorneTec.Hbc.Data.Helpers.Generator;

namespace torneTec.EIF.Datamanager.Opcode.Generator
{
    [Generator("torneTec_EIF_Opcode_Format")]
    public class FormatGenerator : GeneratorBase<IObjectBase>
    {
        /// <summary>
        /// Base access, the source of every accessor and of the kernel generator used below.
        /// </summary>
        private Access dataKernel;
        private Access dataManagement;

        private IDataAccessor<string> iDatKernelName;
        private IDataAccessor<IList<byte>> iDatKernelMask;
        private IDataAccessor<byte> iDatKernelSize;
        private IDataAccessor<string> iDatKernelActionPrepare;

        private IDataAccessor<string> iDatKernelActionGenerate;

        private IGenerator<IObjectBase> iGenKernelFormat;

        public FormatGenerator(IInitializationInfo initInfo)
        {
            dataKernel = initInfo.BaseAccess;
            dataManagement = initInfo.Access;

            // Accessors are resolved once here and reused for every object generated afterwards.
            InitAccessors();
        }

        private void InitAccessors()
        {
            iDatKernelName = dataKernel.DataAspect.GetDataAccessor<string>("Name");
            iDatKernelMask = dataKernel.DataAspect.GetDataAccessor<IList<byte>>("Mask");
            iDatKernelSize = dataKernel.DataAspect.GetDataAccessor<byte>("Size");
            iDatKernelActionPrepare = dataKernel.DataAspect.GetDataAccessor<string>("ActionPrepare");
            
            iDatKernelActionGenerate = dataKernel.DataAspect.GetDataAccessor<string>("ActionGenerate");

            
            // Kernel-level generator that supplies the empty object which Generate1 then fills in.
            iGenKernelFormat = dataKernel.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Opcode_Format");
        }

        /// <summary>
        /// One schema only, in argument order: name, mask, size, prepare action, generate action;
        /// its index 0 is the only case Generate1 accepts.
        /// </summary>
        private static Type[][] ParameterSets = new Type[][]{
                new Type[]{ typeof(string), typeof(IList<byte>), typeof(byte), typeof(string), typeof(string)}
            };

        public IObjectBase Generate1(IList args)
        {
            IObjectBase newObject = null;

            // A negative index means args matched no schema in ParameterSets.
            int setNo = args.CheckArgumentSchema(ParameterSets);

            if (setNo < 0)
            {
                Console.WriteLine("{0}: Detected generator call with invalid parameter set", ToString());
                return null;
            }

            string newName = null;
            IList<byte> newMask = null;
            byte newSize = 0;
            string newActionPrepare = null;


            string newActionGenerate = null;

            switch (setNo)
            {
                case 0:
                    newName = (string)args[0];
                    newMask = (IList<byte>)args[1];
                    newSize = (byte)args[2];
                    newActionPrepare = (string)args[3];
                    newActionGenerate = (string)args[4];
                    break;
                default:
                    return null;
            }

            // The object is created before any value is set, so if creation fails no accessor is
            // touched and null is returned.
            newObject = iGenKernelFormat.Generate();

            if (newObject == null)
            {
                Console.WriteLine("{0}: Error in generating new object", ToString());
                return null;
            }

            iDatKernelName.SetValue(newObject, newName);
            iDatKernelMask.SetValue(newObject, newMask);
            iDatKernelSize.SetValue(newObject, newSize);
            iDatKernelActionPrepare.SetValue(newObject, newActionPrepare);

            iDatKernelActionGenerate.SetValue(newObject, newActionGenerate);

            return newObject;
        }

        public override IEnumerable<IObjectBase> GenerateMultiple1(int n, IList args)
        {
            List<IObjectBase> newObjectList = new List<IObjectBase>();
            // Each Generate1 result is added unchanged, so rejected arguments give n null entries;
            // n of zero or less returns an empty list.
            for (int i = 0; i < n; i++)
            {
                newObjectList.Add(Generate1(args));
            }
            return newObjectList;
        }



        public override string ToString()
        {
            // Also serves as the prefix of the console error messages in Generate1.
            return "torneTec_EIF_Opcode_Format";
        }
    }
}
