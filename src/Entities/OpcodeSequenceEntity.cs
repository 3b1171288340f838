using System.Collections;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.Common.Foundation.FundamentalTypes;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Management;
using TorneTec.Hbc.Data.Helpers.RelationAccessor;
using TorneTec.Hbc.Data.Helpers.Function;
using torneTec.EIF.Tools;
using DataAccessHelpers = TorneTec.Hbc.Data.Helpers.DataAccessor;

namespace torneTec.EIF.Datamanager.Opcode.Entities
{
    using Container = torneTec.EIF.Container.Container;
    #region PropertySet torneTec_EIF_Opcode_Sequence

    /// <summary>
    /// Provides all functionalities in this package.
    /// </summary>
    [PropertySet("torneTec_EIF_Opcode_Sequence")]
    public class OpcodeSequenceEntity
    {
        /// <summary>Data access to the MEDataKernel. </summary>
        private Access dataKernel;

        /// <summary>Data access to the MEData. </summary>
        private Access dataManagement;

        /// <summary>Handle for creating objects in the MEData. </summary>
        private Container Handle;

        #region Accessors

        /// <summary>
        /// Data interface to read only attribute OpcodeSequence.Name .
        /// </summary>
        private IDataAccessor<string> iDatName;

        /// <summary>
        /// Data interface to changeable attribute OpcodeSequence.Address (value : NO_STRICTCALLSITE) .
        /// </summary>
        private IDataAccessor<ulong> iDatAddress;

        /// <summary>
        /// Data interface to changeable attribute OpcodeSequence.IsCustom (value : NO_STRICTCALLSITE) .
        /// </summary>
        private IDataAccessor<bool> iDatIsCustom;

        /// <summary>
        /// Data interface to changeable attribute OpcodeSequence.Arguments (value : NO_STRICTCALLSITE) .
        /// </summary>
        private IDataAccessor<IList<string>> iDatArguments;

        /// <summary>
        /// Data interface to changeable attribute OpcodeSequence.IsDeleted (value : NO_STRICTCALLSITE) .
        /// </summary>
        private IDataAccessor<Bool3> iDatIsDeleted;

        /// <summary>
        /// Data interface to changeable attribute OpcodeModification.IsDeleted (value : CALLSITE) .
        /// </summary>
        private IDataAccessor<bool> iDatClientIsDeleted;

        #endregion

        #region Access Relations
        /// <summary>
        /// Relation accessor for relation: OpcodeSequence has Info
        /// </summary>
        private IRelationAccessor iRelOpcodeSequenceInfo;

        /// <summary>
        /// Relation accessor for relation: OpcodeSequence has Opcode
        /// </summary>
        private IRelationAccessor iRelClientOpcode;

        /// <summary>
        /// Relation accessor for relation: OpcodeSequence has Info
        /// </summary>
        private IRelationAccessor iRelClientOpcodeSequenceInfo;

        #endregion
        /// <summary>
        /// Same split as the other entities: kernel accessors for stored values, and management
        /// accessors bound to Handle for client relations and the propagated IsDeleted.
        /// </summary>
        private void InitAccessors()
        {

            Handle = new Container("torneTec_EIF_OpcodeSequence", "Handle handling opcode_sequence objects");
            Handle.Add(typeof(Access), dataManagement);
            Handle.Add("DataKernel", typeof(Access), dataKernel);


            // The kernel Name is never read on the sequence itself. Name() always redirects it to
            // the first Info child.
            iDatName = dataKernel.DataAspect.GetDataAccessor<string>("Name");
            iDatAddress = dataKernel.DataAspect.GetDataAccessor<ulong>("Address");
            iDatArguments = dataKernel.DataAspect.GetDataAccessor<IList<string>>("Arguments");
            iDatIsCustom = dataKernel.DataAspect.GetDataAccessor<bool>("IsCustom");
            iDatIsDeleted = dataKernel.DataAspect.GetDataAccessor<Bool3>("IsDeleted");

            iDatClientIsDeleted = dataManagement.DataAspect.GetDataAccessor<bool>("IsDeleted");

            iRelOpcodeSequenceInfo = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Info");
            // The Opcode relation is fetched from the management side with Handle because it is
            // used as the PreDelete relation.
            iRelClientOpcode = dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode", Handle);
            iRelClientOpcodeSequenceInfo = dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Info", Handle);
        }

