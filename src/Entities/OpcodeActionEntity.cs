using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Generator;
using TorneTec.Hbc.Data.Management;
using torneTec.EIF.Tools;

using torneTec.EIF.Datamanager.Opcode.Entities;

namespace torneTec.EIF.Datamanager.Opcode.Entities
{
    /// <summary>
    /// Specific information for opcode action.
    /// </summary>
    [TorneTec.Hbc.Data.Management.PropertySetAttribute("torneTec_EIF_Opcode_Action")]
    public class OpcodeActionEntity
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

        #endregion

        #region constructor, initializer

        /// <summary>
        /// Initialize accessors
        /// </summary>
        private void InitAccessors()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <b>OpcodeActionEntity</b> class.
        /// </summary>
        /// <param name="initInfo">
        /// An object that provides the initialization information of the provider assembly.
        /// </param>
        public OpcodeActionEntity(IInitializationInfo initInfo)
        {
            // Store the kernel and the management reference                
            this.dataKernel = initInfo.BaseAccess;
            // Both references come from initInfo: the management access for services and the
            // kernel access for base data. InitAccessors is empty, so this entity only holds the
            // two references and derives no accessor from them.
            this.dataManagement = initInfo.Access;

            // Init the accessors
            InitAccessors();
        }
        #endregion

        #region public data accessor providers
        #endregion
    }
}
