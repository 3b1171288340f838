/*
 * Builds sequences and modifications from two sequence infos and checks their opcodes, addresses,
 * arguments and failures. Show renders a sequence as its name and arguments, followed by its
 * Prepare, Execute and Post opcodes as start.Describe lists them. Live counts an entity type's top
 * nodes, to prove that failed builds leave nothing behind. The last tests set free code areas on
 * the handle, add sequences behind an anchor opcode through the Modification2OpcodeSequence
 * relation, and walk the Modification_Post chain to see where they landed.
 */
using System.Collections.Generic;
using System.Linq;
using torneTec.EIF.Datamanager.Opcode.Example;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Misc;
using Xunit;

namespace torneTec.EIF.Datamanager.Opcode.Tests
{
    public class SequenceTests
    {
        private readonly Start start = new Start();
        private readonly IDataAspect kernel;
        private readonly IGenerator<IObjectBase> sequences;
        private readonly IGenerator<IObjectBase> modifications;

        public SequenceTests()
        {
            start.DefineOpcodeSet();
            kernel = start.Host.BaseAccess.DataAspect;
            sequences = start.Generator("torneTec_EIF_Opcode_Sequence", start.Handle, start.Flags);
            modifications = start.Generator("torneTec_EIF_Opcode_Modification", start.Handle, start.Flags);
            // LOAD here is only valid at an even address, which the script checks with opc.address
            // & 1.
            start.SequenceInfo("LOAD", "generator.valid = (opc.address & 1) == 0; t = i + 1", "generator.valid = r < 16", new[] { "r", "i" },
                ("Prepare", "torneTec_EIF_Opcode", "NOP", new string[0]),
                ("Execute", "torneTec_EIF_Opcode", "LDI", new[] { "r", "t" }),
                ("Post", "torneTec_EIF_Opcode", "RET", new string[0]));
            start.SequenceInfo("NOPS", "generator.valid = 1", "", new string[0],
                ("Execute", "torneTec_EIF_Opcode", "NOP", new string[0]),
                ("Execute", "torneTec_EIF_Opcode", "NOP", new string[0]));
        }

        private string Show(IObjectBase sequence)
        {
            // Parts are separated by " / " and opcodes within a part by " | ". A null sequence
            // shows as null.
            return sequence == null ? "null" : start.Get<string>("Name", sequence) + "(" + string.Join(",", start.Get<IList<string>>("Arguments", sequence)) + ") "
                + string.Join(" / ", new[] { "Prepare", "Execute", "Post" }.Select(part => string.Join(" | ", kernel.GetRelationAccessor("torneTec_EIF_Opcode_" + part).Children(sequence).Select(start.Describe))));
        }

        /// <summary>
        /// Counts the top nodes of the Entities relation of the given entity type.
        /// </summary>
        private int Live(string entityType) => kernel.GetRelationAccessor(entityType + "Entities").TopNodes.Count();

