/*
 * Checks what marking an object deleted spreads to across the opcode model, and what each named
 * relation answers. The constructor builds one scene through Start: two sequence infos, LOAD
 * sequences at several addresses, a NOPS template and two modifications, linked by adding children
 * to kernel relations. Deleting is only setting the IsDeleted flag, and the tests read that flag
 * on other objects to see where it spread. The relation test compares every relation's children
 * with a table of Show strings and catches exceptions, so all mismatches are reported together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.EIF.Datamanager.Opcode.Example;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Misc;
using Xunit;

namespace torneTec.EIF.Datamanager.Opcode.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test builds and changes its own
        /// scene.
        /// </summary>
        private readonly Start start = new Start();
        private readonly IDataAspect kernel;
        private readonly IDataAccessor<bool> isDeleted;
        private readonly IGenerator<IObjectBase> sequences;
        /// <summary>
        /// These are set once in the constructor. placed is the NOPS sequence the modification
        /// holds, and next is the modification chained after it.
        /// </summary>
        private readonly IObjectBase loadInfo, nopsInfo, hook, template, modification, placed, next;

        /// <summary>
        /// Sequence infos LOAD (NOP / LDI r,i+1 / RET) and NOPS (NOP, NOP); a template NOPS; the modification at 800 made on the hook LOAD 100,
        /// holding NOPS placed at 800, linked as the host links them to the entry LOAD 300, exit LOAD 400, hook post LOAD 500, the modification
        /// before it (NOPS at E00) and the next one (NOPS at C00, with the sequence LOAD 600).
        /// </summary>
        public ModelTests()
        {
            start.DefineOpcodeSet();
            kernel = start.Host.BaseAccess.DataAspect;
            isDeleted = start.Management.GetDataAccessor<bool>("IsDeleted");
            sequences = start.Generator("torneTec_EIF_Opcode_Sequence", start.Handle, start.Flags);
            // The arguments are the name, two scripts that set generator.valid, the parameter
            // names, and one tuple per element: part, relation, opcode name and the parameters
            // passed to that opcode. The sequence tests show that a false generator.valid makes
            // generation fail.
            loadInfo = start.SequenceInfo("LOAD", "generator.valid = 1; t = i + 1", "generator.valid = r < 16", new[] { "r", "i" },
                ("Prepare", "torneTec_EIF_Opcode", "NOP", new string[0]),
                ("Execute", "torneTec_EIF_Opcode", "LDI", new[] { "r", "t" }),
                ("Post", "torneTec_EIF_Opcode", "RET", new string[0]));
            nopsInfo = start.SequenceInfo("NOPS", "generator.valid = 1", "", new string[0],
                ("Execute", "torneTec_EIF_Opcode", "NOP", new string[0]),
                ("Execute", "torneTec_EIF_Opcode", "NOP", new string[0]));
            hook = Load(0x100);
            // It is built with no address, so its opcodes start at 0. Each modification gets a
            // copy of it at its own address.
            template = sequences.Generate("NOPS", (IEnumerable<object>)new List<object>());
            modification = Modification(hook, 0x800);
            placed = Child("torneTec_EIF_Opcode_Sequence_Execute", modification);
            // This modification has no hook sequence and is used as the follower of modification.
            next = Modification(null, 0xC00);
            // Each tuple is (relation suffix, child, parent). Add takes the child first, as the
            // relation table confirms: LOAD300 is the Sequence_Entry child of modification.
            foreach (var link in new[] { ("Sequence_Entry", Load(0x300), modification), ("Sequence_Exit", Load(0x400), modification), ("Sequence_Hook_Post", Load(0x500), modification),
                ("Modification_Pre", Modification(null, 0xE00), modification), ("Modification_Post", next, modification), ("Sequence", Load(0x600), next) })
            {
                Kernel("torneTec_EIF_Opcode_" + link.Item1).Add(link.Item2, link.Item3);
            }
        }

        /// <summary>
        /// Every LOAD built here has arguments r = 3 and i = 1, so the address is the only
        /// difference between them.
        /// </summary>
        private IObjectBase Load(ulong address) => sequences.Generate(address, "LOAD", new List<object> { 3UL, 1UL });

        private IObjectBase Modification(IObjectBase hookSequence, ulong address)
        {
            // hookSequence may be null. A new generator is fetched on each call.
            return start.Generator("torneTec_EIF_Opcode_Modification", start.Handle, start.Flags).Generate(hookSequence, template, address);
        }

        /// <summary>
        /// Single throws unless exactly one info has the name.
        /// </summary>
        private IObjectBase Info(string name) => Kernel("torneTec_EIF_Opcode_InfoEntities").TopNodes.Single(info => start.Get<string>("Name", info) == name);

        private IRelationAccessor Kernel(string name) => kernel.GetRelationAccessor(name);

        /// <summary>
        /// Single makes the test fail at once if the relation holds no child or more than one.
        /// </summary>
        private IObjectBase Child(string relation, IObjectBase parent) => Kernel(relation).Children(parent).Single();

        /// <summary>
        /// The opcodes come in the order the relation answers them, and the tests index into that
        /// order.
        /// </summary>
        private List<IObjectBase> Opcodes(IObjectBase sequence) => Kernel("torneTec_EIF_Opcode").Children(sequence).ToList();

        /// <summary>
        /// The cascade to owned objects is not done here; the tests observe it afterwards through
        /// the IsDeleted flag.
        /// </summary>
        private IResult Delete(IObjectBase iObject) => isDeleted.SetValue(iObject, true);

        /// <summary>x for each object marked deleted, - for each live one.</summary>
        private string Deleted(params IObjectBase[] objects) => string.Concat(objects.Select(o => kernel.GetDataAccessor<bool>("IsDeleted").GetValue(o) ? "x" : "-"));

        /// <summary>Each object's name (its entity type's when it has none) and address (hex, when not 0).</summary>
        private string Show(IEnumerable<IObjectBase> objects) => string.Join(" ", objects.Select(o => (start.Get<string>("Name", o) ?? start.Get<string>("EntityTypeName", o).Substring(20))
            + (start.Get<ulong>("Address", o) == 0 ? "" : start.Get<ulong>("Address", o).ToString("X"))));

        [Fact]
        public void DeletingAnOpcodeMarksItsAccessAndConditionAndItsCodeOnceNoOtherOpcodeSharesIt()
        {
            // Two identical LDI codes are decoded at 0, so both opcodes share one Code object.
            var opcodes = start.Decode(0, new List<byte> { 0x1A, 0x05, 0x1A, 0x05 });
            var code = Child("torneTec_EIF_Opcode2Opcode_Code", opcodes[0]);
            // Setting the read address and reading AddressNextPositive are done for their effect,
            // and the read value is discarded. Afterwards the opcode must have exactly one Access
            // and one Condition child, or the Single calls below throw.
            start.Management.GetDataAccessor<ulong>("AddressMemRead").SetValue(opcodes[0], 0x40);
            start.Get<IList<ulong>>("AddressNextPositive", opcodes[0]);
            var access = Child("torneTec_EIF_Opcode_Access", opcodes[0]);
            var condition = Child("torneTec_EIF_Opcode_Condition", opcodes[0]);

            Assert.Same(Result.Success, Delete(opcodes[0]));
            // The opcode, its access and its condition are marked. The code stays live because the
            // second opcode still uses it.
            Assert.Equal("x-xx", Deleted(opcodes[0], code, access, condition));
            Assert.True(isDeleted.GetValue(opcodes[0]));
            Delete(opcodes[1]);
            // Once no live opcode is left on it, the code is marked too.
            Assert.Equal("xx", Deleted(opcodes[1], code));
            // Clearing the flag again revives only the opcode; the code stays marked.
            isDeleted.SetValue(opcodes[1], false);
            Assert.Equal("-x", Deleted(opcodes[1], code));
        }

        [Fact]
        public void DeletingAnInfoMarksItsParametersAndASequenceInfoAlsoItsSubSequencesAndTheirElements()
        {
            var ldi = Info("LDI");
            var subSequence = Child("torneTec_EIF_Opcode_SubSequence_Info", loadInfo);
            // These are the children of the three objects in the parameter and sub-sequence
            // element relations. That is LDI's r and i, LOAD's r and i, and the sub-sequence's
            // NOP, LDI and RET elements: seven in all.
            var owned = new[] { ldi, loadInfo, subSequence }.SelectMany(o => new[] { "Parameter", "SubSequence_Element_Info_Prepare", "SubSequence_Element_Info_Execute",
                "SubSequence_Element_Info_Post" }.SelectMany(relation => Kernel("torneTec_EIF_Opcode_" + relation).Children(o))).ToArray();

            // Only ldi and loadInfo are deleted. The sub-sequence info and every owned child must
            // be marked by the cascade.
            Delete(ldi);
            Delete(loadInfo);

            Assert.Equal("xxx", Deleted(ldi, loadInfo, subSequence));
            Assert.Equal("xxxxxxx", Deleted(owned));
        }

        [Fact]
        public void DeletingASequenceMarksItsOpcodesAndAModificationItsHooksSequencesAndFollowersAndItsSequenceInfoWhenNoOtherSequenceUsesIt()
        {
            // These are the five sequences the modification holds plus its Pre and Post
            // modifications, one child each.
            var parts = new[] { "Entry", "Hook_Pre", "Execute", "Hook_Post", "Exit" }.Select(part => Child("torneTec_EIF_Opcode_Sequence_" + part, modification))
                .Concat(new[] { "Pre", "Post" }.Select(part => Child("torneTec_EIF_Opcode_Modification_" + part, modification))).ToList();
            // This is everything expected to be marked: those parts, all their opcodes, the
            // sequence placed in the follower, and the modification itself.
            var owned = parts.Concat(parts.SelectMany(Opcodes)).Append(Child("torneTec_EIF_Opcode_Sequence_Execute", next)).Append(modification).ToArray();
            // A further modification from the NOPS template, which keeps NOPS in use after the
            // template itself is deleted.
            var last = Modification(null, 0xA00);
            var templateOpcodes = Opcodes(template);

            Assert.Same(Result.Success, Delete(modification));
            Assert.DoesNotContain("-", Deleted(owned));
            // Both infos stay live, because sequences built from them remain.
            Assert.Equal("--", Deleted(nopsInfo, loadInfo));

            Delete(template);
            // The template and its two opcodes are marked. NOPS stays live because last still
            // holds a NOPS sequence.
            Assert.Equal("xxx-", Deleted(template, templateOpcodes[0], templateOpcodes[1], nopsInfo));
            Delete(last);
            // With last deleted, no sequence uses NOPS any more, so its info is marked.
            Assert.Equal("x", Deleted(nopsInfo));
        }

        [Fact]
        public void DeletingAModificationThatReplacedASequenceGivesItBackToTheModuleOrFailsWithoutItsHook()
        {
            // The sequence that the modification replaced, placed at 0x200.
            var original = Load(0x200);
            var module = kernel.GetGenerator<IObjectBase>("torneTec_EIF_Datahandler_SWModule").Generate();
            // An occurrence of type CODE is tied to the modification, and the module is set as the
            // modification's parent. Deleting the modification is expected to hand both to the
            // replaced sequence.
            var occurrence = kernel.GetGenerator<IObjectBase>("torneTec_EIF_Datahandler_SWModule_Occurrence").Generate();
            kernel.GetDataAccessor<string>("Type").SetValue(occurrence, "CODE");
            Kernel("torneTec_EIF_Datahandler_SWModule_Occurrence").Add(occurrence, modification);
            kernel.GetDataAccessor<IObjectBase>("ParentSWModule").SetValue(modification, module);
            // placed is also linked as the modification's Sequence child, so its address can be
            // checked after the delete.
            Kernel("torneTec_EIF_Opcode_Sequence").Add(placed, modification);
            Kernel("torneTec_EIF_Opcode_Sequence_Replaced").Add(original, modification);

            // No modification hooks original yet, so the delete fails with Error and leaves the
            // modification unmarked.
            Assert.Same(Result.Error, Delete(modification));
            Assert.Equal("-", Deleted(modification));

            // This new modification has original as its hook, and after it the same delete
            // succeeds.
            Modification(original, 0xA00);
            Assert.Same(Result.Success, Delete(modification));

            // The replaced sequence stays live and gets the module and a CODE occurrence back. The
            // Replaced link is removed, and the placed sequence's address drops to 0.
            Assert.Equal("x-", Deleted(modification, original));
            Assert.Same(module, start.Get<IObjectBase>("ParentSWModule", original));
            Assert.Equal("CODE", start.Get<string>("Type", Child("torneTec_EIF_Datahandler_SWModule_Occurrence", original)));
            Assert.Empty(Kernel("torneTec_EIF_Opcode_Sequence_Replaced").Children(modification));
            Assert.Equal(0UL, start.Get<ulong>("Address", placed));
        }

        [Fact]
        public void EachRelationAnswersTheChildrenItsCompositionNames()
        {
            // ldi is LDI102, the second opcode of the hook sequence LOAD100. The opcode set has a
            // single action.
            IObjectBase ldi = Opcodes(hook)[1], action = Kernel("torneTec_EIF_Opcode_ActionEntities").TopNodes.Single();
            // These extra links give the opcode-side relations below something to answer. As in
            // the constructor, each tuple is (suffix, child, parent).
            foreach (var link in new[] { ("Entry_Pre", modification, ldi), ("Exit_Post", next, ldi), ("Moved", next, ldi), ("Moved_Post", modification, ldi),
                ("Action", action, ldi), ("Action_Prepare", action, ldi), ("Info", Info("LDI"), ldi), ("Modification", next, ldi) })
            {
                Kernel("torneTec_EIF_Opcode_" + link.Item1).Add(link.Item2, link.Item3);
            }
            // The expected Modification2Opcode row walks the following in order: entry LOAD300,
            // the hook, the Pre modification's NOPS at E00, the placed NOPS at 800, hook post
            // LOAD500, the follower's LOAD600 and NOPS at C00, then exit LOAD400. The Inner row is
            // the same list without its first and last opcode.
            var hookOpcodes = "NOP100 LDI102 RET104";
            // Opcode_Modified and Modification2Opcode_Hook_Post come before the relations they are made of: they must not depend on those having been asked first.
            var table = new (string Relation, IObjectBase Parent, string Children)[]
            {
                ("Opcode_Modified", ldi, "Modification800 ModificationC00"), ("Opcode_Modification2Opcode_Hook_Post", modification, "NOP500 LDI502 RET504"),
                ("Opcode", hook, hookOpcodes), ("Opcode", ldi, "RET104"), ("OpcodeInverse", ldi, "LOAD100 NOP100"), ("Opcode_Last", hook, "RET104"), ("Opcode_Prepare", hook, "NOP100"),
                ("Opcode_Execute", hook, "LDI102"), ("Opcode_Post", hook, "RET104"), ("Opcode_Sequence_2_Opcode", hook, hookOpcodes), ("Opcode_Sequence_Info", hook, "LOAD"),
                ("Opcode2Opcode_Info", ldi, "LDI"), ("Opcode_Info", ldi, "LDI"), ("Opcode_Action", ldi, "Action"), ("Opcode_Action_Prepare", ldi, "Action"),
                ("Opcode_Modification", ldi, "ModificationC00"), ("Opcode_Entry_Pre", ldi, "Modification800"), ("Opcode_Exit_Post", ldi, "ModificationC00"),
                ("Opcode_Modification2Opcode_Replacing", ldi, "Modification800 ModificationC00"), ("Opcode_Moved", ldi, "ModificationC00"),
                ("Opcode_Moved_Post", ldi, "Modification800"), ("Opcode_Modification2Opcode_Moved", ldi, "ModificationC00"),
                ("Opcode_Format", Info("LDI"), "F16"), ("Opcode_SubSequence_Info", loadInfo, "SubSequence_Info"),
                ("Opcode_SubSequence_Element_Info_Prepare", Child("torneTec_EIF_Opcode_SubSequence_Info", loadInfo), "NOP"),
                ("Opcode_SubSequence_Element_Info_Execute", Child("torneTec_EIF_Opcode_SubSequence_Info", loadInfo), "LDI"),
                ("Opcode_SubSequence_Element_Info_Post", Child("torneTec_EIF_Opcode_SubSequence_Info", loadInfo), "RET"),
                ("Opcode_Sequence_Entry", modification, "LOAD300"), ("Opcode_Sequence_Hook_Pre", modification, "LOAD100"), ("Opcode_Sequence_Execute", modification, "NOPS800"),
                ("Opcode_Sequence_Hook_Post", modification, "LOAD500"), ("Opcode_Sequence_Exit", modification, "LOAD400"), ("Opcode_Sequence", next, "LOAD600"),
                ("Opcode_Modification_Pre", modification, "ModificationE00"), ("Opcode_Modification_Post", modification, "ModificationC00"),
                ("Opcode_Modification2OpcodeSequence", modification, "NOPS800 NOPSE00 NOPSC00"),
                ("Opcode_Modification2OpcodeSequenceAll", modification, "LOAD300 LOAD100 NOPS800 LOAD500 LOAD400"),
                ("Opcode_Modification2Opcode_Entry", modification, "NOP300 LDI302 RET304"), ("Opcode_Modification2Opcode_Entry_Pre", modification, "NOP300 LDI302"),
                ("Opcode_Modification2Opcode_Entry_Post", modification, "RET304"), ("Opcode_Modification2Opcode_Hook_Pre", modification, hookOpcodes),
                ("Opcode_Modification2Opcode_Exit", modification, "NOP400 LDI402 RET404"), ("Opcode_Modification2Opcode_Exit_Pre", modification, "NOP400 LDI402"),
                ("Opcode_Modification2Opcode_Exit_Post", modification, "RET404"),
                ("Opcode_Modification2Opcode", modification, "NOP300 LDI302 RET304 " + hookOpcodes + " NOPE00 NOPE02 NOP800 NOP802 NOP500 LDI502 RET504 NOP600 LDI602 RET604 NOPC00 NOPC02 NOP400 LDI402 RET404"),
                ("Opcode_Modification2Opcode_Inner", modification, "RET304 " + hookOpcodes + " NOPE00 NOPE02 NOP800 NOP802 NOP500 LDI502 RET504 NOP600 LDI602 RET604 NOPC00 NOPC02 NOP400 LDI402"),
            };
            // Each row asks its relation through Ask with the torneTec_EIF_ prefix, and only rows
            // whose actual string differs from the expected one are kept. A relation that throws
            // shows its exception type name as the actual value.
            var wrong = table.Select(row => (row.Relation, row.Children, Actual: Ask("torneTec_EIF_" + row.Relation, relation => Show(relation.Children(row.Parent)))))
                .Where(row => row.Children != row.Actual).ToList();
            // The message lists every failing row as (relation, expected, actual).
            Assert.True(wrong.Count == 0, string.Join("\n", wrong));

            // Each pair links a relation to the entity type suffix whose Entities top nodes it
            // should answer. For example, Opcode_SubSequence_Element_Info_Prepare pairs with
            // torneTec_EIF_Opcode_SubSequence_Element_Info.
            var entityTypes = new[] { ("Opcode", ""), ("OpcodeInverse", ""), ("Opcode_Last", ""), ("Opcode_Action", "_Action"), ("Opcode_Format", "_Format"), ("Opcode_Info", "_Info"),
                ("Opcode_Sequence", "_Sequence"), ("Opcode_Sequence_Info", "_Sequence_Info"), ("Opcode_SubSequence_Info", "_SubSequence_Info"), ("Opcode_Modification", "_Modification"),
                ("Opcode_SubSequence_Element_Info_Prepare", "_SubSequence_Element_Info"), ("Opcode_SubSequence_Element_Info_Execute", "_SubSequence_Element_Info"),
                ("Opcode_SubSequence_Element_Info_Post", "_SubSequence_Element_Info") };
            // The top nodes are compared as Show strings, so their order and addresses must match
            // as well.
            var wrongTopNodes = entityTypes.Where(row => Ask("torneTec_EIF_" + row.Item1, relation => Show(relation.TopNodes)) != Show(Kernel("torneTec_EIF_Opcode" + row.Item2 + "Entities").TopNodes)).ToList();
            Assert.True(wrongTopNodes.Count == 0, string.Join("\n", wrongTopNodes));

            // Asked first on a new host, Opcode_Last and Modification2Opcode_Hook_Post build the opcode relation they are made of for its Handle.
            var fresh = new Start();
            // Both accessors are taken before DefineOpcodeSet, and before anything else asks for
            // the opcode relation.
            IRelationAccessor last = fresh.Management.GetRelationAccessor("torneTec_EIF_Opcode_Last", fresh.Handle);
            IRelationAccessor hookPost = fresh.Management.GetRelationAccessor("torneTec_EIF_Opcode_Modification2Opcode_Hook_Post", fresh.Handle);
            fresh.DefineOpcodeSet();
            IObjectBase nop = fresh.Encode(0, "NOP"), ret = fresh.Encode(2, "RET");
            // ret is made nop's Opcode child, and nop is made the Sequence_Hook_Post child of ret.
            // Both accessors taken above should then answer ret.
            fresh.Host.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode").Add(ret, nop);
            fresh.Host.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_Post").Add(nop, ret);
            Assert.Equal(new[] { ret, ret }, new[] { last.Children(nop).Single(), hookPost.Children(ret).Single() });
        }

        /// <summary>
        /// Ask gets the relation from Management with this test's Handle. Any exception becomes its
        /// type name, so one bad relation shows as a row mismatch instead of ending the test.
        /// </summary>
        private string Ask(string name, Func<IRelationAccessor, string> question)
        {
            try
            {
                return question(start.Management.GetRelationAccessor(name, start.Handle));
            }
            catch (Exception e)
            {
                return e.GetType().Name;
            }
        }
    }
}
