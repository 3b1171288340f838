/*
 * Runs scripts against opcodes of the defined set. Each Run parses an action expression and
 * evaluates it with a processor chain whose first link reads and writes the given opcode. The
 * tests cover branch targets set by a prepare action, writes to an opcode's content in either byte
 * order, memory access values and the flag they set, and the refusal of arguments. LookupTests
 * finds opcode infos by code, both directly and through the two caches.
 */
using System.Collections.Generic;
using System.Linq;
using torneTec.EIF.Action;
using torneTec.EIF.Datamanager.Opcode.Example;
using torneTec.EIF.Datamanager.Opcode.Function;
using TorneTec.Hbc.Data;
using Xunit;

namespace torneTec.EIF.Datamanager.Opcode.Tests
{
    public class ScriptTests
    {
        private readonly Start start = new Start();

        public ScriptTests()
        {
            start.DefineOpcodeSet();
        }

        private IFunctionProcessor Processor(IObjectBase opcode, torneTec.EIF.Container.Container flags)
        {
            // The processors are chained in this order: opcode functions, then standard functions,
            // then a value container.
            return new FunctionProcessorConcatenate(new FunctionProcessorOpcode<ValueTypeUInt64>(start.Handle, () => opcode, flags),
                new FunctionProcessorStandard(), new FunctionProcessorValueContainer<ValueTypeUInt64>(true));
        }

        private string Run(IObjectBase opcode, string action) => Run(opcode, action, start.Flags);

        private string Run(IObjectBase opcode, string action, torneTec.EIF.Container.Container flags)
        {
            var value = ActionExpression<ValueTypeUInt64>.GetAction(action).GetValue(Processor(opcode, flags), flags);
            // An invalid result shows as "invalid". A valid one is shown in hex without leading
            // zeros, so 0x051A appears as 51A.
            return value.ValueValid ? ((ulong)value).ToString("X") : "invalid";
        }

        /// <summary>
        /// Each byte is shown as two hex digits in stored order, so 0x1F, 0xFF reads 1FFF.
        /// </summary>
        private string Code(IObjectBase opcode) => string.Concat(start.Get<IList<byte>>("Code", opcode).Select(b => b.ToString("X2")));

        [Fact]
        public void ParsedPrepareActionSetsTheNextAddressesOfABranch()
        {
            // A two-byte BEQ is decoded at 0x10. Single fails if the bytes decode to more than one
            // opcode.
            var beq = start.Decode(0x10, new List<byte> { 0x40, 0x04 }).Single();
            var prepare = (ActionBase<ValueTypeUInt64>)start.Get<object>("ActionPrepareAction", beq);

            Assert.True(prepare.Process(Processor(beq, start.Flags), start.Flags));
            // After the prepare action the branch targets read 16 and 12, the plain next address
            // stays invalid, and the opcode's own address is 10.
            Assert.Equal("16 12 invalid 10", Run(beq, "opc.address.next.positive") + " " + Run(beq, "opc.address.next.negative") + " " + Run(beq, "opc.address.next") + " " + Run(beq, "opc.address"));
        }

        [Fact]
        public void OpcodeContentIsWrittenThroughTheMaskInEitherByteOrder()
        {
            var ldi = start.Decode(0, new List<byte> { 0x1A, 0x05 }).Single();
            // This flags container asks for little endian byte order and is used in place of
            // start.Flags.
            var little = new torneTec.EIF.Container.Container("Flags", "little endian");
            little.Add(typeof(FunctionProcessorOpcode<ValueTypeUInt64>.Flags), FunctionProcessorOpcode<ValueTypeUInt64>.Flags.endian_little);

            // The same two bytes read as 1A05 in big endian and as 0x051A, shown 51A, in little
            // endian.
            Assert.Equal("1A05 51A", Run(ldi, "opc") + " " + Run(ldi, "opc", little));
            Assert.Equal("0", Run(ldi, "opc = 0xFFFF; 0"));
            // Writing 0xFFFF leaves the leading nibble 1 in place, so the code reads 1FFF.
            Assert.Equal("1FFF", Code(ldi));
            Assert.Equal("0", Run(ldi, "opc = 0x0A05; 0", little));
            // In little endian, 0x0A05 is stored as 05 0A. The leading nibble again stays 1,
            // giving 150A.
            Assert.Equal("150A", Code(ldi));
            // An unknown name leaves the code as it was, while the script still returns 0.
            Assert.Equal("0", Run(ldi, "opc = unknown; 0"));
            Assert.Equal("150A", Code(ldi));
        }

        [Fact]
        public void MemoryAccessIsWrittenAndAChangedAddressIsMarkedInTheFlags()
        {
            var ldi = start.Encode(0x20, "LDI", "1", "2");
            // The flags as they are before any memory access is written.
            uint flags = start.Get<uint>("Flags", ldi);

            // Both values read as invalid before anything has been written.
            Assert.Equal("invalid invalid", Run(ldi, "opc.address.mem.read") + " " + Run(ldi, "opc.size.mem.write"));
            Assert.Equal("0", Run(ldi, "opc.address.mem.read = 0x2000; opc.size.mem.read = 2; opc.address.mem.write = 0x3000; opc.size.mem.write = 4; 0"));
            Assert.Equal("2000 2 3000 4", string.Join(" ", new[] { "opc.address.mem.read", "opc.size.mem.read", "opc.address.mem.write", "opc.size.mem.write" }.Select(a => Run(ldi, a))));
            // Setting the accesses the first time leaves Flags unchanged.
            Assert.Equal(flags, start.Get<uint>("Flags", ldi));
            Assert.Equal("0", Run(ldi, "opc.address.mem.read = 0x2002; 0"));
            // Changing a read address that is already set adds bit 0x08000000 to the flags.
            Assert.Equal(flags | 0x08000000u, start.Get<uint>("Flags", ldi));
        }