        [Fact]
        public void SequenceIsBuiltInEachParameterSet()
        {
            // r = 3 and i = 0x41 give t = 0x42, so the LDI shows 1342.
            var load = sequences.Generate(0x100UL, "LOAD", new List<object> { 3UL, 0x41UL });
            // Two NOPS sequences are built. The second starts at 0x204, right behind the first
            // one's four bytes.
            var nops = sequences.GenerateMultiple(2, 0x200UL, "NOPS").ToList();
            // With no address given, the opcodes start at 0.
            var template = sequences.Generate("LOAD", (IEnumerable<object>)new List<object> { 1UL, 2UL });
            var opcode = start.Encode(0x600, "LDI", "2", "9");

            Assert.Equal("LOAD(3,65) 0100  NOP   2  0000 / 0102  LDI   2  1342 / 0104  RET   2  FFFF", Show(load));
            Assert.Equal("LOAD", start.Get<string>("Name", kernel.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Info").Children(load).Single()));
            Assert.Same(kernel.GetRelationAccessor("torneTec_EIF_Opcode_Execute").Children(load).Single(), start.Get<IObjectBase>("OpcodeNext", kernel.GetRelationAccessor("torneTec_EIF_Opcode_Prepare").Children(load).Single()));
            Assert.Equal(new[] { "NOPS()  / 0200  NOP   2  0000 | 0202  NOP   2  0000 / ", "NOPS()  / 0204  NOP   2  0000 | 0206  NOP   2  0000 / " }, nops.Select(Show));
            Assert.Equal("LOAD(1,2) 0000  NOP   2  0000 / 0002  LDI   2  1103 / 0004  RET   2  FFFF", Show(template));
            // Generating from the template copies it to 0x400 with the same arguments.
            Assert.Equal("LOAD(1,2) 0400  NOP   2  0000 / 0402  LDI   2  1103 / 0404  RET   2  FFFF", Show(sequences.Generate(0x400UL, template)));
            // Generating on an existing sequence returns that same object with the new arguments:
            // 5 and 6 give LDI 1507.
            Assert.Same(load, sequences.Generate(load, (IEnumerable<object>)new List<object> { 5UL, 6UL }));
            Assert.Equal("LOAD(5,6) 0100  NOP   2  0000 / 0102  LDI   2  1507 / 0104  RET   2  FFFF", Show(load));
            // A sequence built around an existing opcode is flagged IsCustom and holds that opcode
            // in Execute, with Prepare and Post left empty.
            var custom = sequences.Generate(opcode, "NOPS");
            Assert.True(start.Get<bool>("IsCustom", custom));
            Assert.Equal("NOPS()  / 0600  LDI   2  1209", Show(custom).TrimEnd(' ', '/'));
        }

        [Fact]
        public void SequenceErrorsGiveTheErrorReturnAndLeaveNothingLive()
        {
            start.SequenceInfo("JUMPTO", "generator.valid = 1", "generator.valid = a < 0x800", new[] { "a" }, ("Execute", "torneTec_EIF_Opcode", "JMP", new[] { "a" }));
            int liveSequences = Live("torneTec_EIF_Opcode_Sequence"), liveOpcodes = Live("torneTec_EIF_Opcode");

            // The info name is unknown.
            Assert.Null(sequences.Generate(0x100UL, "NOPE", new List<object>()));
            // The odd address fails the LOAD script.
            Assert.Null(sequences.Generate(0x101UL, "LOAD", new List<object> { 3UL, 1UL }));
            // The arguments are strings instead of ulong values.
            Assert.Null(sequences.Generate(0x100UL, "LOAD", new List<object> { "3", "1" }));
            // r = 30 fails the check r < 16.
            Assert.Null(sequences.Generate(0x100UL, "LOAD", new List<object> { 30UL, 1UL }));
            // i = 255 makes t = 256.
            Assert.Null(sequences.Generate(0x100UL, "LOAD", new List<object> { 3UL, 255UL }));
            // 0x900 fails the check a < 0x800.
            Assert.Null(sequences.Generate(0x350UL, "JUMPTO", new List<object> { 0x900UL }));
            // None of the failed builds left a sequence or an opcode live.
            Assert.Equal((liveSequences, liveOpcodes), (Live("torneTec_EIF_Opcode_Sequence"), Live("torneTec_EIF_Opcode")));
        }

        [Fact]
        public void ModificationHoldsTheSequencePlacedAtItsAddress()
        {
            var template = sequences.Generate("NOPS", (IEnumerable<object>)new List<object>());
            var hook = sequences.Generate("NOPS", (IEnumerable<object>)new List<object>());

            // One modification has no hook and one has a hook. Both hold a NOPS copy at their own
            // address.
            foreach (var modification in new[] { modifications.Generate(null, template, 0x800UL), modifications.Generate(hook, template, 0x900UL) })
            {
                var address = start.Get<ulong>("Address", modification);
                var placed = kernel.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Execute").Children(modification).Single();
                // The length of 4 is the two 2-byte NOPs.
                Assert.Equal(4UL, start.Get<ulong>("Length", modification));
                Assert.Equal(string.Format("NOPS()  / {0:X4}  NOP   2  0000 | {1:X4}  NOP   2  0000 / ", address, address + 2), Show(placed));
            }
        }

        private IRelationAccessor Insertion(params (ulong, ulong)[] freeAreas)
        {
            // Stores the free areas, as start address to size in bytes, under FreeCodeAreas on the
            // handle. It then gets the insertion relation with the handle and flags.
            start.Handle.Add("FreeCodeAreas", typeof(IDictionary<ulong, ulong>), freeAreas.ToDictionary(a => a.Item1, a => a.Item2));
            return start.Management.GetRelationAccessor("torneTec_EIF_Opcode_Modification2OpcodeSequence", start.Handle, start.Flags);
        }

        private string Modifications(IObjectBase anchor)
        {
            var post = kernel.GetRelationAccessor("torneTec_EIF_Opcode_Modification_Post");
            var found = new List<string>();
            // Follows Modification_Post from the anchor one modification at a time, until one has
            // no follower.
            for (var modification = post.Children(anchor).FirstOrDefault(); modification != null; modification = post.Children(modification).FirstOrDefault())
            {
                // Each modification is written as its hex address plus decimal length, for example
                // B04+4.
                found.Add(string.Format("{0:X}+{1}", start.Get<ulong>("Address", modification), start.Get<ulong>("Length", modification)));
            }
            return string.Join(" ", found);
        }

        [Fact]
        public void SequencesLandAlignedInFreeAreasThatFitChainedBehindTheOpcode()
        {
            var anchor = start.Encode(0x50, "NOP");
            var template = sequences.Generate("NOPS", (IEnumerable<object>)new List<object>());
            var load = sequences.Generate("LOAD", (IEnumerable<object>)new List<object> { 1UL, 2UL });
            // The free areas are 3 bytes at 0x700, 11 bytes at 0xB01 and 64 bytes at 0xC00.
            var insertion = Insertion((0x700, 3), (0xB01, 0x0B), (0xC00, 0x40));

            // CanAdd leaves the areas free, so the Add below places only its own two sequences.
            Assert.Same(Result.Success, insertion.CanAdd(new[] { template }, anchor, null));
            Assert.Same(Result.Success, insertion.Add(new[] { template, load }, anchor, null));
            // The 4-byte NOPS skips the 3-byte area at 0x700 and lands aligned at B04 inside the
            // area starting at B01. The 6-byte LOAD no longer fits in the 4 bytes left there (B08
            // to B0C), so it goes to C00. Both chain behind the anchor in order.
            Assert.Equal("B04+4 C00+6", Modifications(anchor));
        }

        [Fact]
        public void NoRoomGivesAnErrorAndLeavesTheModelAsItWas()
        {
            var anchor = start.Encode(0x50, "NOP");
            var load = sequences.Generate("LOAD", (IEnumerable<object>)new List<object> { 1UL, 2UL });
            int liveInfos = Live("torneTec_EIF_Opcode_Sequence_Info"), liveOpcodes = Live("torneTec_EIF_Opcode");

            // CanAdd succeeds where an area is large enough.
            Assert.Same(Result.Success, Insertion((0xC00, 0x40)).CanAdd(new[] { load }, anchor, null));
            // Both areas are smaller than the 6-byte LOAD, so Add fails.
            Assert.Same(Result.Error, Insertion((0x700, 4), (0xB00, 5)).Add(new[] { load }, anchor, null));
            // With no free areas at all, Add fails too.
            Assert.Same(Result.Error, Insertion().Add(new[] { load }, anchor, null));
            Assert.Equal("", Modifications(anchor));
            // The failed adds left the infos and opcodes as they were and created no modification.
            Assert.Equal((liveInfos, liveOpcodes, 0), (Live("torneTec_EIF_Opcode_Sequence_Info"), Live("torneTec_EIF_Opcode"), Live("torneTec_EIF_Opcode_Modification")));
        }
    }
}
