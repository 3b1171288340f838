using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.Common.Foundation.FundamentalTypes;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Function;
using TorneTec.Hbc.Data.Helpers.Misc;
using TorneTec.Hbc.Data.Management;
using torneTec.EIF.Tools;
using DataAccessHelpers = TorneTec.Hbc.Data.Helpers.DataAccessor;

namespace torneTec.EIF.Datamanager.Opcode.Entities
{
    using Container = torneTec.EIF.Container.Container;
    #region PropertySet torneTec_EIF_Opcode_Modification

    /// <summary>
    /// Provides all functionalities in this package.
    /// </summary>
    [PropertySet("torneTec_EIF_Opcode_Modification")]
    public class OpcodeModificationEntity
    {
        /// <summary>Data access to the MEDataKernel. </summary>
        private Access dataKernel;

        /// <summary>Data access to the MEData. </summary>
        private Access dataManagement;

        /// <summary>Handle for creating objects in the MEData. </summary>
        private Container Handle;

        /// <summary> Flags that can be hand over to the create function.</summary>
        private Container Flags;

        #region Accessors

        /// <summary>
        /// Data interface to changeable attribute OpcodeModification.Address (value : NO_STRICTCALLSITE) .
        /// </summary>
        private IDataAccessor<ulong> iDatAddress;

        /// <summary>
        /// Data interface to changeable attribute OpcodeModification.Length (value : NO_STRICTCALLSITE) .
        /// </summary>
        private IDataAccessor<ulong> iDatLength;

        /// <summary>
        /// Data interface to read only attribute OpcodeModification.IsDeleted .
        /// </summary>
        private IDataAccessor<Bool3> iDatIsDeleted;

        /// <summary>
        /// Data interface to changeable attribute OpcodeSequence.IsDeleted (value : NO_STRICTCALLSITE) .
        /// </summary>
        private IDataAccessor<bool> iDatClientIsDeleted;

        /// <summary>
        /// Data interface to changeable attribute OpcodeSequence.Type (value : NO_STRICTCALLSITE) .
        /// </summary>
        private IDataAccessor<string> iDatClientType;

        /// <summary>
        /// Data interface to changeable attribute OpcodeSequence.ParentSWModule (value : NO_STRICTCALLSITE,UNDERLYING_PROPERTYSET torneTec_EIF_Datahandler_SWModule) .
        /// </summary>
        private IDataAccessor<IObjectBase> iDatClientParentSWModule;

        #endregion

        #region Access Relations
        /// <summary>
        /// Relation accessor for relation: OpcodeModification has OpcodeSequence_Hook_PreInverse
        /// </summary>
        private IRelationAccessor iRelOpcodeSequenceHookPreInverse;

        /// <summary>
        /// Relation accessor for relation: OpcodeModification has OpcodeSequence_Hook_PostInverse
        /// </summary>
        private IRelationAccessor iRelOpcodeSequenceHookPostInverse;

        /// <summary>
        /// Relation accessor for relation: OpcodeModification has OpcodeSequenceInverse
        /// </summary>
        private IRelationAccessor iRelOpcodeSequenceInverse;

        /// <summary>
        /// Relation accessor for relation: OpcodeModification has OpcodeModificationInverse
        /// </summary>
        private IRelationAccessor iRelOpcodeModificationInverse;

        /// <summary>
        /// Relation accessor for relation: OpcodeModification has Occurrence
        /// </summary>
        private IRelationAccessor iRelClientOccurrence;

        /// <summary>
        /// Relation accessor for relation: OpcodeModification has OpcodeSequence
        /// </summary>
        private IRelationAccessor iRelClientOpcodeSequence;

        /// <summary>
        /// Relation accessor for relation: OpcodeModification has OpcodeSequence_Entry
        /// </summary>
        private IRelationAccessor iRelOpcodeSequenceEntry;

        /// <summary>
        /// Relation accessor for relation: OpcodeModification has OpcodeSequence_Hook_Pre
        /// </summary>
        private IRelationAccessor iRelOpcodeSequenceHookPre;

