/*
 * Checks the area relation, which gathers the opcodes reachable from a function head up to its end
 * opcodes. The constructor decodes nine opcodes in three runs, links them under a NOP head at
 * 0x100 and keys them by address. Each test sets the head's end list and compares the area's
 * addresses.
 */
using System.Collections.Generic;
using System.Linq;
using torneTec.EIF.Datamanager.Opcode.Example;
using TorneTec.Hbc.Data;
using Xunit;

namespace torneTec.EIF.Datamanager.Opcode.Tests
{
    public class AreaTests
    {
        private readonly Start start = new Start();
        private readonly Dictionary<ulong, IObjectBase> opcodes = new Dictionary<ulong, IObjectBase>();
        private readonly IRelationAccessor opcodeRelation;
        private readonly IObjectBase function;

        /// <summary>
        /// 00 LDI; 02 BEQ +4 (else 04, then 08); 04 LDI; 06 JMP 0A; 08 LDI; 0A CALL 10; 0C RET; 10 LDI; 12 RET — linked as the host links them.
        /// </summary>
        public AreaTests()
        {
            start.DefineOpcodeSet();
            var bytes = new byte[] { 0x11, 0x01, 0x40, 0x04, 0x12, 0x02, 0x20, 0x0A, 0x13, 0x03, 0x30, 0x10, 0xFF, 0xFF, 0x00, 0x00, 0x14, 0x04, 0xFF, 0xFF };
            // Each pair is a start offset and a count of two-byte opcodes: 0x00 with 6 covers 0x00
            // to 0x0B, 0x0C with 1 covers 0x0C, and 0x10 with 2 covers 0x10 to 0x13, so 0x0E and
            // 0x0F stay undecoded.
            foreach (var pair in new[] { (0x00, 6), (0x0C, 1), (0x10, 2) })
            {
                foreach (var opcode in start.Decode((ulong)pair.Item1, bytes.Skip(pair.Item1).Take(2 * pair.Item2).ToList()))
                {
                    opcodes.Add(start.Get<ulong>("Address", opcode), opcode);
                }
            }
            opcodeRelation = start.Management.GetRelationAccessor("torneTec_EIF_Opcode", start.Handle);
            function = start.Encode(0x100, "NOP");
            // Each pair is parent then child, while Add takes the child first; 0x100 stands for
            // the NOP head.
            foreach (var link in new[] { (0x100, 0x00), (0x00, 0x02), (0x02, 0x04), (0x02, 0x08), (0x04, 0x06), (0x06, 0x0A), (0x08, 0x0A), (0x0A, 0x0C), (0x0A, 0x10), (0x10, 0x12) })
            {
                opcodeRelation.Add(opcodes[(ulong)link.Item2], link.Item1 == 0x100 ? function : opcodes[(ulong)link.Item1]);
            }
        }

        private string Area(params ulong[] ends)
        {
            var endRelation = start.Host.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Area_End");
            endRelation.Set(function, ends.Select(a => opcodes[a]).ToList());
            var area = start.Management.GetRelationAccessor("torneTec_EIF_Opcode_Area_Function", start.Handle, opcodeRelation, endRelation);
            // Every expected string lists the addresses in ascending order.
            return string.Join(" ", area.Children(function).Select(o => start.Get<ulong>("Address", o).ToString("X2")));
        }

        [Fact]
        public void AreaHoldsEveryReachableOpcodeOnce()
        {
            Assert.Equal("00 02 04 06 08 0A 10 12", Area());
        }

        [Fact]
        public void AreaEndsAtTheEndOpcodes()
        {
            // An end opcode is left out, together with everything reachable only through it.
            Assert.Equal("00 02 04 06 08", Area(0x0A));
            Assert.Equal("00 02 04 06 08 0A 10", Area(0x12));
        }

        [Fact]
        public void AreaEndReachedOnOneBranchOnlyKeepsTheOtherBranch()
        {
            // Ending at 08 cuts only that branch, because 0A is still reached from 06.
            Assert.Equal("00 02 04 06 0A 10 12", Area(0x08));
            Assert.Equal("00 02 08 0A 10 12", Area(0x04));
        }
    }
}
