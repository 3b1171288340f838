using System;
using System.Collections.Generic;
using System.Collections;

using TorneTec.Hbc.Data.Management;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Generator;
using torneTec.EIF.Tools;

namespace torneTec.EIF.Datamanager.Opcode.Generator
{
    /// <summary>
    /// Generator for dataobjects of property set <b>OpcodeParameter</b>.
    /// </summary>
    [GeneratorAttribute("torneTec_EIF_Opcode_Parameter")]
    public class ParameterGenerator : GeneratorBase<IObjectBase>
    {
        #region types

        #endregion

        #region variables

        /// <summary>
        /// The data kernel (base access).
        /// </summary>   
        private TorneTec.Hbc.Data.Access dataKernel = null;

        /// <summary>
        /// The data management (service access).
        /// </summary>
        /// /// <remarks>
        /// Do not rename - no change of code.
        /// </remarks>  
        private TorneTec.Hbc.Data.Access dataManagement = null;

        #region data accessor

        /// <summary>
        /// The accessor for data Name.
        /// </summary>           
        private IDataAccessor<string> iDatKernelName = null;

        /// <summary>
        /// The accessor for data Type.
        /// </summary>           
        private IDataAccessor<string> iDatKernelType = null;
        
        #endregion data accessor        

        #region functional accessor

        /// <summary>
        /// The kernel generator for <b>torneTec_EIF_Opcode_Parameter</b> objects.
        /// </summary>
        private IGenerator<IObjectBase> iGenKernelParameter = null;

        #endregion

        #region parameter sets

        /// <summary>
        /// The argument set.
        /// </summary>
        private static Type[][] ParameterSets = new Type[][] 
            { 
                new Type[] { typeof(string), typeof(string) }
            };
                
        #endregion

        #endregion
        #region constructor, initializer

        /// <summary>
        /// Initializes a new instance of the <b>ParameterGenerator</b> class.
        /// </summary>
        /// <param name="initInfo">
        /// An object that provides the initialization information of the provider assembly.
        /// </param>
        public ParameterGenerator(IInitializationInfo initInfo)
        {
            // Store the kernel and the management reference                
            this.dataKernel = initInfo.BaseAccess;
            // Stored but not read anywhere in this file.
            this.dataManagement = initInfo.Access;

            // Init the accessors
            InitAccessors();
        }
                        
        /// <summary>
        /// Initialize accessors.
        /// </summary>
        private void InitAccessors()
        {
            this.iDatKernelName = this.dataKernel.DataAspect.GetDataAccessor<string>("Name");
            this.iDatKernelType = this.dataKernel.DataAspect.GetDataAccessor<string>("Type");           
            // The kernel generator is looked up under the same name this class is registered with.
            this.iGenKernelParameter = this.dataKernel.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Opcode_Parameter");

        }        
        #endregion constructor 

        #region single generate

        #region Name, Type
        /// <summary>
        /// Creates objects with the given parameters.
        /// </summary>
        /// <param name="args">
        /// The argument list must contain:
        ///     <list type="">
        ///         <item>string: The name of the parameter</item>  
        ///         <item>string: Data type name of the parameter (e.g. bool, sbyte, sword, slong, 
        ///             dword, dlong, single, double, string)</item>  
        ///     </list>
        ///     No optional parameter.
        /// </param>
        public IObjectBase Generate1(IList args)
        {
            IObjectBase obj = null;

            #region check parameter
            // Only index 0 exists; a negative value logs and returns null, and any other index
            // returns null in the switch default.
            int argsListId = ArgumentParser.CheckArgumentSchema(args, ParameterSets);
            if (argsListId < 0)
            {
                System.Console.WriteLine("{0}: Detected generator call with invalid parameter set", ToString());

                return null;
            }

            string name = null;
            string type = null;

            switch (argsListId)
            {
                case 0:
                    // Name and type parameter set
                    name = (string)args[0];
                    // The type string is stored unchanged; nothing here checks it against the type
                    // names listed above.
                    type = (string)args[1];

                    break;

                default:
                    return null;
            }
            #endregion check parameter

            #region create object
            // create the entity
            obj = this.iGenKernelParameter.Generate();

            // check the generated object
            if (obj == null)
            {
                // Callers must check for null, since no exception is raised.
                System.Console.WriteLine("{0}: Error in generating new object", ToString());
                return null;
            }

            // set properties          
            this.iDatKernelName.SetValue(obj, name);
            // Both values are written only after the object exists, so a failed creation leaves
            // nothing half set.
            this.iDatKernelType.SetValue(obj, type);

            #endregion  create object

            return obj;
        }
        #endregion 

        #endregion

        #region multiple generate

        #region Name, Type
        /// <summary>
        /// Creates multiple objects with the given parameters.
        /// </summary>
        /// <param name="n">The number of instances.</param>
        /// <param name="args">
        /// The argument list must contain:
        ///     <list type="">
        ///         <item>string: The name of the parameter</item>  
        ///         <item>string: Data type name of the parameter (e.g. bool, sbyte, sword, slong, 
        ///             dword, dlong, single, double, string)</item>  
        ///     </list>
        ///     No optional parameter.
        /// </param>
        public override IEnumerable<IObjectBase> GenerateMultiple1(int n, IList args)
        {
            List<IObjectBase> retList = new List<IObjectBase>();

            // Always yields n entries for a positive n, with null entries where Generate1 failed.
            // Zero or a negative n gives an empty list.
            for (int i = 0; i < n; i++)
            {
                retList.Add(this.Generate1(args));
            }

            return retList;
        }
        #endregion
        #endregion

        #region overrides

        public override string ToString()
        {
            return "torneTec_EIF_Opcode_Parameter";
        }
        #endregion
    }
}
