/*
 * Checks the opcode model that a fresh Start host defines. It covers the byte length a format
 * derives from its bit size, and the names, codes, formats, parameters and single action that
 * DefineOpcodeSet creates. It also checks that generators return null for a parameter list they do
 * not accept.
 */
using System.Collections.Generic;
using System.Linq;
using torneTec.EIF.Datamanager.Opcode.Example;
using TorneTec.Hbc.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace torneTec.EIF.Datamanager.Opcode.Tests
{
    public class DefinitionTests
    {
        [Fact]
        public void FormatLengthIsItsSizeInBitsRoundedUpToBytes()
        {
            var start = new Start();
            // The format is 12 bits wide with mask FF F0, and the size is passed as a byte. The
            // same kind of call with an int size returns null further down.
            var format = start.Generator("torneTec_EIF_Opcode_Format").Generate("F12", new List<byte> { 0xFF, 0xF0 }, (byte)12, "", "");

            // The 12 bits round up to 2 bytes, so Length is 2.
            Assert.Equal(2UL, start.Get<ulong>("Length", format));
            Assert.Equal("torneTec_EIF_Opcode_Format", start.Get<string>("EntityTypeName", format));
        }

        [Fact]
        public void OpcodeSetIsDefinedWithItsValuesAndLinks()
        {
            var start = new Start();
            start.DefineOpcodeSet();
            var infos = start.Handle.Get<IRelationAccessor>("torneTec_EIF_Opcode_Info").TopNodes.ToList();
            var ldi = infos.Single(i => start.Get<string>("Name", i) == "LDI");
            var kernel = start.Host.BaseAccess.DataAspect;

            // The top nodes come back in the order the set defines them.
            Assert.Equal(new[] { "NOP", "RET", "LDI", "JMP", "CALL", "BEQ" }, infos.Select(i => start.Get<string>("Name", i)));
            Assert.Equal(new byte[] { 0x10, 0x00 }, start.Get<IList<byte>>("Code", ldi));
            Assert.Equal("F16", start.Get<string>("Name", kernel.GetRelationAccessor("torneTec_EIF_Opcode_Format").Children(ldi).Single()));
            Assert.Equal(new[] { "r", "i" }, kernel.GetRelationAccessor("torneTec_EIF_Opcode_Parameter").Children(ldi).Select(p => start.Get<string>("Name", p)));
            Assert.Single(kernel.GetRelationAccessor("torneTec_EIF_Opcode_ActionEntities").TopNodes);
        }

        [Fact]
        public void WrongParameterSetGivesNull()
        {
            var start = new Start();

            // Each call gives its generator a parameter list that generator does not accept, so
            // each one returns null. Here the size is an int instead of a byte.
            Assert.Null(start.Generator("torneTec_EIF_Opcode_Format").Generate("F8", new List<byte> { 0xFF }, 8, "", ""));
            Assert.Null(start.Generator("torneTec_EIF_Opcode_Parameter").Generate("r"));
            Assert.Null(start.Generator("torneTec_EIF_Opcode_Info").Generate("X", new List<byte> { 0 }));
            Assert.Null(start.Generator("torneTec_EIF_Opcode_Action", start.Handle, start.Flags).Generate(1UL));
        }
    }
}