        /// <summary>
        /// Relation accessor for relation: OpcodeModification has OpcodeSequence_Execute
        /// </summary>
        private IRelationAccessor iRelOpcodeSequenceExecute;

        /// <summary>
        /// Relation accessor for relation: OpcodeModification has OpcodeSequence_Hook_Post
        /// </summary>
        private IRelationAccessor iRelOpcodeSequenceHookPost;

        /// <summary>
        /// Relation accessor for relation: OpcodeModification has OpcodeSequence_Exit
        /// </summary>
        private IRelationAccessor iRelOpcodeSequenceExit;

        /// <summary>
        /// Relation accessor for relation: OpcodeModification has OpcodeSequence_Replaced
        /// </summary>
        private IRelationAccessor iRelOpcodeSequenceReplaced;

        /// <summary>
        /// Relation accessor for relation: OpcodeModification has OpcodeModification_Pre
        /// </summary>
        private IRelationAccessor iRelOpcodeModificationPre;

        /// <summary>
        /// Relation accessor for relation: OpcodeModification has OpcodeModification_Post
        /// </summary>
        private IRelationAccessor iRelOpcodeModificationPost;

        /// <summary>
        /// Relation accessor for relation: OpcodeModification has OpcodeSequence_Info
        /// </summary>
        private IRelationAccessor iRelOpcodeSequenceInfo;

        #endregion
        /// <summary>
        /// Builds every accessor once per instance. Kernel accessors (from dataKernel) read and
        /// write the stored values directly. The Client accessors come from dataManagement and use
        /// Handle. Flags stays empty and is only passed to the generator in SetIsDeleted.
        /// </summary>
        private void InitAccessors()
        {
            Flags = new Container("Flags", "");

            // Handle carries both accesses, with the kernel one under the key "DataKernel". It is
            // passed to every management-side relation accessor and to the generator.
            Handle = new Container("torneTec_EIF_OpcodeModification", "Handle handling opcode_modification objects");
            Handle.Add(typeof(Access), dataManagement);
            Handle.Add("DataKernel", typeof(Access), dataKernel);

            iDatAddress = dataKernel.DataAspect.GetDataAccessor<ulong>("Address");
            iDatLength = dataKernel.DataAspect.GetDataAccessor<ulong>("Length");
            iDatIsDeleted = dataKernel.DataAspect.GetDataAccessor<Bool3>("IsDeleted");

            iDatClientIsDeleted = dataManagement.DataAspect.GetDataAccessor<bool>("IsDeleted");
            iDatClientType = dataManagement.DataAspect.GetDataAccessor<string>("Type");
            iDatClientParentSWModule = dataManagement.DataAspect.GetDataAccessor<IObjectBase>("ParentSWModule");

            iRelOpcodeSequenceHookPreInverse = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_PreInverse");
            iRelOpcodeSequenceHookPostInverse = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_PostInverse");
            iRelOpcodeSequenceInverse = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_SequenceInverse");
            iRelOpcodeModificationInverse = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_ModificationInverse");
            iRelClientOccurrence = dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_SWModule_Occurrence", Handle);
            iRelClientOpcodeSequence = dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence", Handle);
            iRelOpcodeSequenceEntry = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Entry");
            iRelOpcodeSequenceHookPre = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_Pre");
            iRelOpcodeSequenceExecute = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Execute");
            iRelOpcodeSequenceHookPost = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_Post");
            iRelOpcodeSequenceExit = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Exit");
            iRelOpcodeSequenceReplaced = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Replaced");
            iRelOpcodeModificationPre = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification_Pre");
            iRelOpcodeModificationPost = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification_Post");
            iRelOpcodeSequenceInfo = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Info");
        }

        /// <summary>
        /// Data Constractor this Propertyset. 
        /// </summary>
        /// <param name="initInfo">iInitializationInfo containing the dataIf for querring relations/attributes.</param>
        public OpcodeModificationEntity(IInitializationInfo initInfo)
        {
            // BaseAccess is the kernel side and Access the management side; both must be set
            // before InitAccessors runs.
            dataKernel = initInfo.BaseAccess;
            dataManagement = initInfo.Access;

            this.InitAccessors();
        }

