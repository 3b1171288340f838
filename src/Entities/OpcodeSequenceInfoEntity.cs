/*
 * Exposes stored opcode-sequence objects through computed, read-only data accessors. The
 * constructor takes two Access objects from the initialization info and immediately calls
 * InitAccessors, which fills a Container and every accessor field; each provider method and its
 * getter closure reads those fields, so this setup must finish before any provider is used.
 * Parameter and ParameterType walk the parameter relation's children and project each child's name
 * or type string into a list. ActionGenerate and ActionValidate wrap kernel accessors without
 * allowing writes. IsDeleted pairs the three-state kernel delete flag with the client's bool flag,
 * and its setter also marks parameter children deleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data.Management;
using TorneTec.Hbc.Data.Helpers.Function;
using TorneTec.Hbc.Data;
using torneTec.EIF.Dataobject.Definitions.Opcode;
using torneTec.EIF.Tools;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.Common.Foundation.FundamentalTypes;

namespace torneTec.EIF.Datamanager.Opcode.Entities
{
    [PropertySet("torneTec_EIF_Opcode_Sequence_Info")]
    public class OpcodeSequenceInfoEntity
    {
        #region Access propertie
        /// <summary>
        /// Set from initInfo.BaseAccess; supplies Name, Type, both action strings, the Bool3
        /// IsDeleted flag and the parameter relation.
        /// </summary>
        Access dataKernel;
        /// <summary>
        /// Set from initInfo.Access; supplies the client bool IsDeleted flag and the subsequence
        /// relation.
        /// </summary>
        Access dataManagement;
        #endregion 

        #region Variables

        /// <summary>
        /// Created in InitAccessors and passed only to the subsequence relation lookup, so it must
        /// hold both Access objects before that lookup runs.
        /// </summary>
        private Container.Container Handle = null;

        /// <summary>
        /// Data accessors
        /// </summary>
        private IDataAccessor<string> iDatName;
        /// <summary>
        /// iDatName above and iDatType are read on parameter child objects, never on the sequence
        /// itself.
        /// </summary>
        private IDataAccessor<string> iDatType;
        private IDataAccessor<string> iDatActionGenerate;
        private IDataAccessor<string> iDatActionValidate;
        private IDataAccessor<Bool3> iDatIsDeleted;
        /// <summary>
        /// Plain bool from the management side, unlike the Bool3 kernel flag; it is the second
        /// input of the delete-propagation accessor built in IsDeleted.
        /// </summary>
        private IDataAccessor<bool> iDatClientIsDeleted;
        /// <summary>
        /// Relation accessors
        /// </summary>
        private IRelationAccessor iRelParameter;
        /// <summary>
        /// Used only as the PreDelete relation of the IsDeleted accessor.
        /// </summary>
        private IRelationAccessor iRelOpcodeSubSeqInfo;

        #endregion Variables
        #region Methods

        /// <summary>
        /// Initialization of the accessors.
        /// </summary>
        private void InitAccessors()
        {
            Handle = new Container.Container("torneTec_EIF_OpcodeSequence", "Handle handling opcode_sequence objects");
            // The management Access is registered by type alone, while the kernel Access is also
            // given the key "DataKernel", so both can sit in the same container.
            Handle.Add(typeof(Access), dataManagement);
            Handle.Add("DataKernel", typeof(Access), dataKernel);

            // Data accessors
            iDatName = dataKernel.DataAspect.GetDataAccessor<string>("Name");
            iDatType = dataKernel.DataAspect.GetDataAccessor<string>("Type");
            iDatActionGenerate = dataKernel.DataAspect.GetDataAccessor<string>("ActionGenerate");
            iDatActionValidate = dataKernel.DataAspect.GetDataAccessor<string>("ActionValidate");
            iDatIsDeleted = dataKernel.DataAspect.GetDataAccessor<Bool3>("IsDeleted");
            iDatClientIsDeleted = dataManagement.DataAspect.GetDataAccessor<bool>("IsDeleted");

            // Relation accessors
            iRelParameter = dataKernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Parameter");
            // The only lookup that receives Handle, which is why Handle is filled first.
            iRelOpcodeSubSeqInfo = dataManagement.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_SubSequence_Info", Handle);
        }
        #endregion Methods

        #region Constructors
        public OpcodeSequenceInfoEntity(IInitializationInfo initInfo)
        {
            // Both fields must be assigned before InitAccessors, because it reads them directly.
            dataKernel = initInfo.BaseAccess;
            dataManagement = initInfo.Access;

            InitAccessors();
        }
        #endregion Constructors

        #region DataAccessorProvider
        [DataAccessorProvider("Parameter")]
        public IDataAccessor<IList<string>> Parameter(IList args)
        {
            TorneTec.Hbc.Data.Helpers.DataAccessor.SimpleDataAccessor<IList<string>> dat = new TorneTec.Hbc.Data.Helpers.DataAccessor.SimpleDataAccessor<IList<string>>();
            // The getter runs on every read, so the list reflects the parameter children present
            // at that moment.
            dat.SetGetterFunction((IObjectBase obj) =>
            {
                List<string> Parameter = new List<string>();
                foreach (var Child in iRelParameter.Children(obj))
                {
                    // One entry per parameter child, in the relation's order; for example,
                    // children named a and b give the list [a, b].
                    Parameter.Add(iDatName.GetValue(Child));
                }
                return Parameter;
            });
            dat.SettableFunction = SettableFunctions.ReadOnly;
            return dat;
        }

        [DataAccessorProvider("ParameterType")]
        public IDataAccessor<IList<Type>> ParameterType(IList args)
        {
            TorneTec.Hbc.Data.Helpers.DataAccessor.SimpleDataAccessor<IList<Type>> dat = new TorneTec.Hbc.Data.Helpers.DataAccessor.SimpleDataAccessor<IList<Type>>();
            dat.SetGetterFunction((IObjectBase obj) =>
            {
                List<Type> ParameterType = new List<Type>();
                foreach (var Child in iRelParameter.Children(obj))
                {
                    // Type.GetType returns null for a type name it cannot resolve, so the list
                    // keeps the same length and order as Parameter, with null in that slot.
                    ParameterType.Add(Type.GetType(iDatType.GetValue(Child)));
                }
                return ParameterType;
            });
            dat.SettableFunction = SettableFunctions.ReadOnly;
            return dat;
        }

        [DataAccessorProvider("ActionGenerate")]
        public IDataAccessor<string> ActionGenerate(IList args)
        {
            // Reads are forwarded to the kernel accessor, and the ReadOnly setting blocks writes
            // through this provider.
            TorneTec.Hbc.Data.Helpers.DataAccessor.SimpleDecoratorDataAccessor<string> dat = new TorneTec.Hbc.Data.Helpers.DataAccessor.SimpleDecoratorDataAccessor<string>(iDatActionGenerate);
            dat.SettableFunction = SettableFunctions.ReadOnly;
            return dat;
        }

        [DataAccessorProvider("ActionValidate")]
        public IDataAccessor<string> ActionValidate(IList args)
        {
            TorneTec.Hbc.Data.Helpers.DataAccessor.SimpleDecoratorDataAccessor<string> dat = new TorneTec.Hbc.Data.Helpers.DataAccessor.SimpleDecoratorDataAccessor<string>(iDatActionValidate);
            dat.SettableFunction = SettableFunctions.ReadOnly;
            return dat;
        }

        [DataAccessorProvider]
        public IDataAccessor<bool> IsDeleted(IList args)
        {
            // GetIsDeleted and SetIsDeleted become a Bool3 accessor over the kernel flag, which is
            // combined with the client bool flag; the subsequence relation is handed over as
            // PreDelete.
            return new TorneTec.Hbc.Data.Helpers.DataAccessor.DeletePropagationDataAccessor(new TorneTec.Hbc.Data.Helpers.DataAccessor.FunctorBasedDataAccessor<Bool3>(GetIsDeleted, SetIsDeleted), iDatClientIsDeleted) { PreDelete = new TorneTec.Hbc.Data.Helpers.RelationAccessor.CombinedRelationAccessor(iRelOpcodeSubSeqInfo) };
        }

        Bool3 GetIsDeleted(IObjectBase obj)
        {
            return iDatIsDeleted.GetValue(obj);
        }

        /// <summary>
        /// True marks every parameter child deleted and then the sequence; false clears only the
        /// sequence's own flag and leaves the children as they are.
        /// </summary>
        IResult SetIsDeleted(IObjectBase obj, Bool3 value)
        {
            if (value.IsTrue)
            {
                // The children are copied into a list before any flag is written, so the writes
                // cannot disturb an enumeration in progress.
                List<IObjectBase> Children = iRelParameter.Children(obj).ToList();
                for (int i = 0; i < Children.Count; i++)
                {
                    // Results of the child writes are not checked; the returned IResult is that of
                    // the sequence's own write.
                    iDatIsDeleted.SetValue(Children[i], Bool3.True);
                }
                return iDatIsDeleted.SetValue(obj, Bool3.True);
            }
            else
            {
                return iDatIsDeleted.SetValue(obj, Bool3.False);
            }
        }
        #endregion DataAccessorProvider
    }
}
