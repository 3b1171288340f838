/*
 * String constants that name the opcode entities, attributes and relations. Code elsewhere asks
 * the data management for accessors and generators by these same names, often written out as
 * literals: Start.Describe reads "Address" and "Name", and OpcodeModificationGenerator writes
 * "Length". If you change a value here, change those literals too. Common holds the names of
 * attributes on one opcode object, and Relation holds the names of links between opcodes and of
 * the other relations.
 */
namespace torneTec.EIF.Datamanager.Opcode.Data
{
    /// <summary>
    /// Names of the opcode entities, their attributes and relations, as the data kernel and the data management know them.
    /// </summary>
    public static class OpcodeDataNames
    {
        /// <summary>
        /// Attribute names read and written on a single opcode object. Start.Describe reads
        /// Address, Name, Length and Code under exactly these strings.
        /// </summary>
        public static class Common
        {
            /// <summary>
            /// Start uses the same string as the name of the opcode generator, and every C_ value
            /// in Relation begins with it.
            /// </summary>
            public const string TYPE_NAMESPACE = "torneTec_EIF_Opcode";
            public const string RELATION_FILTERED = "torneTec_EIF_Filtered";
            /// <summary>
            /// Has the same value as ATTRIBUTE_ACTION, and each ATTRIBUTE_ACTION_* value begins
            /// with it, for example ActionPrepare.
            /// </summary>
            public const string SUFFIX_ACTION = "Action";
            public const string ATTRIBUTE_NAME = "Name";
            public const string ATTRIBUTE_TYPE = "Type";
            public const string ATTRIBUTE_SEQUENCE_NAME = "SequenceName";
            public const string ATTRIBUTE_SEQUENCE_ARGUMENTS = "SequenceArguments";
            public const string ATTRIBUTE_ADDRESS = "Address";
            /// <summary>
            /// Each of AddressNext, AddressNextPositive, AddressNextNegative, AddressMemRead,
            /// AddressMemWrite, SizeMemRead and SizeMemWrite has a companion name that is its own
            /// with Valid appended. AddressNextSkip and AddressEnd have no such companion.
            /// </summary>
            public const string ATTRIBUTE_ADDRESS_NEXT = "AddressNext";
            public const string ATTRIBUTE_ADDRESS_NEXT_VALID = "AddressNextValid";
            public const string ATTRIBUTE_ADDRESS_NEXT_POSITIVE = "AddressNextPositive";
            public const string ATTRIBUTE_ADDRESS_NEXT_POSITIVE_VALID = "AddressNextPositiveValid";
            public const string ATTRIBUTE_ADDRESS_NEXT_NEGATIVE = "AddressNextNegative";
            public const string ATTRIBUTE_ADDRESS_NEXT_NEGATIVE_VALID = "AddressNextNegativeValid";
            public const string ATTRIBUTE_ADDRESS_NEXT_SKIP = "AddressNextSkip";
            public const string ATTRIBUTE_ADDRESS_END = "AddressEnd";
            public const string ATTRIBUTE_ADDRESS_MEM_READ = "AddressMemRead";
            public const string ATTRIBUTE_ADDRESS_MEM_READ_VALID = "AddressMemReadValid";
            public const string ATTRIBUTE_ADDRESS_MEM_WRITE = "AddressMemWrite";
            public const string ATTRIBUTE_ADDRESS_MEM_WRITE_VALID = "AddressMemWriteValid";
            public const string ATTRIBUTE_SIZE_MEM_READ = "SizeMemRead";
            public const string ATTRIBUTE_SIZE_MEM_READ_VALID = "SizeMemReadValid";
            public const string ATTRIBUTE_SIZE_MEM_WRITE = "SizeMemWrite";
            public const string ATTRIBUTE_SIZE_MEM_WRITE_VALID = "SizeMemWriteValid";
            /// <summary>
            /// OpcodeModificationGenerator writes this attribute as the end address minus the start
            /// address, so sequences placed from 0x100 up to 0x104 give a Length of 4.
            /// </summary>
            public const string ATTRIBUTE_LENGTH = "Length";
            public const string ATTRIBUTE_CODE = "Code";
            public const string ATTRIBUTE_CONTENT = "Content";
            public const string ATTRIBUTE_FLAGS = "Flags";
            public const string ATTRIBUTE_IS_DELETED = "IsDeleted";
            public const string ATTRIBUTE_ACTION = "Action";
            public const string ATTRIBUTE_ACTION_PREPARE = "ActionPrepare";
            public const string ATTRIBUTE_ACTION_EXECUTE = "ActionExecute";
            public const string ATTRIBUTE_ACTION_POST = "ActionPost";
            public const string ATTRIBUTE_ACTION_SKIP = "ActionSkip";
            public const string ATTRIBUTE_ACTION_GENERATE = "ActionGenerate";
            public const string ATTRIBUTE_ACTION_VALIDATE = "ActionValidate";
            public const string ATTRIBUTE_ACTION_CONDITION_POSITIVE = "ActionConditionPositive";
            public const string ATTRIBUTE_ACTION_CONDITION_NEGATIVE = "ActionConditionNegative";
            /// <summary>
            /// Start creates each parameter from a name and a type name, using
            /// typeof(ulong).FullName.
            /// </summary>
            public const string ATTRIBUTE_PARAMETER = "Parameter";
            public const string ATTRIBUTE_PARAMETER_TYPE = "ParameterType";
        }

        /// <summary>
        /// The ATTRIBUTE_OPCODE_NEXT* values name the links from one opcode to the next. The C_
        /// values are the full names of the other relations and all carry the TYPE_NAMESPACE
        /// prefix.
        /// </summary>
        public static class Relation
        {
            public const string ATTRIBUTE_OPCODE_NEXT = "OpcodeNext";
            public const string ATTRIBUTE_OPCODE_NEXT_EXECUTION = "OpcodeNextExecution";
            /// <summary>
            /// OpcodeNextPositive and OpcodeNextNegative pair by name with AddressNextPositive and
            /// AddressNextNegative in Common.
            /// </summary>
            public const string ATTRIBUTE_OPCODE_NEXT_POSITIVE = "OpcodeNextPositive";
            public const string ATTRIBUTE_OPCODE_NEXT_NEGATIVE = "OpcodeNextNegative";
            public const string ATTRIBUTE_OPCODE_NEXT_CALL = "OpcodeNextCall";
            public const string ATTRIBUTE_OPCODE_NEXT_CONTINUOUS = "OpcodeNextContinuous";
            public const string C_OPCODE2OPCODE_CODE = "torneTec_EIF_Opcode2Opcode_Code";
            public const string C_OPCODE2OPCODE_CODE_INVERSE = "torneTec_EIF_Opcode2Opcode_CodeInverse";
            public const string C_OPCODE_CODE2OPCODE_INFO = "torneTec_EIF_Opcode_Code2Opcode_Info";
            /// <summary>
            /// C_OPCODE_FORMAT and C_OPCODE_PARAMETER have the same values as the generator names
            /// Start uses to create formats and parameters.
            /// </summary>
            public const string C_OPCODE_FORMAT = "torneTec_EIF_Opcode_Format";
            public const string C_OPCODE_ACCESS = "torneTec_EIF_Opcode_Access";
            public const string C_OPCODE_CONDITION = "torneTec_EIF_Opcode_Condition";
            public const string C_OPCODE_PARAMETER = "torneTec_EIF_Opcode_Parameter";
        }
    }
}
