using System.Linq;

using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Generator;
using TorneTec.Hbc.Data.Management;
using torneTec.EIF.Tools;

using torneTec.EIF.Datamanager.Opcode.Entities;

namespace torneTec.EIF.Datamanager.Opcode.Entities
{
    /// <summary>
    /// Specific information for opcode.
    /// </summary>
    [TorneTec.Hbc.Data.Management.PropertySetAttribute("torneTec_EIF_Opcode_Info")]
    public class OpcodeInfoEntity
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
        /// Is Deleted flag of the opcode and its parameters.
        /// </summary>
        private TorneTec.Hbc.Data.IDataAccessor<torneTec.Common.Foundation.FundamentalTypes.Bool3> datIsDeleted = null;

        #endregion

        #region relation accessor

        /// <summary>
        /// Dataobject property set: torneTec_EIF_Opcode_Parameter
        /// </summary>    
        private IRelationAccessor relOpcodeParameter = null;

        #endregion

        #endregion

        #region constructor, initializer

        /// <summary>
        /// Initialize accessors
        /// </summary>
        private void InitAccessors()
        {
            // The same IsDeleted accessor is used for the opcode and for its parameter children.
            datIsDeleted = this.dataKernel.DataAspect.GetDataAccessor<torneTec.Common.Foundation.FundamentalTypes.Bool3>("IsDeleted");
            this.relOpcodeParameter = this.dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Parameter");
        }

        /// <summary>
        /// Initializes a new instance of the <b>OpcodeInfoEntity</b> class.
        /// </summary>
        /// <param name="initInfo">
        /// An object that provides the initialization information of the provider assembly.
        /// </param>
        public OpcodeInfoEntity(IInitializationInfo initInfo)
        {
            // Store the kernel and the management reference                
            this.dataKernel = initInfo.BaseAccess;
            this.dataManagement = initInfo.Access;

            // Init the accessors
            InitAccessors();
        }
        #endregion

        #region public data accessor providers

        /// <summary>
        /// Exposes the stored Bool3 flag as a bool. Setting it to true cascades to the parameter
        /// children.
        /// </summary>
        [DataAccessorProviderAttribute]
        public IDataAccessor<bool> IsDeleted()
        {
            var accessor = new TorneTec.Hbc.Data.Helpers.DataAccessor.FunctorBasedDataAccessor<bool>(this.GetIsDeleted, this.SetIsDeleted);
            return accessor;
        }

        #endregion

        #region get

        private bool GetIsDeleted(TorneTec.Hbc.Data.IObjectBase obj)
        {
            var value = this.datIsDeleted.GetValue(obj);
            // Only IsTrue maps to true. Every other Bool3 value reads as not deleted.
            if (value.IsTrue)
                return true;
            else
                return false;
        }

        #endregion

        #region set

        private IResult SetIsDeleted(TorneTec.Hbc.Data.IObjectBase obj, bool value)
        {
            // Clearing the flag affects this object only. Children that were already marked stay
            // deleted.
            if (value == true)
            {
                // Go through the parameter children and delete them too
                var children = this.relOpcodeParameter.Children(obj).ToList();
                // The children are copied to a list first, so the loop works on a fixed snapshot.
                for (var i = 0; i < children.Count; i++)
                {
                    var result = this.datIsDeleted.SetValue(children[i], torneTec.Common.Foundation.FundamentalTypes.Bool3.True);
                    // On the first failing child, its result is returned and the opcode itself
                    // stays unmarked. Children set before it are not reset.
                    if (result != TorneTec.Hbc.Data.Helpers.Misc.Result.Success)
                        return result;
                }
                // The opcode is marked last, and only after every child succeeded.
                return this.datIsDeleted.SetValue(obj, torneTec.Common.Foundation.FundamentalTypes.Bool3.True);
            }
            else
                return this.datIsDeleted.SetValue(obj, torneTec.Common.Foundation.FundamentalTypes.Bool3.False);

        }

        #endregion
    }
}