        #region Provider

        /// <summary>
        /// Returns a Data Accessor for attribute 'OpcodeModification.Address'.
        /// </summary>
        /// <param name="args"><value>null</value>.</param>
        /// <returns>Data Accessor for attribute 'OpcodeModification.Address'.</returns>
        [DataAccessorProvider("Address")]
        public IDataAccessor<ulong> Address(IList args)
        {
            // Address and Length are exposed read-only here. The kernel accessor can still write
            // them, as SetIsDeleted does when it resets an address to 0.
            var dataAccessor = new DataAccessHelpers.SimpleDecoratorDataAccessor<ulong>(iDatAddress) { SettableFunction = SettableFunctions.ReadOnly };
            return dataAccessor;
        }

        /// <summary>
        /// Returns a Data Accessor for attribute 'OpcodeModification.Length'.
        /// </summary>
        /// <param name="args"><value>null</value>.</param>
        /// <returns>Data Accessor for attribute 'OpcodeModification.Length'.</returns>
        [DataAccessorProvider("Length")]
        public IDataAccessor<ulong> Length(IList args)
        {
            var dataAccessor = new DataAccessHelpers.SimpleDecoratorDataAccessor<ulong>(iDatLength) { SettableFunction = SettableFunctions.ReadOnly };
            return dataAccessor;
        }
        /// <summary>
        /// Returns a Data Accessor for attribute 'OpcodeModification.IsDeleted'.
        /// </summary>
        /// <param name="args"><value>null</value>.</param>
        /// <returns>Data Accessor for attribute 'OpcodeModification.IsDeleted'.</returns>
        [DataAccessorProvider]
        public IDataAccessor<bool> IsDeleted(IList args)
        {
            var dataAccessor = new DataAccessHelpers.FunctorBasedDataAccessor<bool>(GetIsDeleted, SetIsDeleted);
            return dataAccessor;
        }

