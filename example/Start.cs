using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using torneTec.EIF.Action;
using TorneTec.Hbc.Data;

namespace torneTec.EIF.Datamanager.Opcode.Example
{
    using Container = torneTec.EIF.Container.Container;
    using OpcodeFlags = torneTec.EIF.Dataobject.Definitions.Opcode.Flags;

    /// <summary>
    /// Does the host's part: loads the plug-in into the host, builds the Handle and Flags containers the way the plug-in's generators
    /// read them, and defines a small 16-bit, big-endian opcode set through the plug-in's own generators.
    /// </summary>
    public class Start
    {
        public Host Host { get; } = new Host();
        public Container Handle { get; } = new Container("Handle", "Handle of the opcode plug-in");
        public Container Flags { get; } = new Container("Flags", "Flags of the opcode plug-in");
        public IDataAspect Management => Host.Access.DataAspect;

        public Start()
        {
            Host.Load(Assembly.Load(new AssemblyName("torneTec.EIF.Datamanager.Opcode")));
            Handle.Add(typeof(Access), Host.Access);
            Handle.Add("DataKernel", typeof(Access), Host.BaseAccess);
            // The opcode infos as top nodes, and each opcode's info as its child (through its code object).
            Handle.Add("torneTec_EIF_Opcode_Info", typeof(IRelationAccessor), Management.GetRelationAccessor("torneTec_EIF_Redirect", Handle,
                Host.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_InfoEntities"),
                Management.GetRelationAccessor("torneTec_EIF_Opcode2Opcode_Info", Handle)));
            Handle.Add("torneTec_EIF_Opcode_Sequence_Info", typeof(IRelationAccessor), Management.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Info", Handle));
            Flags.Add(typeof(FunctionProcessorOpcode<ValueTypeUInt64>.Flags), FunctionProcessorOpcode<ValueTypeUInt64>.Flags.endian_big);
        }

        public IGenerator<IObjectBase> Generator(string name, params object[] args) => Management.GetGenerator<IObjectBase>(name, args);

        public IGenerator<IObjectBase> OpcodeGenerator => Generator("torneTec_EIF_Opcode", Handle, Flags);

        public T Get<T>(string name, IObjectBase iObject) => Management.GetDataAccessor<T>(name).GetValue(iObject);

        /// <summary>An opcode info of the set: name, code, flags, format, actions Prepare/Generate/Validate and parameters.</summary>
        public IObjectBase Info(string name, byte[] code, OpcodeFlags flags, IObjectBase format, string prepare, string generate, string validate, params string[] parameters)
        {
            var parameterObjects = parameters.Select(p => Generator("torneTec_EIF_Opcode_Parameter").Generate(p, typeof(ulong).FullName)).ToList();
            return Generator("torneTec_EIF_Opcode_Info").Generate(name, new List<byte>(code), flags, "", prepare, "", "", "", "", "", generate, validate,
                format, "", new List<string>(), parameterObjects);
        }

        /// <summary>
        /// NOP 0000, RET FFFF (full-mask format), LDI 1rii (r &lt; 16, ii &lt; 256), JMP 2aaa (absolute), CALL 3aaa, BEQ 4ddd (relative, both sides).
        /// </summary>
        public void DefineOpcodeSet()
        {
            var next = "opc.address.next = opc.address + 2";
            var fixedFormat = Generator("torneTec_EIF_Opcode_Format").Generate("F16_FIXED", new List<byte> { 0xFF, 0xFF }, (byte)16, "", "");
            var format = Generator("torneTec_EIF_Opcode_Format").Generate("F16", new List<byte> { 0xF0, 0x00 }, (byte)16, "", "");
            Info("NOP", new byte[] { 0x00, 0x00 }, OpcodeFlags.autoIncrement | OpcodeFlags.REPEAT_UNTIL, fixedFormat, next, next, "");
            Info("RET", new byte[] { 0xFF, 0xFF }, OpcodeFlags.deterministc | OpcodeFlags.IOLL_BLOCK | OpcodeFlags.RIPE_STEAL | OpcodeFlags.ACTIVE, fixedFormat, "", "", "");
            Info("LDI", new byte[] { 0x10, 0x00 }, OpcodeFlags.autoIncrement | OpcodeFlags.REPEAT_UNTIL, format, "", "opc = (r << 8) | i; " + next, "generator.valid = r < 16 && i < 256", "r", "i");
            Info("JMP", new byte[] { 0x20, 0x00 }, OpcodeFlags.CodeOpcode_Jump, format, "opc.address.next = opc & 0xFFF", "opc = a; opc.address.next = a", "generator.valid = a < 0x1000", "a");
            Info("CALL", new byte[] { 0x30, 0x00 }, OpcodeFlags.autoIncrement | OpcodeFlags.CodeOpcode_Call, format, "", "opc = a; " + next, "generator.valid = a < 0x1000", "a");
            Info("BEQ", new byte[] { 0x40, 0x00 }, OpcodeFlags.autoIncrement | OpcodeFlags.CodeOpcode_Change_Flow | OpcodeFlags.BranchConditional, format,
                "opc.address.next.positive = opc.address + 2 + (opc & 0xFFF); opc.address.next.negative = opc.address + 2", "opc = d", "generator.valid = d < 0x1000", "d");
            Generator("torneTec_EIF_Opcode_Action", Handle, Flags).Generate("opc.address.next = opc.address + 2");
        }

        /// <summary>
        /// A sequence info with its parameters and one sub-sequence whose elements (part, generator, name, argument expressions) the host links
        /// under Prepare, Execute or Post.
        /// </summary>
        public IObjectBase SequenceInfo(string name, string generate, string validate, string[] parameters, params (string Part, string Generator, string Name, string[] Arguments)[] elements)
        {
            var kernel = Host.BaseAccess.DataAspect;
            var parameterObjects = parameters.Select(p => Generator("torneTec_EIF_Opcode_Parameter").Generate(p, typeof(ulong).FullName)).ToList();
            var info = Generator("torneTec_EIF_Opcode_Sequence_Info").Generate(name, parameterObjects, generate, validate);
            var subSequence = Generator("torneTec_EIF_Opcode_SubSequence_Info").Generate("");
            kernel.GetRelationAccessor("torneTec_EIF_Opcode_SubSequence_Info").Add(subSequence, info);
            foreach (var element in elements)
            {
                var elementInfo = Generator("torneTec_EIF_Opcode_SubSequence_Element_Info").Generate(element.Name, element.Generator, new List<string>(element.Arguments));
                kernel.GetRelationAccessor("torneTec_EIF_Opcode_SubSequence_Element_Info_" + element.Part).Add(elementInfo, subSequence);
            }
            return info;
        }

        /// <summary>Decodes the bytes at the address: one opcode per instruction, up to the first bytes no opcode matches.</summary>
        public IList<IObjectBase> Decode(ulong address, IList<byte> code, params ulong[] breakPoints)
        {
            return OpcodeGenerator.GenerateMultiple(code.Count, address, code, 0UL, new List<ulong>(breakPoints)).Where(o => o != null).ToList();
        }

        /// <summary>Encodes one opcode by name with its arguments at the address.</summary>
        public IObjectBase Encode(ulong address, string name, params string[] arguments)
        {
            return OpcodeGenerator.Generate(address, name, new List<string>(arguments));
        }

        public string Describe(IObjectBase opcode)
        {
            return string.Format("{0:X4}  {1,-5} {2}  {3}", Get<ulong>("Address", opcode), Get<string>("Name", opcode), Get<ulong>("Length", opcode),
                string.Concat(Get<IList<byte>>("Code", opcode).Select(b => b.ToString("X2"))));
        }
    }
}