        /// <summary>
        /// Data Constractor this Propertyset. 
        /// </summary>
        /// <param name="initInfo">iInitializationInfo containing the dataIf for querring relations/attributes.</param>
        public OpcodeSequenceEntity(IInitializationInfo initInfo)
        {
            dataKernel = initInfo.BaseAccess;
            dataManagement = initInfo.Access;

            this.InitAccessors();
        }

        #region Provider

        /// <summary>
        /// Returns a Data Accessor for attribute 'OpcodeSequence.Name'.
        /// </summary>
        /// <param name="args"><value>null</value>.</param>
        /// <returns>Data Accessor for attribute 'OpcodeSequence.Name'.</returns>
        [DataAccessorProvider("Name")]
        public IDataAccessor<string> Name(IList args)
        {
            // First() throws when a sequence has no Info child. The accessor is read-only, so Name
            // can only change on the Info object.
            var dataAccessor = new DataAccessHelpers.RedirectionDataAccessor<string>(iDatName, iObject => iRelOpcodeSequenceInfo.Children(iObject).First()) { SettableFunction = SettableFunctions.ReadOnly };
            return dataAccessor;
        }

        /// <summary>
        /// Returns a Data Accessor for attribute 'OpcodeSequence.Address'.
        /// </summary>
        /// <param name="args"><value>null</value>.</param>
        /// <returns>Data Accessor for attribute 'OpcodeSequence.Address'.</returns>
        [DataAccessorProvider("Address")]
        public IDataAccessor<ulong> Address(IList args)
        {
            // Unlike OpcodeModification.Address, Address, Arguments and IsCustom are passed on
            // writable.
            var dataAccessor = new DataAccessHelpers.DecoratorDataAccessor<ulong>(iDatAddress);
            return dataAccessor;
        }
        /// <summary>
        /// Returns a Data Accessor for attribute 'OpcodeSequence.Arguments'.
        /// </summary>
        /// <param name="args"><value>null</value>.</param>
        /// <returns>Data Accessor for attribute 'OpcodeSequence.Arguments'.</returns>
        [DataAccessorProvider("Arguments")]
        public IDataAccessor<IList<string>> Arguments(IList args)
        {
            var dataAccessor = new DataAccessHelpers.DecoratorDataAccessor<IList<string>>(iDatArguments);
            return dataAccessor;
        }
        /// <summary>
        /// Returns a Data Accessor for attribute 'OpcodeSequence.IsCustom'.
        /// </summary>
        /// <param name="args"><value>null</value>.</param>
        /// <returns>Data Accessor for attribute 'OpcodeSequence.IsCustom'.</returns>
        [DataAccessorProvider("IsCustom")]
        public IDataAccessor<bool> IsCustom(IList args)
        {
            var dataAccessor = new DataAccessHelpers.DecoratorDataAccessor<bool>(iDatIsCustom);
            return dataAccessor;
        }
        /// <summary>
        /// Returns a Data Accessor for attribute 'OpcodeSequence.IsDeleted'.
        /// </summary>
        /// <param name="args"><value>null</value>.</param>
        /// <returns>Data Accessor for attribute 'OpcodeSequence.IsDeleted'.</returns>
        [DataAccessorProvider]
        public IDataAccessor<bool> IsDeleted(IList args)
        {
            // The Bool3 kernel flag and the management-side bool are combined here. Objects
            // reached over the Opcode relation are handed over as PreDelete, so deleting a
            // sequence also concerns its opcodes.
            var dataAccessor = new DataAccessHelpers.DeletePropagationDataAccessor(iDatIsDeleted, iDatClientIsDeleted)
            {
                PreDelete = new CombinedRelationAccessor(new IRelationAccessor[] { iRelClientOpcode })
            };
            return dataAccessor;
        }
        #endregion
    }
    #endregion
}
