/*
 * Checks what the opcode data accessors answer and which sets they refuse, for opcodes, sequences,
 * sequence infos, sub-sequences and modifications. Reads go through Start.Get and writes through
 * the management's accessors, while the kernel's data aspect shows what is actually stored. TST,
 * added by the constructor, carries actions in both its format and its info, so their merge can be
 * traced. The link tests use LDIs whose flags are set by Flagged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.EIF.Action;
using torneTec.EIF.Datamanager.Opcode.Example;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Misc;
using Xunit;
using OpcodeFlags = torneTec.EIF.Dataobject.Definitions.Opcode.Flags;

namespace torneTec.EIF.Datamanager.Opcode.Tests
{
    public class DataTests
    {
        /// <summary>
        /// The link names, in the column order that Links prints.
        /// </summary>
        private static readonly string[] Kinds = { "OpcodeNext", "OpcodeNextExecution", "OpcodeNextPositive", "OpcodeNextNegative", "OpcodeNextCall", "OpcodeNextContinuous" };
        private readonly Start start = new Start();
        private readonly IDataAspect kernel;
        private readonly IObjectBase format;

        /// <summary>The opcode set plus TST 5aaa, whose format and info both carry actions, and whose info names a sequence.</summary>
        public DataTests()
        {
            start.DefineOpcodeSet();
            kernel = start.Host.BaseAccess.DataAspect;
            // The format's prepare action p = 1 and generate action g = 2 are merged into TST's
            // actions.
            format = start.Generator("torneTec_EIF_Opcode_Format").Generate("F16A", new List<byte> { 0xF0, 0x00 }, (byte)16, "p = 1", "g = 2");
            var parameter = start.Generator("torneTec_EIF_Opcode_Parameter").Generate("a", typeof(ulong).FullName);
            // Gives the info its prepare q = p + 1, generate opc = a and validate text, its LOAD
            // sequence with arguments r and t, and its one ulong parameter a.
            start.Generator("torneTec_EIF_Opcode_Info").Generate("TST", new List<byte> { 0x50, 0x00 }, OpcodeFlags.autoIncrement | OpcodeFlags.SideEffect, "", "q = p + 1",
                "", "", "", "", "", "opc = a", "generator.valid = a < 0x1000", format, "LOAD", new List<string> { "r", "t" }, new List<IObjectBase> { parameter });
        }

        private T Get<T>(string name, IObjectBase iObject) => start.Get<T>(name, iObject);

        private IResult Set<T>(string name, IObjectBase iObject, T value) => start.Management.GetDataAccessor<T>(name).SetValue(iObject, value);

        private static string Hex(IEnumerable<byte> bytes) => string.Concat(bytes.Select(b => b.ToString("X2")));

        /// <summary>
        /// Prints a null list as null, so it can be told apart from an empty one.
        /// </summary>
        private static string Join<T>(IEnumerable<T> values) => values == null ? "null" : string.Join(",", values);

        /// <summary>
        /// Prints name, address, length, code/content, flags and skip address, then the three
        /// action texts, the sequence call and each parameter with its type name.
        /// </summary>
        private string Text(IObjectBase opcode) => string.Join(" | ",
            string.Format("{0} {1:X4} {2} {3}/{4} {5:X} {6:X4}", Get<string>("Name", opcode), Get<ulong>("Address", opcode), Get<ulong>("Length", opcode),
                Hex(Get<IList<byte>>("Code", opcode)), Hex(Get<IList<byte>>("Content", opcode)), Get<uint>("Flags", opcode), Get<ulong>("AddressNextSkip", opcode)),
            Get<string>("ActionPrepare", opcode), Get<string>("ActionGenerate", opcode), Get<string>("ActionValidate", opcode),
            Get<string>("SequenceName", opcode) + "(" + Join(Get<IList<string>>("SequenceArguments", opcode)) + ")",
            Join(Get<IList<string>>("Parameter", opcode).Zip(Get<IList<Type>>("ParameterType", opcode), (p, t) => p + ":" + t.Name)));

        [Fact]
        public void OpcodeAnswersFromItsCodeInfoAndFormatWhetherDecodedOrEncoded()
        {
            var decoded = start.Decode(0x40, new List<byte> { 0x50, 0x07 }).Single();
            var encoded = start.Encode(0x60, "TST", "9");

            // Prepare puts the format's action first, generate puts the info's first, and only the
            // info validates. The code 5007 carries 7, and the skip address is 0x40 + 2.
            Assert.Equal("TST 0040 2 5007/5007 5 0042 | p = 1; q = p + 1 | opc = a; g = 2 | generator.valid = a < 0x1000 | LOAD(r,t) | a:UInt64", Text(decoded));
            Assert.Equal("TST 0060 2 5009/5009 5 0062 | p = 1; q = p + 1 | opc = a; g = 2 | generator.valid = a < 0x1000 | LOAD(r,t) | a:UInt64", Text(encoded));
        }

        [Fact]
        public void FlagsAreTheOpcodesOwnMergedWithItsInfosAndTheSetterKeepsTheOwnBits()
        {
            var ldi = start.Encode(0x20, "LDI", "1", "2");

            Assert.Same(Result.Success, Set("Flags", ldi, (uint)(OpcodeFlags.Skip | OpcodeFlags.autoIncrement)));
            // Reads merge in the info's bits, here REPEAT_UNTIL.
            Assert.Equal((uint)(OpcodeFlags.Skip | OpcodeFlags.autoIncrement | OpcodeFlags.REPEAT_UNTIL), Get<uint>("Flags", ldi));
            // The kernel keeps only Skip: autoIncrement, though passed to the setter, is not
            // stored and still reads back through the merge.
            Assert.Equal((uint)OpcodeFlags.Skip, kernel.GetDataAccessor<uint>("Flags").GetValue(ldi));
        }

        [Fact]
        public void ParsedActionsRunTheFormatsAndTheInfosText()
        {
            var tst = start.Encode(0x60, "TST", "9");
            var values = new FunctionProcessorValueContainer<ValueTypeUInt64>();
            // a = 7 goes into the shared container first, because the generate and validate
            // actions read a; the three actions then run in order on the same container.
            ActionExpression<ValueTypeUInt64>.GetAction("a = 7").Process(values, start.Flags);

            foreach (var name in new[] { "ActionPrepareAction", "ActionGenerateAction", "ActionValidateAction" })
            {
                Assert.True(((ActionBase<ValueTypeUInt64>)Get<object>(name, tst)).Process(values, start.Flags), name);
            }
            // p = 1 makes q = 2, opc takes a = 7, g = 2 comes from the format, and 7 < 0x1000 sets
            // generator.valid to 1.
            Assert.Equal("2 7 2 1", string.Join(" ", new[] { "q", "opc", "g", "generator.valid" }.Select(n => (ulong)ActionExpression<ValueTypeUInt64>.GetAction(n).GetValue(values, start.Flags))));
        }

        /// <summary>
        /// For each kind: the list, the single value and the Valid flag.
        /// </summary>
        private string NextAddresses(IObjectBase opcode) => string.Join(" | ", new[] { "AddressNext", "AddressNextPositive", "AddressNextNegative" }.Select(name =>
            string.Format("{0} {1:X} {2}", Join(Get<IList<ulong>>(name, opcode).Select(a => a.ToString("X"))), Get<ulong>(name, opcode), Get<bool>(name + "Valid", opcode))));

        [Fact]
        public void NextAddressesAreSetAsAListOrAppendedOneByOne()
        {
            var ldi = start.Encode(0x20, "LDI", "1", "2");

            foreach (var (name, address) in new[] { ("AddressNext", 0x30UL), ("AddressNext", 0x30UL), ("AddressNextPositive", 0x80UL), ("AddressNextPositive", 0x90UL), ("AddressNextNegative", 0x22UL) })
            {
                Assert.Same(Result.Success, Set(name, ldi, address));
            }
            // Single sets append. AddressNext already held 0x22, the address after the LDI at
            // 0x20, takes 0x30 only once, and reads back its last entry. The positive list keeps
            // 80 and 90 and reads 90.
            Assert.Equal("22,30 30 True | 80,90 90 True | 22 22 True", NextAddresses(ldi));
            // A whole list replaces AddressNext, and the branch lists stay as they were.
            Assert.Same(Result.Success, Set<IList<ulong>>("AddressNext", ldi, new List<ulong> { 0x50 }));
            Assert.Equal("50 50 True | 80,90 90 True | 22 22 True", NextAddresses(ldi));
        }

        [Fact]
        public void UnsetNextAddressesAreInvalidAndTheBranchListsAreReadOnly()
        {
            var tst = start.Decode(0x40, new List<byte> { 0x50, 0x07 }).Single();

            foreach (var name in new[] { "AddressNext", "AddressNextPositive", "AddressNextNegative" })
            {
                Assert.False(Get<bool>(name + "Valid", tst), name);
            }
            // With nothing set, the plain next address throws a generic Exception with message
            // IllegalValue, and the branch addresses throw NotSupportedException.
            Assert.Equal("IllegalValue", Assert.Throws<Exception>(() => Get<ulong>("AddressNext", tst)).Message);
            Assert.Throws<NotSupportedException>(() => Get<ulong>("AddressNextPositive", tst));
            Assert.Throws<NotSupportedException>(() => Get<ulong>("AddressNextNegative", tst));
            // Branch lists accept no whole-list set; they grow only by single sets.
            Assert.Same(Result.Error, Set<IList<ulong>>("AddressNextPositive", tst, new List<ulong> { 1 }));
            Assert.Same(Result.Error, Set<IList<ulong>>("AddressNextNegative", tst, new List<ulong> { 1 }));
        }

        /// <summary>
        /// Prints a dash where the Valid flag is false, so unset values are never read.
        /// </summary>
        private string Memory(IObjectBase opcode) => string.Join(" ", new[] { "AddressMemRead", "SizeMemRead", "AddressMemWrite", "SizeMemWrite" }.Select(name =>
            Get<bool>(name + "Valid", opcode) ? Get<ulong>(name, opcode).ToString("X") : "-"));

        [Fact]
        public void MemoryAccessesAreMadeByTheFirstSetAndReadBackWithTheirValidFlags()
        {
            var ldi = start.Encode(0x20, "LDI", "1", "2");
            var accesses = kernel.GetRelationAccessor("torneTec_EIF_Opcode_Access");

            Assert.Equal("- - - -", Memory(ldi));
            Assert.Throws<MissingMemberException>(() => Get<ulong>("AddressMemRead", ldi));
            Assert.Same(Result.Success, Set("AddressMemRead", ldi, 0x500UL));
            // Setting one value of an access creates that access while its partner stays invalid:
            // after AddressMemRead is set, SizeMemRead still throws.
            Assert.Same(Result.Success, Set("SizeMemWrite", ldi, 4UL));
            Assert.Equal("500 - - 4", Memory(ldi));
            Assert.Throws<MissingMemberException>(() => Get<ulong>("SizeMemRead", ldi));
            Set("SizeMemRead", ldi, 2UL);
            Set("AddressMemWrite", ldi, 0x600UL);
            Assert.Equal("500 2 600 4", Memory(ldi));
            // The four values live in two access entries, one for reading and one for writing.
            Assert.Equal(2, accesses.Children(ldi).Count());
        }

        /// <summary>
        /// Encodes an LDI at 0x10 with the given flags of its own; LDI's info bits are still merged
        /// in on reads.
        /// </summary>
        private IObjectBase Flagged(OpcodeFlags flags)
        {
            var opcode = start.Encode(0x10, "LDI", "1", "2");
            Set("Flags", opcode, (uint)flags);
            return opcode;
        }

        /// <summary>
        /// For each kind, gives the linked opcode's address in hex, or a dash.
        /// </summary>
        private string Links(IObjectBase opcode) => string.Join(" ", Kinds.Select(kind => Get<IObjectBase>(kind, opcode)).Select(next => next == null ? "-" : Get<ulong>("Address", next).ToString("X")));

        [Fact]
        public void NextOpcodeLinksAreReadByTheKindsTheFlagsAllow()
        {
            IObjectBase b = start.Encode(0xB0, "NOP"), c = start.Encode(0xC0, "NOP"), d = start.Encode(0xD0, "NOP");
            IObjectBase plain = Flagged(OpcodeFlags.None), skip = Flagged(OpcodeFlags.Skip), branch = Flagged(OpcodeFlags.BranchConditional);
            IObjectBase call = Flagged(OpcodeFlags.BranchCall | OpcodeFlags.BranchCallLocal), skipBranch = Flagged(OpcodeFlags.Skip | OpcodeFlags.BranchConditional);
            IObjectBase relinked = Flagged(OpcodeFlags.None), beq = start.Encode(0x40, "BEQ", "4");
            // skip's only link is made directly in the opcode relation; it reads back as
            // OpcodeNext but not as OpcodeNextExecution.
            start.Management.GetRelationAccessor("torneTec_EIF_Opcode", start.Handle).Add(b, skip);

            // A later set replaces an earlier one on the same opcode, whatever the kind: plain
            // ends on c and relinked ends on d.
            var results = new[]
            {
                Set("OpcodeNext", plain, b), Set("OpcodeNextExecution", plain, c), Set("OpcodeNextExecution", relinked, b), Set("OpcodeNext", relinked, d),
                Set("OpcodeNextPositive", branch, c), Set("OpcodeNextNegative", branch, b), Set("OpcodeNextPositive", beq, c), Set("OpcodeNextNegative", beq, b),
                Set("OpcodeNextCall", call, c), Set("OpcodeNextContinuous", call, b),
                Set("OpcodeNextContinuous", skipBranch, d), Set("OpcodeNextNegative", skipBranch, b), Set("OpcodeNextPositive", skipBranch, c),
            };

            Assert.All(results, result => Assert.Same(Result.Success, result));
            // A conditional branch reads its negative link as next and execution, and a call reads
            // its continuous link. Skip empties execution, and Skip with BranchConditional still
            // allows positive, negative and continuous. BEQ answers like branch from its info's
            // flags alone.
            Assert.Equal(new[] { "C0 C0 - - - -", "D0 D0 - - - -", "B0 - - - - -", "B0 B0 C0 B0 - -", "B0 B0 C0 B0 - -", "B0 B0 - - C0 B0", "B0 - C0 B0 - D0" },
                new[] { plain, relinked, skip, branch, beq, call, skipBranch }.Select(Links));
        }

        [Fact]
        public void SettersRefuseLinksTheFlagsDoNotAllowAndReadOnlyData()
        {
            IObjectBase b = start.Encode(0xB0, "NOP"), plain = Flagged(OpcodeFlags.None), skip = Flagged(OpcodeFlags.Skip);
            var tst = start.Encode(0x60, "TST", "9");

            // The first four links are forbidden by the flags; the rest are read-only data,
            // including a format's Length.
            Assert.All(new[]
            {
                Set("OpcodeNextPositive", plain, b), Set("OpcodeNextNegative", plain, b), Set("OpcodeNextCall", plain, b), Set("OpcodeNextExecution", skip, b),
                Set("Name", tst, "X"), Set("Length", tst, 4UL), Set("AddressNextSkip", tst, 0UL), Set("AddressNextValid", tst, false), Set("SequenceName", tst, "X"),
                Set<IList<string>>("Parameter", tst, new List<string>()), Set("ActionPrepare", tst, "x"), Set<object>("ActionGenerateAction", tst, null), Set("Length", format, 4UL),
            }, result => Assert.Same(Result.Error, result));
            // The refused sets leave no link and no changed data.
            Assert.Equal(new[] { "- - - - - -", "- - - - - -" }, new[] { plain, skip }.Select(Links));
            Assert.StartsWith("TST 0060 2 5009/5009 5 0062 | p = 1; q = p + 1 |", Text(tst));
        }

        /// <summary>
        /// Makes the LOAD sequence info with parameters r and i and one element naming Execute, the
        /// opcode relation and LDI with r and t. It then makes a template sequence with arguments 1
        /// and 2, a sequence at 0x100 with 3 and 0x41, a sub-sequence info, and a modification made
        /// from the template at 0x800.
        /// </summary>
        private (IObjectBase Sequence, IObjectBase Info, IObjectBase SubSequence, IObjectBase Modification) SequenceObjects()
        {
            var info = start.SequenceInfo("LOAD", "generator.valid = 1; t = i + 1", "generator.valid = r < 16", new[] { "r", "i" }, ("Execute", "torneTec_EIF_Opcode", "LDI", new[] { "r", "t" }));
            var sequences = start.Generator("torneTec_EIF_Opcode_Sequence", start.Handle, start.Flags);
            var template = sequences.Generate("LOAD", (IEnumerable<object>)new List<object> { 1UL, 2UL });
            return (sequences.Generate(0x100UL, "LOAD", new List<object> { 3UL, 0x41UL }), info, start.Generator("torneTec_EIF_Opcode_SubSequence_Info").Generate("u = t"),
                start.Generator("torneTec_EIF_Opcode_Modification", start.Handle, start.Flags).Generate(null, template, 0x800UL));
        }

        private string Text((IObjectBase Sequence, IObjectBase Info, IObjectBase SubSequence, IObjectBase Modification) o) => string.Join(" | ",
            string.Format("{0} {1:X} {2} {3}", Get<string>("Name", o.Sequence), Get<ulong>("Address", o.Sequence), Join(Get<IList<string>>("Arguments", o.Sequence)), Get<bool>("IsCustom", o.Sequence)),
            string.Format("{0} {1} {2} {3}", Join(Get<IList<string>>("Parameter", o.Info)), Join(Get<IList<Type>>("ParameterType", o.Info).Select(t => t.Name)), Get<string>("ActionGenerate", o.Info), Get<string>("ActionValidate", o.Info)),
            Get<string>("ActionGenerate", o.SubSequence),
            string.Format("{0:X} {1}", Get<ulong>("Address", o.Modification), Get<ulong>("Length", o.Modification)));

        [Fact]
        public void SequenceInfoSubSequenceAndModificationAnswerFromTheirObjects()
        {
            var objects = SequenceObjects();

            Assert.Same(Result.Success, Set("Address", objects.Sequence, 0x200UL));
            // Arguments read back in decimal, with 0x41 as 65; the sequence address is settable,
            // so 0x100 becomes 0x200.
            Assert.Equal("LOAD 200 3,65 False | r,i UInt64,UInt64 generator.valid = 1; t = i + 1 generator.valid = r < 16 | u = t | 800 2", Text(objects));
        }

        [Fact]
        public void ReadOnlySequenceInfoSubSequenceAndModificationDataRefusesASet()
        {
            var objects = SequenceObjects();

            Assert.All(new[]
            {
                Set("Name", objects.Sequence, "X"), Set<IList<string>>("Parameter", objects.Info, new List<string>()), Set<IList<Type>>("ParameterType", objects.Info, new List<Type>()),
                Set("ActionGenerate", objects.Info, "x"), Set("ActionValidate", objects.Info, "x"), Set("ActionGenerate", objects.SubSequence, "x"),
                Set("Address", objects.Modification, 1UL), Set("Length", objects.Modification, 1UL),
            }, result => Assert.Same(Result.Error, result));
            // Every set was refused and the data stays as built, so the address is still 0x100.
            Assert.Equal("LOAD 100 3,65 False | r,i UInt64,UInt64 generator.valid = 1; t = i + 1 generator.valid = r < 16 | u = t | 800 2", Text(objects));
        }
    }
}
