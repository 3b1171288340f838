/*
 * Exercises the opcode generator's decode, encode, re-encode, relocate and copy paths over the
 * example opcode set. Hex strings become bytes through Bytes. Text prints each opcode as address,
 * name, length and code, or null where generation failed. BAD and SET have no validation action
 * and are added only by the tests that call DefineUnvalidatedInfos after the standard set.
 */
using System.Collections.Generic;
using System.Linq;
using torneTec.EIF.Datamanager.Opcode.Example;
using TorneTec.Hbc.Data;
using Xunit;
using OpcodeFlags = torneTec.EIF.Dataobject.Definitions.Opcode.Flags;

namespace torneTec.EIF.Datamanager.Opcode.Tests
{
    public class CodeTests
    {
        private readonly Start start = new Start();

        public CodeTests()
        {
            start.DefineOpcodeSet();
        }

        /// <summary>
        /// Reads each pair of hex digits as one byte; an odd last digit is dropped.
        /// </summary>
        private static List<byte> Bytes(string hex) => Enumerable.Range(0, hex.Length / 2).Select(i => System.Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToList();

        private string Text(IEnumerable<IObjectBase> opcodes) => string.Join(" | ", opcodes.Select(o => o == null ? "null" : start.Describe(o)));

        private IList<byte> Code(IObjectBase opcode) => start.Get<IList<byte>>("Code", opcode);

        /// <summary>Infos without a validation: BAD 5aaa, whose generate action fails after writing the code, and SET 6aaa.</summary>
        private void DefineUnvalidatedInfos()
        {
            var format = start.Generator("torneTec_EIF_Opcode_Format").Generate("F16U", new List<byte> { 0xF0, 0x00 }, (byte)16, "", "");
            // opc = a writes the code before the rest of the action fails, so tests can see
            // whether a failure leaves that code behind.
            start.Info("BAD", new byte[] { 0x50, 0x00 }, OpcodeFlags.autoIncrement, format, "", "opc = a; opc.address.next = max(opc.address + 2)", "", "a");
            start.Info("SET", new byte[] { 0x60, 0x00 }, OpcodeFlags.autoIncrement, format, "", "opc = a", "", "a");
        }

        [Fact]
        public void DecodeGivesOneOpcodePerInstructionUpToTheFirstThatStopsIt()
        {
            // The sixth opcode, 1A05 at 0x10A, is not decoded because RET at 0x108 ends the run.
            var opcodes = start.Decode(0x100, Bytes("1A05200430FF0000FFFF1A05"));

            Assert.Equal("0100  LDI   2  1A05 | 0102  JMP   2  2004 | 0104  CALL  2  30FF | 0106  NOP   2  0000 | 0108  RET   2  FFFF", Text(opcodes));
        }

        [Fact]
        public void DecodeStopsAtUnknownBytesAndAtABreakPoint()
        {
            Assert.Equal("0010  LDI   2  1A05", Text(start.Decode(0x10, Bytes("1A05E0001A05"))));
            // One trailing byte is too short for a two-byte opcode.
            Assert.Equal("0010  LDI   2  1A05", Text(start.Decode(0x10, Bytes("1A051A"))));
            // The last argument is a break point: the valid opcode at 0x14 is not decoded.
            Assert.Equal("0010  LDI   2  1A05 | 0012  NOP   2  0000", Text(start.Decode(0x10, Bytes("1A0500001A05"), 0x14)));
            // Undecodable bytes give one null entry, not an empty list.
            Assert.Equal(new IObjectBase[] { null }, start.OpcodeGenerator.GenerateMultiple(1, 0x10UL, Bytes("E000"), 0UL));
        }

        [Fact]
        public void DecodedOpcodesWithTheSameBytesShareOneCodeObject()
        {
            var opcodes = start.Decode(0, Bytes("1A051A051A06"));
            var codeRelation = start.Host.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode2Opcode_Code");

            // Equal bytes share one code object; the third opcode's last byte differs, so it gets
            // its own.
            Assert.Same(codeRelation.Children(opcodes[0]).Single(), codeRelation.Children(opcodes[1]).Single());
            Assert.NotSame(codeRelation.Children(opcodes[0]).Single(), codeRelation.Children(opcodes[2]).Single());
        }

        [Fact]
        public void EncodeComputesTheCodeFromTheActions()
        {
            // Two LDIs are made from the same arguments and placed at 0x20 and 0x22. In code 1342
            // the 3 fills the first byte's low digit and 0x42 is the second byte. The first
            // opcode's next address is 0x20 + 2.
            var opcodes = start.OpcodeGenerator.GenerateMultiple(2, 0x20UL, "LDI", new List<string> { "3", "0x42" }).ToList();

            Assert.Equal("0020  LDI   2  1342 | 0022  LDI   2  1342", Text(opcodes));
            Assert.Equal(new ulong[] { 0x22 }, start.Get<IList<ulong>>("AddressNext", opcodes[0]));
        }

        [Fact]
        public void EncodeFailsOnAFailedValidationOrAnUnknownName()
        {
            DefineUnvalidatedInfos();
            // A first argument of 16 fails LDI's validation, where 3 passed above.
            Assert.Null(start.Encode(0x20, "LDI", "16", "0"));
            Assert.Null(start.Encode(0x20, "XYZ"));
            // BAD fails in its generate action, and SET gets 5 +, which is not a complete
            // expression; with no validation, both fail only while generating.
            Assert.Null(start.Encode(0x20, "BAD", "5"));
            Assert.Null(start.Encode(0x20, "SET", "5 +"));
            Assert.Empty(start.Host.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_OpcodeEntities").TopNodes);
        }

        [Fact]
        public void ReEncodeChangesTheCodeAndSplitsASharedCodeObject()
        {
            var opcodes = start.Decode(0, Bytes("1A051A05"));

            // Re-encoding changes the given object in place and returns it. The second opcode
            // keeps 1A05, so the shared code object was split.
            var reEncoded = start.OpcodeGenerator.Generate(opcodes[0], new List<string> { "2", "7" });

            Assert.Same(opcodes[0], reEncoded);
            Assert.Equal(new byte[] { 0x12, 0x07 }, Code(opcodes[0]));
            Assert.Equal(new byte[] { 0x1A, 0x05 }, Code(opcodes[1]));
            // A failed re-encode returns null and keeps the old code, even for BAD, whose action
            // writes the code before failing.
            Assert.Null(start.OpcodeGenerator.Generate(opcodes[1], new List<string> { "99", "7" }));
            Assert.Equal(new byte[] { 0x1A, 0x05 }, Code(opcodes[1]));

            DefineUnvalidatedInfos();
            var unvalidated = start.Decode(0, Bytes("50006000"));
            Assert.Null(start.OpcodeGenerator.Generate(unvalidated[0], new List<string> { "5" }));
            Assert.Equal(new byte[] { 0x50, 0x00 }, Code(unvalidated[0]));
            Assert.Null(start.OpcodeGenerator.Generate(unvalidated[1], new List<string> { "5 +" }));
        }

        [Fact]
        public void RelocateCopiesAtTheNewAddressWithMovedNextAddressesAndKeptLinks()
        {
            var opcodes = new[] { start.Encode(0x10, "NOP"), start.Encode(0x12, "LDI", "1", "2"), start.Encode(0x14, "RET") };
            var opcodeRelation = start.Management.GetRelationAccessor("torneTec_EIF_Opcode", start.Handle);
            opcodeRelation.Add(opcodes[1], opcodes[0]);
            opcodeRelation.Add(opcodes[2], opcodes[1]);

            // Relocating to 0x40 keeps the spacing: 0x10, 0x12 and 0x14 become 0x40, 0x42 and
            // 0x44, and the LDI's next address moves from 0x14 to 0x44.
            var copies = start.OpcodeGenerator.GenerateMultiple(1, 0x40UL, (IEnumerable<IObjectBase>)opcodes).ToList();

            Assert.Equal("0040  NOP   2  0000 | 0042  LDI   2  1102 | 0044  RET   2  FFFF", Text(copies));
            Assert.Equal(new ulong[] { 0x44 }, start.Get<IList<ulong>>("AddressNext", copies[1]));
            // Links are rebuilt between the copies, and the originals keep their addresses.
            Assert.Equal(new[] { copies[1], copies[2] }, copies.Take(2).Select(c => opcodeRelation.Children(c).Single()));
            Assert.Equal(0x10UL, start.Get<ulong>("Address", opcodes[0]));

            // A generator built straight from the handle and flags relocates a single opcode; its
            // next address is 0x60 + 2.
            var copy = new Function.OpcodeGenerator(start.Handle, start.Flags).Generate(opcodes[1], 0x60UL).Single();
            Assert.Equal(new ulong[] { 0x62 }, start.Get<IList<ulong>>("AddressNext", copy));
        }

        [Fact]
        public void RelocateRefusesAnOpcodeThatCannotMove()
        {
            var jmp = start.Encode(0x10, "JMP", "0x30");

            // The JMP, encoded with target 0x30, cannot move, so the result holds one null.
            Assert.Equal(new IObjectBase[] { null }, start.OpcodeGenerator.GenerateMultiple(1, 0x40UL, (IEnumerable<IObjectBase>)new[] { jmp }));
        }

        [Fact]
        public void CopyKeepsCodeAndLinksBetweenTheCopies()
        {
            var opcodes = start.Decode(0x100, Bytes("1A0500001A05"));
            var opcodeRelation = start.Management.GetRelationAccessor("torneTec_EIF_Opcode", start.Handle);
            opcodeRelation.Add(opcodes[1], opcodes[0]);

            // With no address given, the copies keep the originals' addresses and code but are new
            // objects, linked to each other as the originals were.
            var copies = start.OpcodeGenerator.GenerateMultiple(1, (IEnumerable<IObjectBase>)opcodes.Take(2).ToList()).ToList();

            Assert.Equal("0100  LDI   2  1A05 | 0102  NOP   2  0000", Text(copies));
            Assert.NotSame(opcodes[0], copies[0]);
            Assert.Same(copies[1], opcodeRelation.Children(copies[0]).Single());
        }
    }
}
