// Stand-in for torneTec.EIF.Dataobject.Definitions.Opcode: the opcode flag bits, one bit each.
using System;

namespace torneTec.EIF.Dataobject.Definitions.Opcode
{
    [Flags]
    public enum Flags : uint
    {
        None = 0,
        autoIncrement = 1 << 0,
        deterministc = 1 << 1,
        SideEffect = 1 << 2,
        BoundaryTesting = 1 << 3,
        REPEAT_UNTIL = 1 << 4,
        RIPE_STEAL = 1 << 5,
        IOLL_BLOCK = 1 << 6,
        ACTIVE = 1 << 7,
        CodeOpcode_Call = 1 << 8,
        CodeOpcode_Jump = 1 << 9,
        CodeOpcode_Change_Flow = 1 << 10,
        Skip = 1 << 11,
        SkipSequence = 1 << 12,
        BranchConditional = 1 << 13,
        BranchCall = 1 << 14,
        BranchCallLocal = 1 << 15,
    }
}
