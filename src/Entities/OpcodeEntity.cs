/*
 * Exposes an opcode object's properties as data accessors for a DB-API layer. Most values live not
 * on the opcode itself but on objects reached through relations: opcode to code object, code to
 * info object, info to format object. Accessors walk that chain with First or FirstOrDefault and
 * then read, combine or redirect to the value found there. Memory-access and condition objects are
 * found or generated on demand under the opcode, and successor opcodes sit in fixed slots of one
 * ordered relation whose meaning depends on the opcode's flags. Compiled action expressions are
 * cached per info object in a static dictionary shared by every instance, and the constructor must
 * assign both Access handles before InitAccessors fetches the accessors that the provider methods
 * capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using torneTec.Common.Foundation.FundamentalTypes;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Management;
using TorneTec.Hbc.Data.Helpers.Misc;
using TorneTec.Hbc.Data.Helpers.Function;
using TorneTec.Hbc.Data.Helpers.DataAccessor;

using torneTec.EIF.Datamanager.Opcode.Function;

namespace torneTec.EIF.Datamanager.Opcode.Entities
{
    using Container = torneTec.EIF.Container.Container;
    using OpcodeDataNames = Data.OpcodeDataNames;
    using OpcodeFlags = torneTec.EIF.Dataobject.Definitions.Opcode.Flags;
    using Action = torneTec.EIF.Action.ActionBase<torneTec.EIF.Action.ValueTypeUInt64>;
    using ActionExpression = torneTec.EIF.Action.ActionExpression<torneTec.EIF.Action.ValueTypeUInt64>;

    /// <summary>
    /// This class represents an opcode entity and provides all necessary accessing possibilities.
    /// </summary>
    [PropertySetAttribute(Data.OpcodeDataNames.Common.TYPE_NAMESPACE)]
    public class OpcodeEntity
    {
        #region Attributes
        /// <summary>
        /// Data kernel access, used by DB-API.
        /// </summary>
        private Access dataKernel;
        /// <summary>
        /// Data mangement access, used by DB-API.
        /// </summary>
        private Access dataManagement;
        /// <summary>
        /// Named container that InitAccessors fills with both Access handles; it is then handed to
        /// the filtered relation accessors created there on the data management side.
        /// </summary>
        private Container Handle = new Container(Data.OpcodeDataNames.Common.TYPE_NAMESPACE, "Handle handling opcode objects");
        /// <summary>
        /// Returned by the list getters whenever the stored list is null, so one static instance is
        /// shared by every entity and every caller that reads an empty successor list.
        /// </summary>
        private static List<UInt64> EmptyList = new List<UInt64>();
        #region DataAccessor
        private IDataAccessor<String> iDatName;
        private IDataAccessor<String> iDatType;
        private IDataAccessor<String> iDatSequenceName;
        private IDataAccessor<UInt64> iDatAddress;
        /// <summary>
        /// Stored successor address lists; the single-value providers append to them and report
        /// their last element as the current value.
        /// </summary>
        private IDataAccessor<IList<UInt64>> iDatAddressNext;
        private IDataAccessor<IList<UInt64>> iDatAddressNextPositive;
        private IDataAccessor<IList<UInt64>> iDatAddressNextNegative;
        private IDataAccessor<IList<String>> iDatSequenceArguments;
        private IDataAccessor<UInt64> iDatLength;
        /// <summary>
        /// Same attribute name as iDatLength, but fetched from dataManagement instead of
        /// dataKernel; it supplies the opcode's length, while iDatLength is written on memory
        /// access objects.
        /// </summary>
        private IDataAccessor<UInt64> iDatLengthClient;
        private IDataAccessor<UInt32> iDatFlags;
        /// <summary>
        /// Flags read through dataManagement; the successor providers test these, while the Flags
        /// provider and the access filters work on the kernel-side iDatFlags.
        /// </summary>
        private IDataAccessor<UInt32> iDatFlagsClient;
        private IDataAccessor<IList<Byte>> iDatCode;
        /// <summary>
        /// Deletion mark typed as Bool3; GetIsDeleted treats only a true value as deleted.
        /// </summary>
        private IDataAccessor<Bool3> datIsDeleted;
        private IDataAccessor<String> iDatAction;
        private IDataAccessor<String> iDatActionPrepare;
        private IDataAccessor<String> iDatActionExecute;
        private IDataAccessor<String> iDatActionPost;
        private IDataAccessor<String> iDatActionConditionPositive;
        private IDataAccessor<String> iDatActionConditionNegative;
        private IDataAccessor<String> iDatActionSkip;
        private IDataAccessor<String> iDatActionGenerate;
        private IDataAccessor<String> iDatActionValidate;
        #endregion
        #region RelationAccessor
        /// <summary>
        /// Successor relation of the opcode, read as an ordered list of slots. Slot 0 holds the
        /// plain, negative or call-continuation successor, slot 1 the positive or call target, and
        /// slot 2 the continuation after a conditional skip. The setters pad missing slots with
        /// null so that an index keeps its meaning.
        /// </summary>
        private IRelationAccessor iRelOpcode;
        /// <summary>
        /// Leads from an opcode to its code object; nearly every provider starts by taking the
        /// first child here.
        /// </summary>
        private IRelationAccessor iRelOpcodeCode;
        private IRelationAccessor iRelOpcodeInfo;
        private IRelationAccessor iRelOpcodeFormat;
        private IRelationAccessor iRelOpcodeAccess;
        /// <summary>
        /// Filtered views over iRelOpcodeAccess, built in InitAccessors, that list only access
        /// objects whose kernel flags carry the MemReadAccess or MemWriteAccess bit respectively.
        /// </summary>
        private IRelationAccessor iRelOpcodeAccessMemRead;
        private IRelationAccessor iRelOpcodeAccessMemWrite;
        private IRelationAccessor iRelOpcodeCondition;
        private IRelationAccessor iRelParameter;
        /// <summary>
        /// Inverse of iRelOpcodeCode: for a code object it yields the opcodes that use it, which
        /// SetIsDeleted counts to decide whether the code object may be marked too.
        /// </summary>
        private IRelationAccessor iRelOpcodeCodeInverse;
        #endregion
        #region Generator
        /// <summary>
        /// Create new access and condition objects when GetOpcodeMemReadAccess,
        /// GetOpcodeMemWriteAccess or GetOpcodeCondition find none.
        /// </summary>
        private IGenerator<IObjectBase> iGenOpcodeAccess;
        private IGenerator<IObjectBase> iGenOpcodeCondition;
        #endregion

        static private Dictionary<Int32, OpcodeInformationType> OpcodeInformationFastAccessDB = new Dictionary<Int32, OpcodeInformationType>(10);
        /// <summary>
        /// Cache of compiled actions keyed by the hash code of an info object. Because it is
        /// static, it is filled by whichever instance first asks for a key and then serves that
        /// entry to every instance.
        /// </summary>
        static private Dictionary<Int32, OpcodeInformationType> OpcodeInformationDB = new Dictionary<Int32, OpcodeInformationType>();
        /// <summary>
        /// Holds the eight compiled action expressions of one info object together with a hit
        /// counter; entries are built once in GetOpcodeInformation and read by the provider methods
        /// that carry the action suffix.
        /// </summary>
        private class OpcodeInformationType
        {
            /// <summary>
            /// Number of repeated requests for this information object
            /// </summary>
            public UInt64 Count;
            /// <summary>
            /// The information object of an opcode
            /// </summary>
            public readonly IObjectBase iObjectOpcodeInfo;
            /// <summary>
            /// Compiled forms of the action strings, assigned once in the constructor and readonly
            /// afterwards.
            /// </summary>
            public readonly Action ActionPrepare;
            public readonly Action ActionExecute;
            public readonly Action ActionPost;
            public readonly Action ActionSkip;
            public readonly Action ActionGenerate;
            public readonly Action ActionValidate;
            public readonly Action ActionConditionPositive;
            public readonly Action ActionConditionNegative;

            /// <summary>
            /// Compiles every passed string with ActionExpression.GetAction, so the parsing cost is
            /// paid once per cached info object rather than on each read.
            /// </summary>
            public OpcodeInformationType(IObjectBase iObjectOpcodeInfo, string ActionPrepare, string ActionExecute, string ActionPost, string ActionSkip, string ActionGenerate, string ActionValidate, string ActionConditionPositive, string ActionConditionNegative)
            {
                this.iObjectOpcodeInfo = iObjectOpcodeInfo;
                this.ActionPrepare = ActionExpression.GetAction(ActionPrepare);
                this.ActionExecute = ActionExpression.GetAction(ActionExecute);
                this.ActionPost = ActionExpression.GetAction(ActionPost);
                this.ActionSkip = ActionExpression.GetAction(ActionSkip);
                this.ActionGenerate = ActionExpression.GetAction(ActionGenerate);
                this.ActionValidate = ActionExpression.GetAction(ActionValidate);
                this.ActionConditionPositive = ActionExpression.GetAction(ActionConditionPositive);
                this.ActionConditionNegative = ActionExpression.GetAction(ActionConditionNegative);
            } 
        }
        /// <summary>
        /// Looks up the compiled actions for an info object, building and storing them on the first
        /// request. The action strings are read from the store only at that moment, so later
        /// changes to them do not reach an entry that is already cached. The first build also needs
        /// a format child under the info object, because First throws InvalidOperationException on
        /// an empty sequence.
        /// </summary>
        private OpcodeInformationType GetOpcodeInformation(IObjectBase iObjectOpcodeInfo)
        {
            int key = iObjectOpcodeInfo.GetHashCode();

            if (OpcodeInformationDB.ContainsKey(key))
            {
                OpcodeInformationType info = OpcodeInformationDB[key];
                // A cache hit bumps Count and returns the stored entry unchanged.
                info.Count++;
                return info;
            }
            else
            {
                // The format object supplies the second half of the prepare and generate strings.
                IObjectBase iObjectOpcodeFormat = iRelOpcodeFormat.Children(iObjectOpcodeInfo).First();

                // Prepare is built as format text, "; ", then info text, while generate uses the
                // opposite order, info then format; the other six actions come from the info
                // object alone. String concatenation turns a null part into an empty string, so a
                // missing format prepare yields "; " followed by the info text. These combined
                // strings match what ActionPrepare and ActionGenerate return as plain text.
                OpcodeInformationType info = new OpcodeInformationType(iObjectOpcodeInfo,
                                                                        iDatActionPrepare.GetValue(iObjectOpcodeFormat) + "; " + iDatActionPrepare.GetValue(iObjectOpcodeInfo),
                                                                        iDatActionExecute.GetValue(iObjectOpcodeInfo),
                                                                        iDatActionPost.GetValue(iObjectOpcodeInfo),
                                                                        iDatActionSkip.GetValue(iObjectOpcodeInfo),
                                                                        iDatActionGenerate.GetValue(iObjectOpcodeInfo) + "; " + iDatActionGenerate.GetValue(iObjectOpcodeFormat),
                                                                        iDatActionValidate.GetValue(iObjectOpcodeInfo),
                                                                        iDatActionConditionPositive.GetValue(iObjectOpcodeInfo),
                                                                        iDatActionConditionNegative.GetValue(iObjectOpcodeInfo));
                OpcodeInformationDB.Add(key, info);
                return info;
            }
        }
        #endregion
        #region private methods
        /// <summary>
        /// Fetches every accessor, relation and generator once per entity from the two Access
        /// handles. The provider methods below only capture these fields, so this must run before
        /// any of them is called.
        /// </summary>
        private void InitAccessors()
        {
            // Registers the management handle by its type and the kernel handle under the name
            // "DataKernel". This comes first because Handle is passed to the filtered relations
            // built further down.
            Handle.Add(typeof(Access), dataManagement);
            Handle.Add("DataKernel", typeof(Access), dataKernel);

            #region data accessor
            iDatName = dataKernel.DataAspect.GetDataAccessor<String>(Data.OpcodeDataNames.Common.ATTRIBUTE_NAME);
            iDatType = dataKernel.DataAspect.GetDataAccessor<String>(Data.OpcodeDataNames.Common.ATTRIBUTE_TYPE);
            iDatSequenceName = dataKernel.DataAspect.GetDataAccessor<String>(Data.OpcodeDataNames.Common.ATTRIBUTE_SEQUENCE_NAME);
            iDatAddress = dataKernel.DataAspect.GetDataAccessor<UInt64>(Data.OpcodeDataNames.Common.ATTRIBUTE_ADDRESS);
            iDatAddressNext = dataKernel.DataAspect.GetDataAccessor<IList<UInt64>>(Data.OpcodeDataNames.Common.ATTRIBUTE_ADDRESS_NEXT);
            iDatAddressNextPositive = dataKernel.DataAspect.GetDataAccessor<IList<UInt64>>(Data.OpcodeDataNames.Common.ATTRIBUTE_ADDRESS_NEXT_POSITIVE);
            iDatAddressNextNegative = dataKernel.DataAspect.GetDataAccessor<IList<UInt64>>(Data.OpcodeDataNames.Common.ATTRIBUTE_ADDRESS_NEXT_NEGATIVE);
            iDatSequenceArguments = dataKernel.DataAspect.GetDataAccessor<IList<String>>(Data.OpcodeDataNames.Common.ATTRIBUTE_SEQUENCE_ARGUMENTS);
            iDatLength = dataKernel.DataAspect.GetDataAccessor<UInt64>(Data.OpcodeDataNames.Common.ATTRIBUTE_LENGTH);
            // The client length and flags accessors share their attribute names with the kernel
            // ones but come from dataManagement.
            iDatLengthClient = dataManagement.DataAspect.GetDataAccessor<UInt64>(Data.OpcodeDataNames.Common.ATTRIBUTE_LENGTH);
            iDatCode = dataKernel.DataAspect.GetDataAccessor<IList<Byte>>(Data.OpcodeDataNames.Common.ATTRIBUTE_CODE);
            iDatFlags = dataKernel.DataAspect.GetDataAccessor<UInt32>(Data.OpcodeDataNames.Common.ATTRIBUTE_FLAGS);
            iDatFlagsClient = dataManagement.DataAspect.GetDataAccessor<UInt32>(Data.OpcodeDataNames.Common.ATTRIBUTE_FLAGS);
            iDatAction = dataKernel.DataAspect.GetDataAccessor<String>(Data.OpcodeDataNames.Common.ATTRIBUTE_ACTION);
            iDatActionPrepare = dataKernel.DataAspect.GetDataAccessor<String>(Data.OpcodeDataNames.Common.ATTRIBUTE_ACTION_PREPARE);
            iDatActionExecute = dataKernel.DataAspect.GetDataAccessor<String>(Data.OpcodeDataNames.Common.ATTRIBUTE_ACTION_EXECUTE);
            iDatActionPost = dataKernel.DataAspect.GetDataAccessor<String>(Data.OpcodeDataNames.Common.ATTRIBUTE_ACTION_POST);
            iDatActionConditionPositive = dataKernel.DataAspect.GetDataAccessor<String>(Data.OpcodeDataNames.Common.ATTRIBUTE_ACTION_CONDITION_POSITIVE);
            iDatActionConditionNegative = dataKernel.DataAspect.GetDataAccessor<String>(Data.OpcodeDataNames.Common.ATTRIBUTE_ACTION_CONDITION_NEGATIVE);
            iDatActionSkip = dataKernel.DataAspect.GetDataAccessor<String>(Data.OpcodeDataNames.Common.ATTRIBUTE_ACTION_SKIP);
            iDatActionGenerate = dataKernel.DataAspect.GetDataAccessor<String>(Data.OpcodeDataNames.Common.ATTRIBUTE_ACTION_GENERATE);
            iDatActionValidate = dataKernel.DataAspect.GetDataAccessor<String>(Data.OpcodeDataNames.Common.ATTRIBUTE_ACTION_VALIDATE);
            // The deletion mark is fetched as Bool3 and translated to a plain bool in GetIsDeleted
            // and SetIsDeleted.
            datIsDeleted = dataKernel.DataAspect.GetDataAccessor<Bool3>(Data.OpcodeDataNames.Common.ATTRIBUTE_IS_DELETED);
            #endregion

            #region relation accessor
            // The opcode-to-opcode relation is requested under the type namespace name and serves
            // as the successor slot list.
            iRelOpcode = dataKernel.DataAspect.GetRelationAccessor(Data.OpcodeDataNames.Common.TYPE_NAMESPACE);
            iRelOpcodeCode = dataKernel.DataAspect.GetRelationAccessor(Data.OpcodeDataNames.Relation.C_OPCODE2OPCODE_CODE);
            // The inverse relation is used only for the sharing count in SetIsDeleted.
            iRelOpcodeCodeInverse = dataKernel.DataAspect.GetRelationAccessor(Data.OpcodeDataNames.Relation.C_OPCODE2OPCODE_CODE_INVERSE);
            iRelOpcodeInfo = dataKernel.DataAspect.GetRelationAccessor(Data.OpcodeDataNames.Relation.C_OPCODE_CODE2OPCODE_INFO);
            iRelOpcodeFormat = dataKernel.DataAspect.GetRelationAccessor(Data.OpcodeDataNames.Relation.C_OPCODE_FORMAT);
            iRelOpcodeAccess = dataKernel.DataAspect.GetRelationAccessor(Data.OpcodeDataNames.Relation.C_OPCODE_ACCESS);
            // Builds a filtered relation from iRelOpcodeAccess, which must already be assigned at
            // this point, plus a predicate on the access object's flags. The predicate reads the
            // iDatFlags field when it runs, not when it is created.
            iRelOpcodeAccessMemRead = dataManagement.DataAspect.GetRelationAccessor(Data.OpcodeDataNames.Common.RELATION_FILTERED,
                                                                                    Handle,
                                                                                    iRelOpcodeAccess,
                                                                                    new Func<IObjectBase, bool>(delegate(IObjectBase obj) 
                                                                                    { 
                                                                                        // Example: flags holding MemReadAccess together with
                                                                                        // AddressValid still pass, because the test masks
                                                                                        // out every other bit and compares only the
                                                                                        // MemReadAccess bit.
                                                                                        OpcodeTools.OpcodeAccessFlags flags = (OpcodeTools.OpcodeAccessFlags)iDatFlags.GetValue(obj);
                                                                                        return (flags & OpcodeTools.OpcodeAccessFlags.MemReadAccess) == OpcodeTools.OpcodeAccessFlags.MemReadAccess;
                                                                                    }));
            iRelOpcodeAccessMemWrite = dataManagement.DataAspect.GetRelationAccessor(Data.OpcodeDataNames.Common.RELATION_FILTERED,
                                                                                    Handle,
                                                                                    iRelOpcodeAccess,
                                                                                    new Func<IObjectBase, bool>(delegate(IObjectBase obj) 
                                                                                    { 
                                                                                        OpcodeTools.OpcodeAccessFlags flags = (OpcodeTools.OpcodeAccessFlags)iDatFlags.GetValue(obj);
                                                                                        // Same test with MemWriteAccess; an access object
                                                                                        // carrying both bits appears in both filtered views.
                                                                                        return (flags & OpcodeTools.OpcodeAccessFlags.MemWriteAccess) == OpcodeTools.OpcodeAccessFlags.MemWriteAccess;
                                                                                    }));
            // Condition objects are reached through their own relation and carry the positive and
            // negative successor address lists.
            iRelOpcodeCondition = dataKernel.DataAspect.GetRelationAccessor(Data.OpcodeDataNames.Relation.C_OPCODE_CONDITION);
            iRelParameter = dataKernel.DataAspect.GetRelationAccessor(Data.OpcodeDataNames.Relation.C_OPCODE_PARAMETER);
            #endregion

            #region generator
            // Each generator is keyed by the same relation name as the relation its objects are
            // added to.
            iGenOpcodeAccess = dataKernel.DataAspect.GetGenerator<IObjectBase>(Data.OpcodeDataNames.Relation.C_OPCODE_ACCESS);
            iGenOpcodeCondition = dataKernel.DataAspect.GetGenerator<IObjectBase>(Data.OpcodeDataNames.Relation.C_OPCODE_CONDITION);
            #endregion
        }
        #endregion
        #region Constructor
        /// <summary>
        /// The constructor inits an opcode entity. The initInfo contains support information to do so.
        /// </summary>
        /// <param name="initInfo">Information container</param>
        public OpcodeEntity(IInitializationInfo initInfo)
        {
            // Both handles must be set before InitAccessors runs, since it dereferences them.
            // BaseAccess becomes the kernel handle and Access the management handle.
            dataKernel = initInfo.BaseAccess;
            dataManagement = initInfo.Access;

            // Every accessor field is null until this call returns.
            InitAccessors();
        }
        #endregion

        #region DataAccessorProvider
        /// <summary>
        /// Provide access to the name of an opcode.
        /// </summary>
        /// <param name="args">Nothing is needed</param>
        /// <returns>Name of the opcode</returns>
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_NAME)]
        public IDataAccessor<String> Name(System.Collections.IList args)
        {
            // Reads the name from the info object reached through the code relation. If the opcode
            // has no code child, the delegate yields null instead of throwing.
            RedirectionDataAccessor<String> Name = new RedirectionDataAccessor<String>(iDatName, delegate(IObjectBase iObject)
            {
                IObjectBase iObjectOpcodeCode = iRelOpcodeCode.Children(iObject).FirstOrDefault();
                if (null != iObjectOpcodeCode)
                    return iRelOpcodeInfo.Children(iObjectOpcodeCode).FirstOrDefault();
                return null;
            });

            // The name is stored on the info object rather than the opcode, so writing it through
            // an opcode is blocked.
            Name.SettableFunction = SettableFunctions.ReadOnly;

            return Name;
        }
        /// <summary>
        /// Provide access to the address of an opcode.
        /// </summary>
        /// <param name="args">Nothing is needed</param>
        /// <returns>Address of an opcode</returns>
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ADDRESS)]
        public IDataAccessor<UInt64> Address(System.Collections.IList args)
        {
            // Returned directly, because the address is stored on the opcode itself.
            return iDatAddress;
        }
        /// <summary>
        /// Acces to all following addresses.
        /// </summary>
        /// <param name="args">Nothing is needed</param>
        /// <returns>All following addresses</returns>
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ADDRESS_NEXT)]
        public IDataAccessor<IList<UInt64>> AddressNext(System.Collections.IList args)
        {
            // Wraps the stored list so that a null value reads as the shared empty list; only the
            // getter is replaced here.
            SimpleDecoratorDataAccessor<IList<UInt64>> AddressNext
                = new SimpleDecoratorDataAccessor<IList<ulong>>(iDatAddressNext);
            AddressNext.SetGetterFunction(delegate(IObjectBase iObjectBase)
            {
                // The null-coalescing operator swaps a missing list for EmptyList and passes a
                // stored empty list through as it is.
                return iDatAddressNext.GetValue(iObjectBase) ?? EmptyList;
            });

            return AddressNext;
        }
        /// <summary>
        /// Single-address view of the same successor list. The getter returns the last stored entry
        /// and throws a plain Exception with "IllegalValue" when no list is stored; an empty list
        /// yields 0. The setter appends without duplicates, so the value just written is read back
        /// unless it was already in the list.
        /// </summary>
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ADDRESS_NEXT)]
        public IDataAccessor<UInt64> AddressNext2(System.Collections.IList args)
        {
            SimpleDataAccessor<ulong> AddressNext
                = new SimpleDataAccessor<ulong>();
            AddressNext.SetGetterFunction(delegate(IObjectBase iObjectBase)
            {
                IList<UInt64> addresses = iDatAddressNext.GetValue(iObjectBase);
                // A missing list is an error here, unlike the list view, which reports it as
                // empty.
                if (null == addresses) throw new Exception("IllegalValue");
                return addresses.LastOrDefault();
            });
            // Example: with [0x10] stored, setting 0x20 gives [0x10, 0x20] and reads back 0x20;
            // setting 0x10 afterwards leaves the list as it is, so the read still gives 0x20.
            AddressNext.SetSetterFunction(delegate(Pair<IObjectBase, UInt64> Param)
            {
                IObjectBase iObjectBase = Param.First;
                IList<UInt64> addresses = iDatAddressNext.GetValue(iObjectBase);
                if (null == addresses)
                {
                    addresses = new List<UInt64>();
                    addresses.Add(Param.Second);
                }
                else
                {
                    // The stored list is copied before adding, so the instance obtained from the
                    // store is not changed in place and the change reaches storage only through
                    // SetValue.
                    addresses = new List<UInt64>(addresses);
                    if (!addresses.Contains(Param.Second))
                        addresses.Add(Param.Second);
                }
                // The result of the store write is passed back to the caller.
                return iDatAddressNext.SetValue(iObjectBase, addresses);
            });

            return AddressNext;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ADDRESS_NEXT_VALID)]
        public IDataAccessor<Boolean> AddressNextValid(System.Collections.IList args)
        {
            // Reports whether a successor list is stored at all; an empty list still counts as
            // valid.
            SimpleDataAccessor<Boolean> AddressNextValid
                = new SimpleDataAccessor<Boolean>();
            AddressNextValid.SetGetterFunction(delegate(IObjectBase iObjectBase)
            {
                IList<UInt64> addresses = iDatAddressNext.GetValue(iObjectBase);
                if (null == addresses) return false;
                return true;
            });
            AddressNextValid.SettableFunction = SettableFunctions.ReadOnly;

            return AddressNextValid;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ADDRESS_NEXT_POSITIVE)]
        public IDataAccessor<IList<UInt64>> AddressNextPositive(System.Collections.IList args)
        {
            // Positive successor addresses live on the opcode's condition object, not on the
            // opcode. GetOpcodeCondition creates that object if none exists, so even a read can
            // add one.
            SimpleDecoratorDataAccessor<IList<UInt64>> AddressNextPositive
                = new SimpleDecoratorDataAccessor<IList<ulong>>(iDatAddressNextPositive);
            AddressNextPositive.SetGetterFunction(delegate(IObjectBase iObjectBase)
            {
                return iDatAddressNextPositive.GetValue(GetOpcodeCondition(iObjectBase)) ?? EmptyList;
            });
            AddressNextPositive.SettableFunction = SettableFunctions.ReadOnly;

            return AddressNextPositive;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ADDRESS_NEXT_POSITIVE)]
        public IDataAccessor<UInt64> AddressNextPositive2(System.Collections.IList args)
        {
            // Single-address view of the positive list on the condition object, with the same
            // append-without-duplicates setter as AddressNext2. A missing list makes the getter
            // throw NotSupportedException instead of returning a default.
            SimpleDataAccessor<ulong> AddressNextPositive
               = new SimpleDataAccessor<ulong>();
            AddressNextPositive.SetGetterFunction(delegate(IObjectBase iObjectBase)
            {
                iObjectBase = GetOpcodeCondition(iObjectBase);

                IList<UInt64> addresses = iDatAddressNextPositive.GetValue(iObjectBase);
                // An empty but stored list does not throw; LastOrDefault then yields 0.
                if (null == addresses)
                    throw new NotSupportedException();
                return addresses.LastOrDefault();
            });
            // Writes go to the condition object, which is found or generated before its list is
            // read.
            AddressNextPositive.SetSetterFunction(delegate(Pair<IObjectBase, UInt64> Param)
            {
                IObjectBase iObjectBase = Param.First;
                iObjectBase = GetOpcodeCondition(iObjectBase);

                IList<UInt64> addresses = iDatAddressNextPositive.GetValue(iObjectBase);
                if (null == addresses)
                {
                    addresses = new List<UInt64>();
                    addresses.Add(Param.Second);
                }
                else
                {
                    addresses = new List<UInt64>(addresses);
                    if (!addresses.Contains(Param.Second))
                        addresses.Add(Param.Second);
                }
                return iDatAddressNextPositive.SetValue(iObjectBase, addresses);
            });

            return AddressNextPositive;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ADDRESS_NEXT_POSITIVE_VALID)]
        public IDataAccessor<Boolean> AddressNextPositiveValid(System.Collections.IList args)
        {
            // Returns false when the condition object has no positive list; the lookup itself
            // generates a condition object for an opcode that had none.
            SimpleDataAccessor<Boolean> AddressNextPositiveValid
                = new SimpleDataAccessor<Boolean>();
            AddressNextPositiveValid.SetGetterFunction(delegate(IObjectBase iObjectBase)
            {
                iObjectBase = GetOpcodeCondition(iObjectBase);

                IList<UInt64> addresses = iDatAddressNextPositive.GetValue(iObjectBase);
                if (null == addresses) return false;
                return true;
            });
            AddressNextPositiveValid.SettableFunction = SettableFunctions.ReadOnly;

            return AddressNextPositiveValid;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ADDRESS_NEXT_NEGATIVE)]
        public IDataAccessor<IList<UInt64>> AddressNextNegative(System.Collections.IList args)
        {
            // Mirror of AddressNextPositive for the negative list, which is also stored on the
            // condition object.
            SimpleDecoratorDataAccessor<IList<UInt64>> AddressNextNegative
                = new SimpleDecoratorDataAccessor<IList<ulong>>(iDatAddressNextNegative);
            AddressNextNegative.SetGetterFunction(delegate(IObjectBase iObjectBase)
            {
                return iDatAddressNextNegative.GetValue(GetOpcodeCondition(iObjectBase)) ?? EmptyList;
            });
            AddressNextNegative.SettableFunction = SettableFunctions.ReadOnly;

            return AddressNextNegative;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ADDRESS_NEXT_NEGATIVE)]
        public IDataAccessor<UInt64> AddressNextNegative2(System.Collections.IList args)
        {
            // Mirror of AddressNextPositive2 for the negative list. The getter throws
            // NotSupportedException when no list is stored and otherwise returns the last entry,
            // or 0 for an empty list.
            SimpleDataAccessor<ulong> AddressNextNegative
               = new SimpleDataAccessor<ulong>();
            AddressNextNegative.SetGetterFunction(delegate(IObjectBase iObjectBase)
            {
                iObjectBase = GetOpcodeCondition(iObjectBase);

                IList<UInt64> addresses = iDatAddressNextNegative.GetValue(iObjectBase);
                if (null == addresses)
                    throw new NotSupportedException();
                return addresses.LastOrDefault();
            });
            AddressNextNegative.SetSetterFunction(delegate(Pair<IObjectBase, UInt64> Param)
            {
                IObjectBase iObjectBase = Param.First;
                iObjectBase = GetOpcodeCondition(iObjectBase);

                IList<UInt64> addresses = iDatAddressNextNegative.GetValue(iObjectBase);
                if (null == addresses)
                {
                    addresses = new List<UInt64>();
                    addresses.Add(Param.Second);
                }
                else
                {
                    addresses = new List<UInt64>(addresses);
                    if (!addresses.Contains(Param.Second))
                        addresses.Add(Param.Second);
                }
                return iDatAddressNextNegative.SetValue(iObjectBase, addresses);
            });

            return AddressNextNegative;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ADDRESS_NEXT_NEGATIVE_VALID)]
        public IDataAccessor<Boolean> AddressNextNegativeValid(System.Collections.IList args)
        {
            // Mirror of AddressNextPositiveValid for the negative list, with the same side effect
            // of generating a condition object.
            SimpleDataAccessor<Boolean> AddressNextNegativeValid
                = new SimpleDataAccessor<Boolean>();
            AddressNextNegativeValid.SetGetterFunction(delegate(IObjectBase iObjectBase)
            {
                iObjectBase = GetOpcodeCondition(iObjectBase);

                IList<UInt64> addresses = iDatAddressNextNegative.GetValue(iObjectBase);
                if (null == addresses) return false;
                return true;
            });
            AddressNextNegativeValid.SettableFunction = SettableFunctions.ReadOnly;

            return  AddressNextNegativeValid;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ADDRESS_NEXT_SKIP)]
        public IDataAccessor<UInt64> AddressNextSkip(System.Collections.IList args)
        {
            SimpleDataAccessor<ulong> AddressNextSkip
                = new SimpleDataAccessor<ulong>();
            // Address of the byte right after the opcode's code. Example: address 0x1000 with a
            // three-byte code gives 0x1003.
            AddressNextSkip.SetGetterFunction(delegate(IObjectBase iObjectBase)
            {
                // The code bytes are read from the first code object, while the address comes from
                // the opcode itself.
                IObjectBase iObjectOpcodeCode = iRelOpcodeCode.Children(iObjectBase).FirstOrDefault();

                UInt64 address = iDatAddress.GetValue(iObjectBase);
                IList<Byte> code = iDatCode.GetValue(iObjectOpcodeCode);

                // The byte count of the stored code is used here, not the client length that
                // AddressEnd uses.
                return address + (UInt64)code.Count;
            });
            AddressNextSkip.SettableFunction = SettableFunctions.ReadOnly;

            return AddressNextSkip;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ADDRESS_END)]
        public IDataAccessor<UInt64> AddressEnd(System.Collections.IList args)
        {
            SimpleDataAccessor<ulong> AddressEnd = new SimpleDataAccessor<ulong>();
            // Inclusive end address: start plus client length minus one. Example: start 0x1000
            // with length 4 gives 0x1003, and a length of 1 gives the start address itself.
            AddressEnd.SetGetterFunction(iObjectBase => iDatAddress.GetValue(iObjectBase) + iDatLengthClient.GetValue(iObjectBase) - 1);
            AddressEnd.SettableFunction = SettableFunctions.ReadOnly;

            return AddressEnd;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_LENGTH)]
        public IDataAccessor<UInt64> Length(System.Collections.IList args)
        {
            // The length is read with the client accessor from the format object, reached as code,
            // then info, then format.
            RedirectionDataAccessor<UInt64> Length = new RedirectionDataAccessor<UInt64>(iDatLengthClient, delegate(IObjectBase iObject)
            {
                // Any missing link in the chain makes First throw InvalidOperationException.
                return iRelOpcodeFormat.Children(iRelOpcodeInfo.Children(iRelOpcodeCode.Children(iObject).First()).First()).First();
            });
            Length.SettableFunction = SettableFunctions.ReadOnly;

            return Length;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_FLAGS)]
        public IDataAccessor<uint> Flags(System.Collections.IList args)
        {
            // Flags are split between the opcode and its info object: the getter ORs both, and the
            // setter stores only the bits the info object does not already carry.
            SimpleDataAccessor<uint> Flags = new SimpleDataAccessor<uint>();
            Flags.SetSetterFunction(delegate(Pair<IObjectBase, uint> param)
            {
                IObjectBase OpcodeCode = iRelOpcodeCode.Children(param.First).First();
                IObjectBase Info = iRelOpcodeInfo.Children(OpcodeCode).First();
                // Example: info flags 0x4, writing 0x6 stores 0x2, and reading then gives 0x2 |
                // 0x4 = 0x6. Bits that come from the info object cannot be cleared through this
                // accessor.
                return iDatFlags.SetValue(param.First, param.Second & ~iDatFlags.GetValue(Info));
            });
            Flags.SetGetterFunction(delegate(IObjectBase iObject)
            {
                IObjectBase OpcodeCode = iRelOpcodeCode.Children(iObject).First();
                IObjectBase Info = iRelOpcodeInfo.Children(OpcodeCode).First();
                // The opcode's own bits are combined with the info object's bits on each read, so
                // a change on the info object shows up on every opcode that reaches it.
                return iDatFlags.GetValue(iObject) | iDatFlags.GetValue(Info);
            });
            return Flags;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ADDRESS_MEM_READ)]
        public IDataAccessor<UInt64> AddressMemRead(System.Collections.IList args)
        {
            // Read-access address. The setter finds or creates the read access object, marks its
            // address as valid, then stores the address on it; the getter throws
            // MissingMemberException when no read access object exists or its AddressValid bit is
            // clear.
            SimpleDataAccessor<UInt64> AddressMemRead = new SimpleDataAccessor<UInt64>();
            AddressMemRead.SetSetterFunction(delegate(Pair<IObjectBase, UInt64> Par)
            {
                IObjectBase Access = GetOpcodeMemReadAccess(Par.First);
                OpcodeTools.OpcodeAccessFlags flags = (OpcodeTools.OpcodeAccessFlags)iDatFlags.GetValue(Access);
                // The AddressValid bit is what the getter and AddressMemReadValid test; ORing
                // keeps the existing flags, including MemReadAccess.
                flags |= OpcodeTools.OpcodeAccessFlags.AddressValid;
                iDatFlags.SetValue(Access, (uint)flags);
                // The address is stored on the access object, not on the opcode, using the same
                // address accessor as the opcode's own address.
                return iDatAddress.SetValue(Access, Par.Second);
            });
            AddressMemRead.SetGetterFunction(delegate(IObjectBase iObject)
            {
                // The last read access object is used, which is the same one
                // GetOpcodeMemReadAccess returns, so reads see what the setter wrote.
                IObjectBase Access = iRelOpcodeAccessMemRead.Children(iObject).LastOrDefault();
                if (Access == null)
                    throw new MissingMemberException();

                OpcodeTools.OpcodeAccessFlags flags = (OpcodeTools.OpcodeAccessFlags)iDatFlags.GetValue(Access);
                // An access object created by SizeMemRead alone has LengthValid but not
                // AddressValid, so this check throws for it.
                if ((flags & OpcodeTools.OpcodeAccessFlags.AddressValid) == 0)
                    throw new MissingMemberException();

                return iDatAddress.GetValue(Access);
            });
            return AddressMemRead;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ADDRESS_MEM_READ_VALID)]
        public IDataAccessor<bool> AddressMemReadValid(System.Collections.IList args)
        {
            SimpleDataAccessor<Boolean> AddressMemReadValid = new SimpleDataAccessor<Boolean>();
            // Non-throwing counterpart of the AddressMemRead getter: false when no read access
            // object exists or its AddressValid bit is clear.
            AddressMemReadValid.SetGetterFunction(delegate(IObjectBase iObject)
            {
                IObjectBase Access = iRelOpcodeAccessMemRead.Children(iObject).LastOrDefault();
                if (Access == null) return false;
                OpcodeTools.OpcodeAccessFlags flags = (OpcodeTools.OpcodeAccessFlags)iDatFlags.GetValue(Access);
                // The bit test yields true whenever AddressValid is set, whatever the other bits
                // hold.
                return ((flags & OpcodeTools.OpcodeAccessFlags.AddressValid) == 0) ? false : true; 
            });
            AddressMemReadValid.SettableFunction = SettableFunctions.ReadOnly;

            return AddressMemReadValid;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ADDRESS_MEM_WRITE)]
        public IDataAccessor<UInt64> AddressMemWrite(System.Collections.IList args)
        {
            // Write-access counterpart of AddressMemRead, using GetOpcodeMemWriteAccess and the
            // write-filtered relation with the same AddressValid rule.
            SimpleDataAccessor<UInt64> AddressMemWrite = new SimpleDataAccessor<UInt64>();
            AddressMemWrite.SetSetterFunction(delegate(Pair<IObjectBase, UInt64> Par)
            {
                IObjectBase Access = GetOpcodeMemWriteAccess(Par.First);
                OpcodeTools.OpcodeAccessFlags flags = (OpcodeTools.OpcodeAccessFlags)iDatFlags.GetValue(Access);
                flags |= OpcodeTools.OpcodeAccessFlags.AddressValid;
                iDatFlags.SetValue(Access, (uint)flags);
                return iDatAddress.SetValue(Access, Par.Second);
            });
            AddressMemWrite.SetGetterFunction(delegate(IObjectBase iObject)
            {
                // Throws MissingMemberException in the same two cases as the read getter.
                IObjectBase Access = iRelOpcodeAccessMemWrite.Children(iObject).LastOrDefault();
                if (Access == null)
                    throw new MissingMemberException();

                OpcodeTools.OpcodeAccessFlags flags = (OpcodeTools.OpcodeAccessFlags)iDatFlags.GetValue(Access);
                if ((flags & OpcodeTools.OpcodeAccessFlags.AddressValid) == 0)
                    throw new MissingMemberException();

                return iDatAddress.GetValue(Access);
            });
            return AddressMemWrite;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ADDRESS_MEM_WRITE_VALID)]
        public IDataAccessor<bool> AddressMemWriteValid(System.Collections.IList args)
        {
            SimpleDataAccessor<Boolean> AddressMemWriteValid = new SimpleDataAccessor<Boolean>();
            // False when no write access object exists or its AddressValid bit is clear.
            AddressMemWriteValid.SetGetterFunction(delegate(IObjectBase iObject)
            {
                IObjectBase Access = iRelOpcodeAccessMemWrite.Children(iObject).LastOrDefault();
                if (Access == null) return false;
                OpcodeTools.OpcodeAccessFlags flags = (OpcodeTools.OpcodeAccessFlags)iDatFlags.GetValue(Access);
                return ((flags & OpcodeTools.OpcodeAccessFlags.AddressValid) == 0) ? false : true; 
            });
            AddressMemWriteValid.SettableFunction = SettableFunctions.ReadOnly;
            return AddressMemWriteValid;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_SIZE_MEM_READ)]
        public IDataAccessor<UInt64> SizeMemRead(System.Collections.IList args)
        {
            // Size of the read access, stored with iDatLength on the same access object as
            // AddressMemRead but guarded by its own LengthValid bit, so address and size can be
            // set and checked independently.
            SimpleDataAccessor<UInt64> SizeMemRead = new SimpleDataAccessor<UInt64>();
            SizeMemRead.SetSetterFunction(delegate(Pair<IObjectBase, UInt64> Par)
            {
                IObjectBase Access = GetOpcodeMemReadAccess(Par.First);
                OpcodeTools.OpcodeAccessFlags flags = (OpcodeTools.OpcodeAccessFlags)iDatFlags.GetValue(Access);
                // Setting the size also creates the read access object if needed, so it does not
                // depend on an address having been set first.
                flags |= OpcodeTools.OpcodeAccessFlags.LengthValid;
                iDatFlags.SetValue(Access, (uint)flags);
                return iDatLength.SetValue(Access, Par.Second);
            });
            SizeMemRead.SetGetterFunction(delegate(IObjectBase iObject)
            {
                // Throws MissingMemberException when no read access object exists or LengthValid
                // is clear.
                IObjectBase Access = iRelOpcodeAccessMemRead.Children(iObject).LastOrDefault();
                if (Access == null)
                    throw new MissingMemberException();

                OpcodeTools.OpcodeAccessFlags flags = (OpcodeTools.OpcodeAccessFlags)iDatFlags.GetValue(Access);
                if ((flags & OpcodeTools.OpcodeAccessFlags.LengthValid) == 0)
                    throw new MissingMemberException();

                return iDatLength.GetValue(Access);
            });
            return SizeMemRead;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_SIZE_MEM_READ_VALID)]
        public IDataAccessor<bool> SizeMemReadValid(System.Collections.IList args)
        {
            SimpleDataAccessor<Boolean> SizeMemReadValid = new SimpleDataAccessor<Boolean>();
            // False when no read access object exists or its LengthValid bit is clear.
            SizeMemReadValid.SetGetterFunction(delegate(IObjectBase iObject)
            {
                IObjectBase Access = iRelOpcodeAccessMemRead.Children(iObject).LastOrDefault();
                if (Access == null) return false;
                OpcodeTools.OpcodeAccessFlags flags = (OpcodeTools.OpcodeAccessFlags)iDatFlags.GetValue(Access);
                return ((flags & OpcodeTools.OpcodeAccessFlags.LengthValid) == 0) ? false : true; 
            });
            SizeMemReadValid.SettableFunction = SettableFunctions.ReadOnly;

            return SizeMemReadValid;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_SIZE_MEM_WRITE)]
        public IDataAccessor<UInt64> SizeMemWrite(System.Collections.IList args)
        {
            SimpleDataAccessor<UInt64> SizeMemWrite = new SimpleDataAccessor<UInt64>();
            // Write-side counterpart of SizeMemRead, using GetOpcodeMemWriteAccess and the
            // LengthValid bit.
            SizeMemWrite.SetSetterFunction(delegate(Pair<IObjectBase, UInt64> Par)
            {
                IObjectBase Access = GetOpcodeMemWriteAccess(Par.First);
                OpcodeTools.OpcodeAccessFlags flags = (OpcodeTools.OpcodeAccessFlags)iDatFlags.GetValue(Access);
                flags |= OpcodeTools.OpcodeAccessFlags.LengthValid;
                iDatFlags.SetValue(Access, (uint)flags);
                return iDatLength.SetValue(Access, Par.Second);
            });
            SizeMemWrite.SetGetterFunction(delegate(IObjectBase iObject)
            {
                IObjectBase Access = iRelOpcodeAccessMemWrite.Children(iObject).LastOrDefault();
                if (Access == null)
                    throw new MissingMemberException();

                OpcodeTools.OpcodeAccessFlags flags = (OpcodeTools.OpcodeAccessFlags)iDatFlags.GetValue(Access);
                if ((flags & OpcodeTools.OpcodeAccessFlags.LengthValid) == 0)
                    throw new MissingMemberException();

                return iDatLength.GetValue(Access);
            });
            return SizeMemWrite;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_SIZE_MEM_WRITE_VALID)]
        public IDataAccessor<bool> SizeMemWriteValid(System.Collections.IList args)
        {
            SimpleDataAccessor<Boolean> SizeMemWriteValid = new SimpleDataAccessor<Boolean>();
            // False when no write access object exists or its LengthValid bit is clear.
            SizeMemWriteValid.SetGetterFunction(delegate(IObjectBase iObject)
            {
                IObjectBase Access = iRelOpcodeAccessMemWrite.Children(iObject).LastOrDefault();
                if (Access == null) return false;
                OpcodeTools.OpcodeAccessFlags flags = (OpcodeTools.OpcodeAccessFlags)iDatFlags.GetValue(Access);
                return ((flags & OpcodeTools.OpcodeAccessFlags.LengthValid) == 0) ? false : true; 
            });
            SizeMemWriteValid.SettableFunction = SettableFunctions.ReadOnly;
            return SizeMemWriteValid;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_CODE)]
        public IDataAccessor<IList<Byte>> Code(System.Collections.IList args)
        {
            // The code bytes live on the code object; the redirection applies the code accessor to
            // the opcode's first code child.
            RedirectionDataAccessor<IList<Byte>> Code = new RedirectionDataAccessor<IList<byte>>(iDatCode, delegate(IObjectBase iObject)
            {
                // First throws InvalidOperationException when the opcode has no code child.
                return iRelOpcodeCode.Children(iObject).First();
            });
            return Code;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_CONTENT)]
        public IDataAccessor<IList<Byte>> Content(System.Collections.IList args)
        {
            // Content is the same value as Code; a new redirecting accessor is returned on each
            // call.
            return Code(args);
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ACTION_PREPARE)]
        public IDataAccessor<String> ActionPrepare(System.Collections.IList args)
        {
            SimpleDataAccessor<String> ActionPrepare = new SimpleDataAccessor<String>();
            // Combined prepare text, format part first, built the same way as the string that
            // GetOpcodeInformation compiles.
            ActionPrepare.SetGetterFunction(delegate(IObjectBase iObject)
            {
                IObjectBase iObjectOpcodeCode = iRelOpcodeCode.Children(iObject).First();
                IObjectBase iObjectOpcodeInfo = iRelOpcodeInfo.Children(iObjectOpcodeCode).First();
                IObjectBase iObjectOpcodeFormat = iRelOpcodeFormat.Children(iObjectOpcodeInfo).First();
                // A null part becomes an empty string in the concatenation, so the separator
                // appears even when one side has no text.
                return iDatActionPrepare.GetValue(iObjectOpcodeFormat) + "; " + iDatActionPrepare.GetValue(iObjectOpcodeInfo);
            });
            ActionPrepare.SettableFunction = SettableFunctions.ReadOnly;

            return ActionPrepare;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ACTION_PREPARE + OpcodeDataNames.Common.SUFFIX_ACTION)]
        public IDataAccessor<Object> ActionPrepare2(System.Collections.IList args)
        {
            SimpleDataAccessor<Object> ActionPrepare2 = new SimpleDataAccessor<Object>();
            ActionPrepare2.SetGetterFunction(delegate(IObjectBase iObject)
            {
                IObjectBase iObjectOpcodeCode = iRelOpcodeCode.Children(iObject).First();
                IObjectBase iObjectOpcodeInfo = iRelOpcodeInfo.Children(iObjectOpcodeCode).First();
                // Returns the compiled prepare action from the shared cache instead of the text.
                return GetOpcodeInformation(iObjectOpcodeInfo).ActionPrepare;
            });
            ActionPrepare2.SettableFunction = SettableFunctions.ReadOnly;

            return ActionPrepare2;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ACTION_EXECUTE)]
        public IDataAccessor<String> ActionExecute(System.Collections.IList args)
        {
            // Execute text is read from the info object reached through the code relation; First
            // throws if either link is missing.
            RedirectionDataAccessor<String> AccessorExecute = new RedirectionDataAccessor<String>(iDatActionExecute, delegate(IObjectBase iObject)
            {
                return iRelOpcodeInfo.Children(iRelOpcodeCode.Children(iObject).First()).First();
            });
            return AccessorExecute;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ACTION_EXECUTE+OpcodeDataNames.Common.SUFFIX_ACTION)]
        public IDataAccessor<Object> ActionExecute2(System.Collections.IList args)
        {
            SimpleDataAccessor<Object> AccessorExecute2 = new SimpleDataAccessor<Object>();
            AccessorExecute2.SetGetterFunction(delegate(IObjectBase iObject)
            {
                IObjectBase iObjectOpcodeCode = iRelOpcodeCode.Children(iObject).First();
                IObjectBase iObjectOpcodeInfo = iRelOpcodeInfo.Children(iObjectOpcodeCode).First();
                // Compiled execute action from the cache, built from the same info object's text.
                return GetOpcodeInformation(iObjectOpcodeInfo).ActionExecute;
            });
            AccessorExecute2.SettableFunction = SettableFunctions.ReadOnly;

            return AccessorExecute2;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ACTION_POST)]
        public IDataAccessor<String> ActionPost(System.Collections.IList args)
        {
            // Post text lives on the info object, reached the same way as the execute text.
            RedirectionDataAccessor<String> ActionPost = new RedirectionDataAccessor<String>(iDatActionPost, delegate(IObjectBase iObject)
            {
                return iRelOpcodeInfo.Children(iRelOpcodeCode.Children(iObject).First()).First();
            });
            return ActionPost;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ACTION_POST + OpcodeDataNames.Common.SUFFIX_ACTION)]
        public IDataAccessor<Object> ActionPost2(System.Collections.IList args)
        {
            SimpleDataAccessor<Object> ActionPost2 = new SimpleDataAccessor<Object>();
            ActionPost2.SetGetterFunction(delegate(IObjectBase iObject)
            {
                IObjectBase iObjectOpcodeCode = iRelOpcodeCode.Children(iObject).First();
                IObjectBase iObjectOpcodeInfo = iRelOpcodeInfo.Children(iObjectOpcodeCode).First();
                // Compiled post action from the cache.
                return GetOpcodeInformation(iObjectOpcodeInfo).ActionPost;
            });
            ActionPost2.SettableFunction = SettableFunctions.ReadOnly;

            return ActionPost2;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ACTION_CONDITION_POSITIVE)]
        public IDataAccessor<String> ActionConditionPositive(System.Collections.IList args)
        {
            // Positive condition text, read from the info object.
            RedirectionDataAccessor<String> ActionConditionPositive = new RedirectionDataAccessor<String>(iDatActionConditionPositive, delegate(IObjectBase iObject)
            {
                return iRelOpcodeInfo.Children(iRelOpcodeCode.Children(iObject).First()).First();
            });
            return ActionConditionPositive;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ACTION_CONDITION_POSITIVE + OpcodeDataNames.Common.SUFFIX_ACTION)]
        public IDataAccessor<Object> ActionConditionPositive2(System.Collections.IList args)
        {
            SimpleDataAccessor<Object> ActionConditionPositive2 = new SimpleDataAccessor<Object>();
            ActionConditionPositive2.SetGetterFunction(delegate(IObjectBase iObject)
            {
                IObjectBase iObjectOpcodeCode = iRelOpcodeCode.Children(iObject).First();
                IObjectBase iObjectOpcodeInfo = iRelOpcodeInfo.Children(iObjectOpcodeCode).First();
                // Compiled positive condition action from the cache.
                return GetOpcodeInformation(iObjectOpcodeInfo).ActionConditionPositive;
            });
            ActionConditionPositive2.SettableFunction = SettableFunctions.ReadOnly;

            return ActionConditionPositive2;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ACTION_CONDITION_NEGATIVE)]
        public IDataAccessor<String> ActionConditionNegative(System.Collections.IList args)
        {
            // Negative condition text, read from the info object.
            RedirectionDataAccessor<String> ActionConditionNegative = new RedirectionDataAccessor<String>(iDatActionConditionNegative, delegate(IObjectBase iObject)
            {
                return iRelOpcodeInfo.Children(iRelOpcodeCode.Children(iObject).First()).First();
            });
            return ActionConditionNegative;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ACTION_CONDITION_NEGATIVE + OpcodeDataNames.Common.SUFFIX_ACTION)]
        public IDataAccessor<Object> ActionConditionNegative2(System.Collections.IList args)
        {
            SimpleDataAccessor<Object> ActionConditionNegative2 = new SimpleDataAccessor<Object>();
            ActionConditionNegative2.SetGetterFunction(delegate(IObjectBase iObject)
            {
                IObjectBase iObjectOpcodeCode = iRelOpcodeCode.Children(iObject).First();
                IObjectBase iObjectOpcodeInfo = iRelOpcodeInfo.Children(iObjectOpcodeCode).First();
                // Compiled negative condition action from the cache.
                return GetOpcodeInformation(iObjectOpcodeInfo).ActionConditionNegative;
            });
            ActionConditionNegative2.SettableFunction = SettableFunctions.ReadOnly;

            return ActionConditionNegative2;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ACTION_SKIP)]
        public IDataAccessor<String> ActionSkip(System.Collections.IList args)
        {
            // Skip text, read from the info object.
            RedirectionDataAccessor<String> AccessorSkip = new RedirectionDataAccessor<String>(iDatActionSkip, delegate(IObjectBase iObject)
            {
                return iRelOpcodeInfo.Children(iRelOpcodeCode.Children(iObject).First()).First();
            });
            return AccessorSkip;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ACTION_SKIP + OpcodeDataNames.Common.SUFFIX_ACTION)]
        public IDataAccessor<Object> ActionSkip2(System.Collections.IList args)
        {
            SimpleDataAccessor<Object> AccessorSkip2 = new SimpleDataAccessor<Object>();
            AccessorSkip2.SetGetterFunction(delegate(IObjectBase iObject)
            {
                IObjectBase iObjectOpcodeCode = iRelOpcodeCode.Children(iObject).First();
                IObjectBase iObjectOpcodeInfo = iRelOpcodeInfo.Children(iObjectOpcodeCode).First();
                // Compiled skip action from the cache.
                return GetOpcodeInformation(iObjectOpcodeInfo).ActionSkip;
            });
            AccessorSkip2.SettableFunction = SettableFunctions.ReadOnly;

            return AccessorSkip2;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ACTION_GENERATE)]
        public IDataAccessor<String> ActionGenerate(System.Collections.IList args)
        {
            // Combined generate text with the info part first and the format part second, the
            // opposite order to ActionPrepare.
            SimpleDataAccessor<String> ActionGenerate = new SimpleDataAccessor<String>();
            ActionGenerate.SetGetterFunction(delegate(IObjectBase iObject)
            {
                IObjectBase iObjectOpcodeCode = iRelOpcodeCode.Children(iObject).First();
                IObjectBase iObjectOpcodeInfo = iRelOpcodeInfo.Children(iObjectOpcodeCode).First();
                IObjectBase iObjectOpcodeFormat = iRelOpcodeFormat.Children(iObjectOpcodeInfo).First();
                return iDatActionGenerate.GetValue(iObjectOpcodeInfo) + "; " + iDatActionGenerate.GetValue(iObjectOpcodeFormat);
            });

            return ActionGenerate;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ACTION_GENERATE + OpcodeDataNames.Common.SUFFIX_ACTION)]
        public IDataAccessor<Object> ActionGenerate2(System.Collections.IList args)
        {
            SimpleDataAccessor<Object> ActionGenerate2 = new SimpleDataAccessor<Object>();
            ActionGenerate2.SetGetterFunction(delegate(IObjectBase iObject)
            {
                IObjectBase iObjectOpcodeCode = iRelOpcodeCode.Children(iObject).First();
                IObjectBase iObjectOpcodeInfo = iRelOpcodeInfo.Children(iObjectOpcodeCode).First();
                // Compiled generate action, built from the same combined text.
                return GetOpcodeInformation(iObjectOpcodeInfo).ActionGenerate;
            });
            ActionGenerate2.SettableFunction = SettableFunctions.ReadOnly;
            return ActionGenerate2;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ACTION_VALIDATE)]
        public IDataAccessor<String> ActionValidate(System.Collections.IList args)
        {
            // Validate text is read from the info object alone, with no format part.
            SimpleDataAccessor<String> ActionValidate = new SimpleDataAccessor<String>();
            ActionValidate.SetGetterFunction(delegate(IObjectBase iObject)
            {
                IObjectBase iObjectOpcodeCode = iRelOpcodeCode.Children(iObject).First();
                IObjectBase iObjectOpcodeInfo = iRelOpcodeInfo.Children(iObjectOpcodeCode).First();
                return iDatActionValidate.GetValue(iObjectOpcodeInfo);
            });
            return ActionValidate;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_ACTION_VALIDATE + OpcodeDataNames.Common.SUFFIX_ACTION)]
        public IDataAccessor<Object> ActionValidate2(System.Collections.IList args)
        {
            SimpleDataAccessor<Object> AccessorValidate2 = new SimpleDataAccessor<Object>();
            AccessorValidate2.SetGetterFunction(delegate(IObjectBase iObject)
            {
                IObjectBase iObjectOpcodeCode = iRelOpcodeCode.Children(iObject).First();
                IObjectBase iObjectOpcodeInfo = iRelOpcodeInfo.Children(iObjectOpcodeCode).First();
                // Compiled validate action from the cache.
                return GetOpcodeInformation(iObjectOpcodeInfo).ActionValidate;
            });
            AccessorValidate2.SettableFunction = SettableFunctions.ReadOnly;
            return AccessorValidate2;
        }
        [DataAccessorProvider(OpcodeDataNames.Relation.ATTRIBUTE_OPCODE_NEXT)]
        public IDataAccessor<IObjectBase> OpcodeNext(System.Collections.IList args)
        {
            // Plain successor: slot 0 of the successor relation, or null when there are no
            // children.
            SimpleDataAccessor<IObjectBase> AccessorOpcodeNext = new SimpleDataAccessor<IObjectBase>();
            AccessorOpcodeNext.SetGetterFunction(delegate(IObjectBase iObject)
            {
                // No flags are checked here, unlike the execution, branch and call views of the
                // same slots.
                return iRelOpcode.Children(iObject).FirstOrDefault();
            });
            AccessorOpcodeNext.SetSetterFunction(delegate(Pair<IObjectBase, IObjectBase> Pair)
            {
                // The current children are copied so the other slots are kept; slot 0 is replaced
                // if present, otherwise the new opcode becomes the first child.
                List<IObjectBase> Children = new List<IObjectBase>(iRelOpcode.Children(Pair.First));
                if (0 < Children.Count) Children[0] = Pair.Second;
                else Children.Add(Pair.Second);
                return iRelOpcode.Set(Pair.First, Children);
            });
            return AccessorOpcodeNext;
        }
        [DataAccessorProvider(OpcodeDataNames.Relation.ATTRIBUTE_OPCODE_NEXT_EXECUTION)]
        public IDataAccessor<IObjectBase> OpcodeNextExecution(System.Collections.IList args)
        {
            SimpleDataAccessor<IObjectBase> AccessorOpcodeNextExecution = new SimpleDataAccessor<IObjectBase>();
            // Opcodes carrying Skip or SkipSequence, either bit, have no execution successor here:
            // the getter returns null and the setter returns Result.Error without touching the
            // relation.
            OpcodeFlags SpecialHandlingFlags = OpcodeFlags.Skip | OpcodeFlags.SkipSequence;
            AccessorOpcodeNextExecution.SetGetterFunction(delegate(IObjectBase iObject)
            {
                OpcodeFlags flgs = (OpcodeFlags)iDatFlagsClient.GetValue(iObject);
                if ((flgs & SpecialHandlingFlags) != 0) return null;
                // Otherwise the execution successor is slot 0, the same slot OpcodeNext uses.
                return iRelOpcode.Children(iObject).FirstOrDefault();
            });
            AccessorOpcodeNextExecution.SetSetterFunction(delegate(Pair<IObjectBase, IObjectBase> Pair)
            {
                OpcodeFlags flgs = (OpcodeFlags)iDatFlagsClient.GetValue(Pair.First);
                if ((flgs & SpecialHandlingFlags) != 0) return Result.Error;
                List<IObjectBase> Children = new List<IObjectBase>(iRelOpcode.Children(Pair.First));
                if (0 < Children.Count) Children[0] = Pair.Second;
                else Children.Add(Pair.Second);
                return iRelOpcode.Set(Pair.First, Children);
            });
            return AccessorOpcodeNextExecution;
        }
        [DataAccessorProvider(OpcodeDataNames.Relation.ATTRIBUTE_OPCODE_NEXT_POSITIVE)]
        public IDataAccessor<IObjectBase> OpcodeNextPositive(System.Collections.IList args)
        {
            SimpleDataAccessor<IObjectBase> AccessorOpcodeNext = new SimpleDataAccessor<IObjectBase>();
            // Positive and negative successors exist only for opcodes with BranchConditional;
            // otherwise the getter yields null and the setter Result.Error.
            OpcodeFlags SpecialHandlingFlags = OpcodeFlags.BranchConditional;
            AccessorOpcodeNext.SetGetterFunction(delegate(IObjectBase iObject)
            {
                OpcodeFlags flgs = (OpcodeFlags)iDatFlagsClient.GetValue(iObject);
                if ((flgs & SpecialHandlingFlags) == 0) return null;
                // The positive target is slot 1; ElementAtOrDefault gives null when fewer than two
                // children exist.
                return iRelOpcode.Children(iObject).ElementAtOrDefault(1);
            });
            AccessorOpcodeNext.SetSetterFunction(delegate(Pair<IObjectBase, IObjectBase> Pair)
            {
                OpcodeFlags flgs = (OpcodeFlags)iDatFlagsClient.GetValue(Pair.First);
                if ((flgs & SpecialHandlingFlags) == 0) return Result.Error;
                List<IObjectBase> Children = new List<IObjectBase>(iRelOpcode.Children(Pair.First));
                // With more than two children slot 1 is replaced in place. Otherwise the slots are
                // padded around the target: no children becomes [null, target, null], one child
                // [old, target, null], and two children [old0, target, null].
                if (2 < Children.Count) Children[1] = Pair.Second;
                else
                {
                    if (0 == Children.Count)
                    {
                        Children.Add(null);
                        Children.Add(Pair.Second);
                        Children.Add(null);
                    }
                    else if (1 == Children.Count)
                    {
                        Children.Add(Pair.Second);
                        Children.Add(null);
                    }
                    else
                    {
                        Children[1] = Pair.Second;
                        Children.Add(null);
                    }
                }

                return iRelOpcode.Set(Pair.First, Children);
            });
            return AccessorOpcodeNext;
        }
        [DataAccessorProvider(OpcodeDataNames.Relation.ATTRIBUTE_OPCODE_NEXT_NEGATIVE)]
        public IDataAccessor<IObjectBase> OpcodeNextNegative(System.Collections.IList args)
        {
            SimpleDataAccessor<IObjectBase> AccessorOpcodeNext = new SimpleDataAccessor<IObjectBase>();
            OpcodeFlags SpecialHandlingFlags = OpcodeFlags.BranchConditional;
            AccessorOpcodeNext.SetGetterFunction(delegate(IObjectBase iObject)
            {
                OpcodeFlags flgs = (OpcodeFlags)iDatFlagsClient.GetValue(iObject);
                if ((flgs & SpecialHandlingFlags) == 0) return null;
                // The negative target is slot 0, shared with the plain successor.
                return iRelOpcode.Children(iObject).ElementAtOrDefault(0);
            });
            AccessorOpcodeNext.SetSetterFunction(delegate(Pair<IObjectBase, IObjectBase> Pair)
            {
                OpcodeFlags flgs = (OpcodeFlags)iDatFlagsClient.GetValue(Pair.First);
                if ((flgs & SpecialHandlingFlags) == 0) return Result.Error;
                List<IObjectBase> Children = new List<IObjectBase>(iRelOpcode.Children(Pair.First));
                // With more than two children slot 0 is replaced. Otherwise no children becomes
                // [target, null, null], one child [target, null, null], and two children [target,
                // old1, null].
                if (2 < Children.Count) Children[0] = Pair.Second;
                else
                {
                    if (0 == Children.Count)
                    {
                        Children.Add(Pair.Second);
                        Children.Add(null);
                        Children.Add(null);
                    }
                    else if (1 == Children.Count)
                    {
                        Children[0] = Pair.Second;
                        Children.Add(null);
                        Children.Add(null);
                    }
                    else
                    {
                        Children[0] = Pair.Second;
                        Children.Add(null);
                    }
                }

                return iRelOpcode.Set(Pair.First, Children);
            });
            return AccessorOpcodeNext;
        }
        [DataAccessorProvider(OpcodeDataNames.Relation.ATTRIBUTE_OPCODE_NEXT_CALL)]
        public IDataAccessor<IObjectBase> OpcodeNextCall(System.Collections.IList args)
        {
            SimpleDataAccessor<IObjectBase> AccessorOpcodeNextCall = new SimpleDataAccessor<IObjectBase>();
            // A call target requires both BranchCall and BranchCallLocal, tested by equality after
            // masking, unlike the any-bit tests above; with only one of them set the getter
            // returns null and the setter Result.Error.
            OpcodeFlags SpecialHandlingFlags = OpcodeFlags.BranchCall | OpcodeFlags.BranchCallLocal;
            AccessorOpcodeNextCall.SetGetterFunction(delegate(IObjectBase iObject)
            {
                OpcodeFlags flgs = (OpcodeFlags)iDatFlagsClient.GetValue(iObject);
                if (SpecialHandlingFlags != (flgs & SpecialHandlingFlags)) return null;
                // The call target is slot 1.
                return iRelOpcode.Children(iObject).ElementAtOrDefault(1);
            });
            AccessorOpcodeNextCall.SetSetterFunction(delegate(Pair<IObjectBase, IObjectBase> Pair)
            {
                OpcodeFlags flgs = (OpcodeFlags)iDatFlagsClient.GetValue(Pair.First);
                if (SpecialHandlingFlags != (flgs & SpecialHandlingFlags)) return Result.Error;
                List<IObjectBase> Children = new List<IObjectBase>(iRelOpcode.Children(Pair.First));
                // With two or more children slot 1 is replaced; no children becomes [null,
                // target], and one child becomes [old, target].
                if (1 < Children.Count) Children[1] = Pair.Second;
                else
                {
                    if (0 == Children.Count)
                    {
                        Children.Add(null);
                        Children.Add(Pair.Second);
                    }
                    else Children.Add(Pair.Second);
                }

                return iRelOpcode.Set(Pair.First, Children);
            });
            return AccessorOpcodeNextCall;
        }
        [DataAccessorProvider(OpcodeDataNames.Relation.ATTRIBUTE_OPCODE_NEXT_CONTINUOUS)]
        public IDataAccessor<IObjectBase> OpcodeNextContinuous(System.Collections.IList args)
        {
            SimpleDataAccessor<IObjectBase> AccessorOpcodeNextContinuous = new SimpleDataAccessor<IObjectBase>();
            // The continuation slot depends on the flags: slot 0 when both call bits are set, slot
            // 2 when both BranchConditional and Skip are set. Each group needs all of its bits,
            // and the call group is tested first.
            OpcodeFlags SpecialHandlingFlagsBranch = OpcodeFlags.BranchCall | OpcodeFlags.BranchCallLocal;
            OpcodeFlags SpecialHandlingFlagsCondition = OpcodeFlags.BranchConditional | OpcodeFlags.Skip;
            AccessorOpcodeNextContinuous.SetGetterFunction(delegate(IObjectBase iObject)
            {
                OpcodeFlags flgs = (OpcodeFlags)iDatFlagsClient.GetValue(iObject);
                if (SpecialHandlingFlagsBranch == (flgs & SpecialHandlingFlagsBranch))
                    return iRelOpcode.Children(iObject).ElementAtOrDefault(0);
                else if (SpecialHandlingFlagsCondition == (flgs & SpecialHandlingFlagsCondition))
                    return iRelOpcode.Children(iObject).ElementAtOrDefault(2);
                // Neither group fully set means there is no continuation.
                return null;
            });
            AccessorOpcodeNextContinuous.SetSetterFunction(delegate(Pair<IObjectBase, IObjectBase> Pair)
            {
                OpcodeFlags flgs = (OpcodeFlags)iDatFlagsClient.GetValue(Pair.First);
                // Unlike the other successor setters, this one does not return Result.Error for
                // other flags; the children are written back unchanged in that case.
                List<IObjectBase> Children = new List<IObjectBase>(iRelOpcode.Children(Pair.First));
                if (SpecialHandlingFlagsBranch == (flgs & SpecialHandlingFlagsBranch))
                {
                    // Call case: with two or more children slot 0 is replaced; no children becomes
                    // [target, null], and one child becomes [target, null], replacing the old
                    // first entry.
                    if (1 < Children.Count) Children[0] = Pair.Second;
                    else
                    {
                        if (0 == Children.Count)
                        {
                            Children.Add(Pair.Second);
                            Children.Add(null);
                        }
                        else
                        {
                            Children[0] = Pair.Second;
                            Children.Add(null);
                        }
                    }
                }
                else if (SpecialHandlingFlagsCondition == (flgs & SpecialHandlingFlagsCondition))
                {
                    // Conditional skip case: with three or more children slot 2 is replaced; no
                    // children becomes [null, null, target], one child [old, null, target], and
                    // two children [old0, old1, target].
                    if (2 < Children.Count) Children[2] = Pair.Second;
                    else
                    {
                        if (0 == Children.Count)
                        {
                            Children.Add(null);
                            Children.Add(null);
                            Children.Add(Pair.Second);
                        }
                        else if (1 == Children.Count)
                        {
                            Children.Add(null);
                            Children.Add(Pair.Second);
                        }
                        else Children.Add(Pair.Second);
                    }
                }

                // The copied list, changed or not, replaces the relation's children.
                return iRelOpcode.Set(Pair.First, Children);
            });
            return AccessorOpcodeNextContinuous;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_SEQUENCE_NAME)]
        public IDataAccessor<String> SequenceName(System.Collections.IList args)
        {
            // Sequence name from the info object. It is stored there rather than on the opcode,
            // and code objects can be shared between opcodes, so it is read-only here.
            RedirectionDataAccessor<String> SequenceName = new RedirectionDataAccessor<String>(iDatSequenceName, delegate(IObjectBase iObject)
            {
                return iRelOpcodeInfo.Children(iRelOpcodeCode.Children(iObject).First()).First();
            });
            SequenceName.SettableFunction = SettableFunctions.ReadOnly;

            return SequenceName;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_SEQUENCE_ARGUMENTS)]
        public IDataAccessor<IList<String>> SequenceArguments(System.Collections.IList args)
        {
            // Sequence arguments, read-only from the same info object.
            RedirectionDataAccessor<IList<String>> SequenceArguments = new RedirectionDataAccessor<IList<String>>(iDatSequenceArguments, delegate(IObjectBase iObject)
            {
                return iRelOpcodeInfo.Children(iRelOpcodeCode.Children(iObject).First()).First();
            });
            SequenceArguments.SettableFunction = SettableFunctions.ReadOnly;

            return SequenceArguments;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_PARAMETER)]
        public IDataAccessor<IList<String>> Parameter(System.Collections.IList args)
        {
            // Parameter names come from the info object's parameter children in relation order; a
            // new list is built on each read.
            SimpleDataAccessor<IList<String>> Parameter = new SimpleDataAccessor<IList<String>>();
            Parameter.SetGetterFunction(delegate(IObjectBase obj)
            {
                List<string> list = new List<string>();
                IObjectBase iObjectOpcodeCode = iRelOpcodeCode.Children(obj).FirstOrDefault();
                IObjectBase iObjectOpcodeInfo = iRelOpcodeInfo.Children(iObjectOpcodeCode).FirstOrDefault();
                // One name per parameter child, read with the same name accessor that opcodes use.
                foreach (IObjectBase parameter in iRelParameter.Children(iObjectOpcodeInfo))
                {
                    list.Add(iDatName.GetValue(parameter));
                }
                return list;
            });
            Parameter.SettableFunction = SettableFunctions.ReadOnly;
            return Parameter;
        }
        [DataAccessorProvider(OpcodeDataNames.Common.ATTRIBUTE_PARAMETER_TYPE)]
        public IDataAccessor<IList<Type>> ParameterType(System.Collections.IList args)
        {
            SimpleDataAccessor<IList<Type>> ParameterType = new SimpleDataAccessor<IList<Type>>();
            ParameterType.SetGetterFunction(delegate(IObjectBase obj)
            {
                List<Type> list = new List<Type>();
                IObjectBase iObjectOpcodeCode = iRelOpcodeCode.Children(obj).FirstOrDefault();
                IObjectBase iObjectOpcodeInfo = iRelOpcodeInfo.Children(iObjectOpcodeCode).FirstOrDefault();
                foreach (IObjectBase parameter in iRelParameter.Children(iObjectOpcodeInfo))
                {
                    // Each parameter's stored type name is resolved with Type.GetType, which
                    // returns null for a name it cannot resolve. The list can therefore hold null
                    // entries, and its length still matches that of the Parameter list.
                    list.Add(Type.GetType(iDatType.GetValue(parameter)));
                }
                return list;
            });
            ParameterType.SettableFunction = SettableFunctions.ReadOnly;
            return ParameterType;
        }
        [DataAccessorProvider]
        public IDataAccessor<bool> IsDeleted()
        {
            // The deletion flag is exposed through GetIsDeleted and SetIsDeleted.
            FunctorBasedDataAccessor<bool> DataAccessorIsDeleted
                = new FunctorBasedDataAccessor<bool>(GetIsDeleted, SetIsDeleted);
            return DataAccessorIsDeleted;
        }
        private Boolean GetIsDeleted(IObjectBase obj)
        {
            // Only a true Bool3 reads as deleted; false and any other state read as not deleted.
            if (datIsDeleted.GetValue(obj).IsTrue) return true;
            return false;
        }
        private IResult SetIsDeleted(IObjectBase obj, Boolean value)
        {
            // Marking deleted cascades: first code objects used by this opcode alone, then every
            // access object, then every condition object, and the opcode itself last. Only the
            // result of that last write is returned. Clearing the mark touches just the opcode, so
            // dependent objects stay marked.
            if (value)
            {
                // The children are copied into a list before marking begins.
                List<IObjectBase> OpcodeCodes = new List<IObjectBase>(iRelOpcodeCode.Children(obj));
                for (int i = 0; i < OpcodeCodes.Count; i++)
                {
                    IEnumerable<IObjectBase> OpcodesSharingCode = iRelOpcodeCodeInverse.Children(OpcodeCodes[i]);
                    // A code object is marked only when fewer than two opcodes refer to it.
                    // Example: a code object shared by two opcodes yields a count of 2, so
                    // deleting one of them leaves it unmarked.
                    if (2 > OpcodesSharingCode.Count())
                        datIsDeleted.SetValue(OpcodeCodes[i], Bool3.True);
                }

                // Access and condition objects are marked without a sharing check.
                List<IObjectBase> OpcodeAccesses = new List<IObjectBase>(iRelOpcodeAccess.Children(obj));
                for (int Index = 0; OpcodeAccesses.Count > Index; Index++)
                    datIsDeleted.SetValue(OpcodeAccesses[Index], Bool3.True);

                List<IObjectBase> OpcodeConditions = new List<IObjectBase>(iRelOpcodeCondition.Children(obj));
                for (int Index = 0; OpcodeConditions.Count > Index; Index++)
                    datIsDeleted.SetValue(OpcodeConditions[Index], Bool3.True);

                // The opcode's own mark is written after its dependents, and its result is what
                // the caller receives.
                return datIsDeleted.SetValue(obj, Bool3.True);
            }
            else return datIsDeleted.SetValue(obj, Bool3.False);
        }

        /// <summary>
        /// Returns the last write access object of the opcode, generating and linking a new one
        /// when there is none. The AddressMemWrite and SizeMemWrite setters call it so that the
        /// object exists before flags and values are stored on it.
        /// </summary>
        private IObjectBase GetOpcodeMemWriteAccess(IObjectBase iObject)
        {
            IObjectBase iRet = iRelOpcodeAccessMemWrite.Children(iObject).LastOrDefault();
            if (null != iRet) return iRet;

            iRet = iGenOpcodeAccess.Generate();
            // The MemWriteAccess bit is what makes the write-filtered relation list the new
            // object, so the next lookup finds it instead of generating another. The flags start
            // with only that bit, which leaves AddressValid and LengthValid clear.
            iDatFlags.SetValue(iRet, (UInt32)OpcodeTools.OpcodeAccessFlags.MemWriteAccess);
            // Adds the new object to the unfiltered access relation that both filtered views read
            // from.
            iRelOpcodeAccess.Add(iRet, iObject, null);

            return iRet;
        }
        /// <summary>
        /// Read-side twin of GetOpcodeMemWriteAccess; it tags new objects with MemReadAccess so the
        /// read filter lists them.
        /// </summary>
        private IObjectBase GetOpcodeMemReadAccess(IObjectBase iObject)
        {
            IObjectBase iRet = iRelOpcodeAccessMemRead.Children(iObject).LastOrDefault();
            if (null != iRet) return iRet;

            iRet = iGenOpcodeAccess.Generate();
            iDatFlags.SetValue(iRet, (UInt32)OpcodeTools.OpcodeAccessFlags.MemReadAccess);
            iRelOpcodeAccess.Add(iRet, iObject, null);

            return iRet;
        }
        /// <summary>
        /// Returns the last condition object of the opcode, or generates and links one. The
        /// positive and negative address providers call it from getters as well as setters, so
        /// reading those values can create a condition object.
        /// </summary>
        private IObjectBase GetOpcodeCondition(IObjectBase iObject)
        {
            IObjectBase iRet = iRelOpcodeCondition.Children(iObject).LastOrDefault();
            if (null != iRet) return iRet;

            // Condition objects get no flags; the relation alone ties them to the opcode.
            iRet = iGenOpcodeCondition.Generate();
            iRelOpcodeCondition.Add(iRet, iObject, null);

            return iRet;
        }
        #endregion
    }
}