        [Fact]
        public void OpcodeFunctionsRefuseParameters()
        {
            var ldi = start.Encode(0x20, "LDI", "1", "2");
            var processor = Processor(ldi, start.Flags);

            // A parenthesised argument on an opcode function makes Process return false, both when
            // assigning and when reading.
            Assert.False(ActionExpression<ValueTypeUInt64>.GetAction("opc(1) = 5").Process(processor, start.Flags));
            Assert.False(ActionExpression<ValueTypeUInt64>.GetAction("x = opc.address(1)").Process(processor, start.Flags));
            // The LDI 1,2 encoding is still 1102, so the refused scripts wrote nothing.
            Assert.Equal("1102", Code(ldi));
        }
    }

    public class LookupTests
    {
        [Fact]
        public void OpcodeInfoIsFoundByItsCodeUnderItsMask()
        {
            var start = new Start();
            start.DefineOpcodeSet();
            var kernel = start.Host.BaseAccess.DataAspect;
            var infos = start.Handle.Get<IRelationAccessor>("torneTec_EIF_Opcode_Info").TopNodes.ToList();
            IList<byte> opcode;

            // Scans the infos from offset 1 of EE 1A 05 and returns the matched bytes 1A 05
            // through opcode.
            var found = OpcodeInfo.GetOpcodeInfo(infos, kernel.GetDataAccessor<IList<byte>>("Code"), kernel.GetDataAccessor<byte>("Size"), kernel.GetDataAccessor<IList<byte>>("Mask"),
                kernel.GetRelationAccessor("torneTec_EIF_Opcode_Format"), new List<byte> { 0xEE, 0x1A, 0x05 }, 1, out opcode);
            // At offset 0 no info matches, so both the info and the out bytes are null.
            var missing = OpcodeInfo.GetOpcodeInfo(infos, kernel.GetDataAccessor<IList<byte>>("Code"), kernel.GetDataAccessor<byte>("Size"), kernel.GetDataAccessor<IList<byte>>("Mask"),
                kernel.GetRelationAccessor("torneTec_EIF_Opcode_Format"), new List<byte> { 0xEE, 0x1A, 0x05 }, 0, out IList<byte> none);

            Assert.Equal("LDI", start.Get<string>("Name", found));
            Assert.Equal(new byte[] { 0x1A, 0x05 }, opcode);
            Assert.Null(missing);
            Assert.Null(none);
        }

        [Fact]
        public void CachesAnswerTheStoredCodesOnly()
        {
            var start = new Start();
            var infoGenerator = start.Host.BaseAccess.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Opcode_Info");
            IObjectBase first = infoGenerator.Generate(), second = infoGenerator.Generate();
            var infoCache = new OpcodeInfo.OpcodeInfoCache();
            // Two infos are stored: 1234 under a full mask and 1000 under mask F000.
            infoCache.StoreOpcodeInfo(new List<byte> { 0x12, 0x34 }, new List<byte> { 0xFF, 0xFF }, second);
            infoCache.StoreOpcodeInfo(new List<byte> { 0x10, 0x00 }, new List<byte> { 0xF0, 0x00 }, first);
            var opcodeCache = new OpcodeInfo.OpcodeCache();
            opcodeCache.StoreOpcode(new List<byte> { 0xEE, 0x1A, 0x05 }, 1, 2, first);

            // From offset 1, the bytes 12 34 match the full-mask entry exactly.
            Assert.Same(second, infoCache.GetOpcodeInfo(new List<byte> { 0x00, 0x12, 0x34 }, 1, out IList<byte> exact));
            Assert.Equal(new byte[] { 0x12, 0x34 }, exact);
            // 12 35 has no exact entry, but masked with F000 it gives 1000, so first is found. The
            // out bytes are the input 12 35.
            Assert.Same(first, infoCache.GetOpcodeInfo(new List<byte> { 0x12, 0x35 }, 0, out IList<byte> masked));
            Assert.Equal(new byte[] { 0x12, 0x35 }, masked);
            // 2000 masked with F000 stays 2000, which no entry has.
            Assert.Null(infoCache.GetOpcodeInfo(new List<byte> { 0x20, 0x00 }, 0, out IList<byte> none));
            // The opcode stored from offset 1, length 2, of EE 1A 05 is keyed by 1A 05. A
            // different code or a code that is too short finds nothing.
            Assert.Same(first, opcodeCache.GetOpcode(new List<byte> { 0x1A, 0x05 }, 0));
            Assert.Null(opcodeCache.GetOpcode(new List<byte> { 0x1A, 0x06 }, 0));
            Assert.Null(opcodeCache.GetOpcode(new List<byte> { 0x1A }, 0));
        }
    }
}
