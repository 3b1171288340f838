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
            var format = start.Generator("torneTec_EIF_Opcode_Format").Generate("F12", new List<byte> { 0xFF, 0xF0 }, (byte)12, "", "");

            Assert.Equal(2UL, start.Get<ulong>("Length", format));
            Assert.Equal("torneTec_EIF_Opcode_Format", start.Get<string>("EntityTypeName", format));
        }
    }
}