        /// <summary>
        /// Method to get the value of IsDeleted, overrides default implementation. 
        /// </summary>
        /// <param name="obj">Current predicate object instance ('this').</param>
        /// <returns>The returned value of IsDeleted.</returns>
        private bool GetIsDeleted(IObjectBase obj)
        {
            // Only a Bool3 that IsTrue reads as deleted; every other state reads as false.
            if (iDatIsDeleted.GetValue(obj).IsTrue)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Method to set the value of IsDeleted, overrides default implementation. 
        /// </summary>
        /// <param name="obj">Current predicate object instance ('this').</param>
        /// <param name="value">Value that is tried to set on IsDeleted.</param>
        /// <returns>Result of set (sucsess, no rights, ...).</returns>
        private IResult SetIsDeleted(IObjectBase obj, bool value)
        {
            // Deleting runs in three steps: restore or hide what the modification touched, mark
            // all attached sequences and nested modifications deleted, and only then set this
            // object's own kernel flag. The method returns the result of that final kernel write;
            // the results of the child writes are not checked.
            if (value)
            {
                //OpcodeSequence_Replaced
                var originalSeq = iRelOpcodeSequenceReplaced.Children(obj).FirstOrDefault();
                if (originalSeq != null)
                {
                    IObjectBase parent = null;

                    //Hook_Post or Hook_Pre
                    var previousState = iRelOpcodeSequenceHookPostInverse.Children(originalSeq).FirstOrDefault() ??
                        iRelOpcodeSequenceHookPreInverse.Children(originalSeq).FirstOrDefault();

                    // Hook_Post is looked up before Hook_Pre. If the replaced sequence sits in
                    // neither, the method returns Error before anything has been written, so this
                    // failure leaves the data unchanged.
                    if (previousState == null)
                    {
                        return Result.Error;
                    }

                    // The parent of the client OpcodeSequence, reached via SequenceInverse,
                    // decides under which SWModule the original is generated again.
                    var obsoleteSequence = iRelClientOpcodeSequence.Children(obj).FirstOrDefault();
                    if (obsoleteSequence != null)
                    {
                        parent = iRelOpcodeSequenceInverse.Children(obsoleteSequence).FirstOrDefault();
                    }

                    // Without a parent nothing is regenerated, but the delete still continues and
                    // the modification is still marked deleted below.
                    if (parent != null)
                    {
                        //SWModule Occurrence
                        var oldOccur = iRelClientOccurrence.Children(parent).FirstOrDefault();
                        var swModule = iDatClientParentSWModule.GetValue(parent);

                        // The generator is bound to the parent's SWModule, the shared Handle and
                        // the empty Flags.
                        var genSwModOccur = dataManagement.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Datahandler_ACM_Opcode_Sequence", Handle, swModule, Flags);

                        // The type of the parent's existing occurrence is passed on. From here on
                        // originalSeq refers to the generator's result, not to the object found
                        // through Replaced.
                        originalSeq = genSwModOccur.Generate(originalSeq, iDatClientType.GetValue(oldOccur));

                        // fill dependencies
                        iRelOpcodeSequenceReplaced.Remove(originalSeq, obj);
                        // reset address
                        iDatAddress.SetValue(obsoleteSequence, 0);
                    }
                }
                else
                {
                    //hide history
                    foreach (var item in iRelOpcodeSequenceExecute.Children(obj).ToList())
                    {
                        var opcSeqInfo = iRelOpcodeSequenceInfo.Children(item).ToList();
                        // An info object is hidden along with its sequence only when the sequence
                        // has exactly one info and that info is referenced by exactly one
                        // sequence. Shared infos stay visible.
                        if (1 == opcSeqInfo.Count && 1 == iRelOpcodeSequenceInfo.InverseRelation.Children(opcSeqInfo[0]).Count())
                        {
                            iDatClientIsDeleted.SetValue(opcSeqInfo[0], true);
                        }
                        iDatClientIsDeleted.SetValue(item, true);
                    }
                    var history = iRelOpcodeSequenceReplaced.Children(obj).ToList();
                    for (int i = 0; i < history.Count; i++)
                    {
                        iDatClientIsDeleted.SetValue(history[i], true);
                    }
                }

                // This runs after either branch. Every Entry, Hook_Pre, Hook_Post and Exit
                // sequence and every Pre/Post modification is marked deleted through the
                // management-side IsDeleted, not the kernel flag, so each child goes through its
                // own delete handling. ToList takes a snapshot first, so these writes cannot
                // disturb the enumeration.
                var children = iRelOpcodeSequenceEntry.Children(obj).ToList();
                for (int i = 0; i < children.Count; i++)
                {
                    iDatClientIsDeleted.SetValue(children[i], true);
                }
                children = iRelOpcodeSequenceHookPre.Children(obj).ToList();
                for (int i = 0; i < children.Count; i++)
                {
                    iDatClientIsDeleted.SetValue(children[i], true);
                }
                children = iRelOpcodeSequenceHookPost.Children(obj).ToList();
                for (int i = 0; i < children.Count; i++)
                {
                    iDatClientIsDeleted.SetValue(children[i], true);
                }
                children = iRelOpcodeSequenceExit.Children(obj).ToList();
                for (int i = 0; i < children.Count; i++)
                {
                    iDatClientIsDeleted.SetValue(children[i], true);
                }

                children = iRelOpcodeModificationPre.Children(obj).ToList();
                for (int i = 0; i < children.Count; i++)
                {
                    iDatClientIsDeleted.SetValue(children[i], true);
                }
                children = iRelOpcodeModificationPost.Children(obj).ToList();
                for (int i = 0; i < children.Count; i++)
                {
                    iDatClientIsDeleted.SetValue(children[i], true);
                }
                // The kernel flag is written last, so GetIsDeleted reports true only after all
                // children have been processed.
                return iDatIsDeleted.SetValue(obj, Bool3.True);
            }
            else
            {
                // Undeleting only clears this object's flag. Children marked deleted above and any
                // regenerated sequence stay as they are.
                return iDatIsDeleted.SetValue(obj, Bool3.False);
            }
        }

        #endregion
    }
    #endregion
}
