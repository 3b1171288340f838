/*
 * Decorates an opcode relation so that an object's children become every opcode reached by walking
 * the opcode graph from its start opcodes until an end opcode. Each opcode's relation children are
 * its successors; GetNextOpcode reads at most the first two. TopNodes and Children pair a start
 * set with an end set and pass both to the private Children, which runs ParseOpcode once per
 * start. ParseOpcode follows straight-line and call successors and stops at plain jumps. At a
 * flow-changing opcode it calls GetOpcodesCondition to find where the two branches meet, then
 * recurses into each branch, bounded by that meeting point. Addresses and flags come from data
 * accessors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Function;
using torneTec.EIF.Container;
using System.Collections;
using torneTec.EIF.Tools;
using TorneTec.Hbc.Data.Management;
using TorneTec.Hbc.Data.Helpers.RelationAccessor;
using TorneTec.Hbc.Data.Helpers.DataAccessor;
using torneTec.EIF.Dataobject.Definitions.Opcode;

namespace torneTec.EIF.Datamanager.Opcode.Relation
{
    #region Class AreaAccessor

    public class AreaAccessor : DecoratorRelationAccessor
    {
        #region Variables
        /// <summary>
        /// Relation accessors
        /// </summary>
        private IRelationAccessor iRelOpcode;
        /// <summary>
        /// iRelOpcode above gives each opcode's successors; iRelOpcodeNext gives the end opcodes at
        /// which every walk stops.
        /// </summary>
        private IRelationAccessor iRelOpcodeNext;

        /// <summary>
        /// Data accessors
        /// </summary>
        private IDataAccessor<UInt64> iDatAddress;
        /// <summary>
        /// Address is the key for telling whether both branches reached the same opcode. Flags is
        /// cast to Flags to classify call, jump and flow-change opcodes.
        /// </summary>
        private IDataAccessor<UInt32> iDatFlags;

        /// <summary>
        /// ArgumentSchema for constructor
        /// first argument: Handle
        /// second argument: IRelationAccessor of the opcode relation
        /// third argument: IRelationAccessor of the end opcodes
        /// </summary>
        Type[][] ArgumentSchema = new Type[][]{
            new Type[] {typeof(Container.Container),
                        typeof(IRelationAccessor),
                        typeof(IRelationAccessor)}}; // default
        #endregion
        #region Constructors
        public AreaAccessor(Access Access, Access AccessBase, IList args)
        {
            // Only schema index 0 is accepted, and any other result throws; args[0] must be a
            // Container, but it is not kept.
            int nArgumentSchema = ArgumentParser.CheckArgumentSchema(args, ArgumentSchema);
            if (nArgumentSchema == 0)
            {
                // The opcode relation serves both as the decorated relation and as the successor
                // source for the walks.
                this.Decorated = (IRelationAccessor)args[1];
                this.iRelOpcode = (IRelationAccessor)args[1];
                this.iRelOpcodeNext = (IRelationAccessor)args[2];
            }
            else
            {
                throw new NotSupportedException();
            }

            // Both accessors are taken from Access, not from AccessBase.
            iDatAddress = Access.DataAspect.GetDataAccessor<UInt64>("Address");
            iDatFlags = Access.DataAspect.GetDataAccessor<UInt32>("Flags");
        }
        #endregion Constructors

        #region Override public methods of decorated irelationaccessor
        public override IEnumerable<IObjectBase> TopNodes
        {
            get
            {
                // The opcode relation's top nodes are the starts, and the end relation's top nodes
                // are where the walks stop.
                return this.Children(Decorated.TopNodes, iRelOpcodeNext.TopNodes);
            }
        }

        public override IEnumerable<IObjectBase> Children(IObjectBase t)
        {
            // For object t, its opcode-relation children are the starts and its end-relation
            // children are the stops.
            return this.Children(Decorated.Children(t), iRelOpcodeNext.Children(t));
        }

        #endregion

        #region Logic
        private IEnumerable<IObjectBase> Children(IEnumerable<IObjectBase> OpcodesBegin, IEnumerable<IObjectBase> OpcodesEnd)
        {
            List<IObjectBase> Opcodes = new List<IObjectBase>();
            // Both inputs are copied into lists, so each enumerable is read only once.
            List<IObjectBase> OpcodesCodeBegin = new List<IObjectBase>(OpcodesBegin);
            List<IObjectBase> OpcodesCodeEnd = new List<IObjectBase>(OpcodesEnd);

            // With no start opcodes, the result is an empty list.
            if (OpcodesCodeBegin.Count == 0)
            {
                return Opcodes;
            }

            foreach (IObjectBase Opcode in OpcodesCodeBegin)
            {
                // A start opcode that an earlier start's walk already collected is skipped.
                if (!Opcodes.Contains(Opcode))
                {
                    List<IObjectBase> RetOpcodes = null;
                    // Each walk gets its own copy of the end list and a fresh processed list,
                    // because the recursion adds branch heads to end lists and marks opcodes as
                    // processed.
                    ParseOpcode(Opcode, new List<IObjectBase>(OpcodesCodeEnd), new List<IObjectBase>(), new List<IObjectBase>(), out RetOpcodes, "");
                    Opcodes.AddRange(RetOpcodes);
                }
            }
            return Opcodes;
        }

        /// <summary>
        /// Returns the second successor when there is one, otherwise the first; the result is false
        /// only when there are no successors.
        /// </summary>
        public bool GetNextOpcode(IObjectBase iObjectOpcode, out IObjectBase iObjectOpcodeNext)
        {
            IObjectBase iObjectOpcodeSecond;
            bool ret = GetNextOpcode(iObjectOpcode, out iObjectOpcodeNext, out iObjectOpcodeSecond);
            if (iObjectOpcodeSecond != null)
            {
                iObjectOpcodeNext = iObjectOpcodeSecond;
            }
            return ret;
        }

        /// <summary>
        /// Only the first two children are read, and any further ones are ignored. It returns true
        /// with only the first set when there is a single child, and false with both null when
        /// there are none.
        /// </summary>
        public bool GetNextOpcode(IObjectBase iObjectOpcode, out IObjectBase iObjectOpcodeFirst, out IObjectBase iObjectOpcodeSecond)
        {
            var Children = iRelOpcode.Children(iObjectOpcode).GetEnumerator();
            if (!Children.MoveNext())
            {
                iObjectOpcodeFirst = null;
                iObjectOpcodeSecond = null;
                return false;
            }
            iObjectOpcodeFirst = Children.Current;
            if (!Children.MoveNext())
            {
                iObjectOpcodeSecond = null;
                return true;
            }
            iObjectOpcodeSecond = Children.Current;
            return true;
        }

        /// <summary>
        /// Walks both branches of a conditional opcode in lockstep, recording each visited address
        /// on its own side. The first opcode on one side whose address was already seen on the
        /// other is returned as the meeting point. For example, with false path F, F2, J and true
        /// path T, J, the second round records J on the true side, and the third returns J from the
        /// false side.
        /// </summary>
        public IObjectBase GetOpcodesCondition(IObjectBase iObjectOpcode, out IObjectBase OpcodeTrue, out IObjectBase OpcodeFalse, List<IObjectBase> OpcodeProcessed)
        {
            List<IObjectBase> OpcodesFinallyTrue = new List<IObjectBase>();
            List<IObjectBase> OpcodesFinallyFalse = new List<IObjectBase>();
            IObjectBase TrueChildOpcode = null, TrueChildOpcodeNext, TrueChildOpcodeBranch, FalseChildOpcode;
            // The first successor is treated as the false branch, and the second as the true
            // branch.
            GetNextOpcode(iObjectOpcode, out FalseChildOpcode, out TrueChildOpcode);
            IObjectBase FalseChildOpcodeNext, FalseChildOpcodeBranch;
            // Addresses visited per branch; the checks against the opposite dictionary decide
            // where the branches meet.
            Dictionary<ulong, IObjectBase> OpcodeProcessedTrue = new Dictionary<ulong, IObjectBase>();
            Dictionary<ulong, IObjectBase> OpcodeProcessedFalse = new Dictionary<ulong, IObjectBase>();

            OpcodeFalse = FalseChildOpcode;
            OpcodeTrue = TrueChildOpcode;
            // Check if there are nodes which are used as fallouts, but are never processed in Branch 2.
            while (TrueChildOpcode != null || FalseChildOpcode != null)
            {
                if (TrueChildOpcode != null)
                {
                    // Safe all processed nodes from Branch 2.
                    ulong Address = iDatAddress.GetValue(TrueChildOpcode);
                    // An address already reached by the false side ends the search here.
                    if (OpcodeProcessedFalse.ContainsKey(Address) == false)
                    {
                        OpcodeProcessedTrue.Add(Address, TrueChildOpcode);
                    }
                    else
                    {
                        // A branch head that is itself the meeting point is cleared, so the caller
                        // does not parse it as a branch. For example, for an if without else whose
                        // target T follows fall-through F, the false side reaches T, so OpcodeTrue
                        // becomes null.
                        if (TrueChildOpcode == OpcodeTrue)
                        {
                            OpcodeTrue = null;
                        }
                        if (TrueChildOpcode == OpcodeFalse)
                        {
                            OpcodeFalse = null;
                        }
                        return TrueChildOpcode;
                    }
                }

                if (FalseChildOpcode != null)
                {
                    // Safe all processed nodes from Branch 1.
                    ulong Address = iDatAddress.GetValue(FalseChildOpcode);
                    // The same test from the false side against addresses of the true side.
                    if (OpcodeProcessedTrue.ContainsKey(Address) == false)
                    {
                        OpcodeProcessedFalse.Add(Address, FalseChildOpcode);
                    }
                    else
                    {
                        if (FalseChildOpcode == OpcodeTrue)
                        {
                            OpcodeTrue = null;
                        }
                        if (FalseChildOpcode == OpcodeFalse)
                        {
                            OpcodeFalse = null;
                        }
                        return FalseChildOpcode;
                    }
                }

                // Both sides advance one step per round.
                GetNextOpcode(TrueChildOpcode, out TrueChildOpcodeNext, out TrueChildOpcodeBranch);
                GetNextOpcode(FalseChildOpcode, out FalseChildOpcodeNext, out FalseChildOpcodeBranch);
                if (TrueChildOpcodeBranch == null)
                {
                    TrueChildOpcode = TrueChildOpcodeNext;
                }
                else
                {
                    // A flow-changing opcode with two successors keeps the first and queues the
                    // second for later. Any other opcode with two successors, such as a call,
                    // moves to the second.
                    Flags TrueFlags = (Flags)iDatFlags.GetValue(TrueChildOpcode);
                    if ((TrueFlags & Flags.CodeOpcode_Change_Flow) > 0)
                    {
                        if (OpcodeProcessedTrue.ContainsKey(iDatAddress.GetValue(TrueChildOpcodeBranch)) == false &&
                            OpcodesFinallyTrue.Contains(TrueChildOpcodeBranch) == false)
                        {
                            OpcodesFinallyTrue.Add(TrueChildOpcodeBranch);
                        }
                        TrueChildOpcode = TrueChildOpcodeNext;
                    }
                    else
                    {
                        TrueChildOpcode = TrueChildOpcodeBranch;
                    }
                }

                if (FalseChildOpcodeBranch == null)
                {
                    FalseChildOpcode = FalseChildOpcodeNext;
                }
                else
                {
                    Flags FalseFlags = (Flags)iDatFlags.GetValue(FalseChildOpcode);
                    if ((FalseFlags & Flags.CodeOpcode_Change_Flow) > 0)
                    {
                        if (OpcodeProcessedFalse.ContainsKey(iDatAddress.GetValue(FalseChildOpcodeBranch)) == false &&
                            OpcodesFinallyFalse.Contains(FalseChildOpcodeBranch) == false)
                        {
                            OpcodesFinallyFalse.Add(FalseChildOpcodeBranch);
                        }
                        FalseChildOpcode = FalseChildOpcodeNext;
                    }
                    else
                    {
                        FalseChildOpcode = FalseChildOpcodeBranch;
                    }
                }

                // Coming back to an address already visited on the same side stops that side, so
                // loops end.
                if (TrueChildOpcode != null && OpcodeProcessedTrue.ContainsKey(iDatAddress.GetValue(TrueChildOpcode)))
                {
                    TrueChildOpcode = null;
                }
                if (FalseChildOpcode != null && OpcodeProcessedFalse.ContainsKey(iDatAddress.GetValue(FalseChildOpcode)))
                {
                    FalseChildOpcode = null;
                }
                // With both sides stopped, the walk resumes from the queued branch targets, if any
                // remain.
                if (TrueChildOpcode == null && FalseChildOpcode == null)
                {
                    IObjectBase TempUpperIntersection = null;
                    TrueChildOpcode = null;
                    foreach (IObjectBase FinallyTrue in new List<IObjectBase>(OpcodesFinallyTrue))
                    {
                        if (OpcodeProcessedTrue.ContainsKey(iDatAddress.GetValue(FinallyTrue)))
                        {
                            OpcodesFinallyTrue.Remove(FinallyTrue);
                            continue;

                        }

                        // The first queued target that neither side has seen is taken. Failing
                        // that, the earliest one already seen by the other side is taken, and the
                        // next round returns it as the meeting point.
                        if (OpcodeProcessedFalse.ContainsKey(iDatAddress.GetValue(FinallyTrue)) == false)
                        {
                            OpcodesFinallyTrue.Remove(FinallyTrue);
                            TrueChildOpcode = FinallyTrue;
                            break;
                        }
                        if (TempUpperIntersection == null)
                        {
                            TempUpperIntersection = FinallyTrue;
                        }
                    }
                    if (TrueChildOpcode == null)
                    {
                        TrueChildOpcode = TempUpperIntersection;
                    }

                    IObjectBase TempLowerIntersection = null;
                    FalseChildOpcode = null;
                    foreach (IObjectBase FinallyFalse in new List<IObjectBase>(OpcodesFinallyFalse))
                    {
                        if (OpcodeProcessedFalse.ContainsKey(iDatAddress.GetValue(FinallyFalse)))
                        {
                            OpcodesFinallyFalse.Remove(FinallyFalse);
                            continue;

                        }
                        if (OpcodeProcessedTrue.ContainsKey(iDatAddress.GetValue(FinallyFalse)) == false)
                        {
                            OpcodesFinallyFalse.Remove(FinallyFalse);
                            FalseChildOpcode = FinallyFalse;
                            break;
                        }
                        if (TempLowerIntersection == null)
                        {
                            TempLowerIntersection = FinallyFalse;
                        }
                    }
                    if (FalseChildOpcode == null)
                    {
                        FalseChildOpcode = TempLowerIntersection;
                    }
                }
            }
            // This is reached only when no meeting point was found. The true head is returned as
            // the continuation and its out value is cleared, so the caller parses only the false
            // branch up to it and then carries on there.
            IObjectBase ret = OpcodeTrue;
            OpcodeTrue = null;
            return ret;
        }

        /// <summary>
        /// Collects opcodes in visit order into iObjectOpcodes and also returns that same list.
        /// OpcodeProcessed is shared across the whole recursion, so each opcode is emitted at most
        /// once per top-level walk.
        /// </summary>
        public List<IObjectBase> ParseOpcode(IObjectBase iObjectOpcode, List<IObjectBase> OpcodesEnd, List<IObjectBase> OpcodeProcessed, List<IObjectBase> iObjectOpcodeCallStack, out List<IObjectBase> iObjectOpcodes, string prefix)
        {
            iObjectOpcodes = new List<IObjectBase>();
            IObjectBase ChildOpcode = iObjectOpcode;
            do
            {
                // The walk stops at an end opcode, which is not included, or at an opcode already
                // emitted.
                if (OpcodesEnd.Contains(iObjectOpcode))
                {
                    return iObjectOpcodes;
                }
                if (OpcodeProcessed.Contains(iObjectOpcode))
                {
                    return iObjectOpcodes;
                }

                OpcodeProcessed.Add(iObjectOpcode);
                iObjectOpcodes.Add(iObjectOpcode);
                Flags flags = (Flags)iDatFlags.GetValue(iObjectOpcode);

                // For a call, the walk continues at the second successor. If the call has only one
                // successor, ChildOpcode becomes null and the walk ends after the call.
                if ((flags & Flags.CodeOpcode_Call) == Flags.CodeOpcode_Call)
                {
                    // Child continuation
                    IObjectBase ChildOpcodeNext;
                    GetNextOpcode(iObjectOpcode, out ChildOpcodeNext, out ChildOpcode);
                }
                else if ((flags & Flags.CodeOpcode_Jump) > 0)
                {
                    // non condition jmps
                    return iObjectOpcodes;
                }
                else if ((flags & Flags.CodeOpcode_Change_Flow) > 0)
                {
                    //Branch 1=Current Child and Branch 2=Next Child
                    //Search condition (if) and sort true and false
                    IObjectBase OpcodesTrue;
                    IObjectBase OpcodesFalse;
                    // ChildOpcode receives the meeting point, where the walk resumes after both
                    // branches are parsed.
                    ChildOpcode = GetOpcodesCondition(iObjectOpcode, out OpcodesTrue, out OpcodesFalse, new List<IObjectBase>());

                    // A branch head that is itself an end opcode is dropped, so that branch is not
                    // parsed.
                    if ((OpcodesTrue != null) && (OpcodesEnd.Contains(OpcodesTrue)))
                    {
                        // safety break condition because True end is reached
                        OpcodesTrue = null;
                    }
                    if ((OpcodesFalse != null) && (OpcodesEnd.Contains(OpcodesFalse)))
                    {
                        // safety break condition because False end is reached
                        OpcodesFalse = null;
                    }
                    // else or else_if branch => Test if correct continuation
                    if ((OpcodesTrue != null) && (OpcodesFalse != null))
                    {
                        // if else loop, please continue program path  
                        List<IObjectBase> OpcodesCodeReturn1 = null;
                        // The false branch stops at the true head or at the meeting point, and the
                        // true branch below stops at the false head or at the meeting point, so
                        // neither walk runs into the other branch. The false branch is parsed
                        // first.
                        List<IObjectBase> OpcodesCodeEndFlags1 = new List<IObjectBase>(OpcodesEnd);
                        OpcodesCodeEndFlags1.Add(OpcodesTrue);
                        OpcodesCodeEndFlags1.Add(ChildOpcode);
                        ParseOpcode(OpcodesFalse, OpcodesCodeEndFlags1, OpcodeProcessed, iObjectOpcodeCallStack, out OpcodesCodeReturn1, prefix + " ");
                        iObjectOpcodes.AddRange(OpcodesCodeReturn1);

                        List<IObjectBase> OpcodesCodeReturn2 = null;
                        List<IObjectBase> OpcodesCodeEndFlags2 = new List<IObjectBase>(OpcodesEnd);
                        OpcodesCodeEndFlags2.Add(OpcodesFalse);
                        OpcodesCodeEndFlags2.Add(ChildOpcode);
                        ParseOpcode(OpcodesTrue, OpcodesCodeEndFlags2, OpcodeProcessed, iObjectOpcodeCallStack, out OpcodesCodeReturn2, prefix + " ");
                        iObjectOpcodes.AddRange(OpcodesCodeReturn2);
                    }
                    else if (OpcodesFalse != null)
                    {
                        // IF loop end - but not END_IF -> continue True
                        List<IObjectBase> OpcodesCodeReturn;
                        // Only the false branch is parsed, up to the meeting point, which covers
                        // the case where the true head was itself the meeting point.
                        List<IObjectBase> OpcodesCodeEndFalse = new List<IObjectBase>(OpcodesEnd);
                        OpcodesCodeEndFalse.Add(ChildOpcode);
                        ParseOpcode(OpcodesFalse, OpcodesCodeEndFalse, OpcodeProcessed, iObjectOpcodeCallStack, out OpcodesCodeReturn, prefix + " ");
                        iObjectOpcodes.AddRange(OpcodesCodeReturn);
                    }
                    else if (OpcodesTrue != null)
                    {
                        // IF loop with END_IF so path was false and continue by END_IF.
                        List<IObjectBase>
                        OpcodesCodeReturn;
                        // Only the true branch is parsed, up to the meeting point.
                        List<IObjectBase> OpcodesCodeReturnEnd = new List<IObjectBase>(OpcodesEnd);
                        OpcodesCodeReturnEnd.Add(ChildOpcode);
                        ParseOpcode(OpcodesTrue, OpcodesCodeReturnEnd, OpcodeProcessed, iObjectOpcodeCallStack, out OpcodesCodeReturn, prefix + " ");
                        iObjectOpcodes.AddRange(OpcodesCodeReturn);
                    }
                }
                else
                {
                    // Straight-line opcode: move to the second successor if present, otherwise the
                    // first.
                    GetNextOpcode(iObjectOpcode, out ChildOpcode);
                }
                // Continue from the chosen successor or meeting point; a null value ends the walk.
                iObjectOpcode = ChildOpcode;
            } while (iObjectOpcode != null);
            return iObjectOpcodes;
        }
        #endregion Logic
    }
    #endregion Class AreaAccessor
}
