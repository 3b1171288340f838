/*
 * Inserts opcode sequences as modifications into a chain of modification objects and acts as a
 * relation accessor. The constructor requires a handle container and a flags container, builds the
 * base and opcode tools from them and fetches the sequence and modification generators. CanAdd and
 * Add both find the insertion point through the recursive FindInsertingPosition. It yields the
 * object to link after plus the two relations to use, or null. Add then places each sequence in a
 * 4-byte aligned free code area and chains the new modifications. It rewires relations only after
 * all of them succeed; on a failure it flags the ones already made as deleted.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using torneTec.Common.Foundation.FundamentalTypes;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Misc;
using TorneTec.Hbc.Data.Helpers.RelationAccessor;
using torneTec.EIF.Tools.Base;
using torneTec.EIF.Tools.Opcode;
using torneTec.EIF.Tools;

namespace torneTec.EIF.Datamanager.Opcode.Relation
{
    using Container = torneTec.EIF.Container.Container;
    public class Modification2OpcodeSequence : DecoratorRelationAccessor
    {
        private torneTec.EIF.Tools.Base.Tool BaseTool;
        private torneTec.EIF.Tools.Opcode.Tool OpcodeTool;

        private IGenerator<IObjectBase> iGenOpcodeSequence;
        private IGenerator<IObjectBase> iGenOpcodeModification;

        public Modification2OpcodeSequence( Access Access, Access AccessBase, IList args)
        {
            //--> This relation-accessor can only be used with the Opcode-data-kernel, the Opcode tool and the Base tool
            Container Handle = null , Flags = null;
            // Only schema index 0 is accepted. Any other result, including a no-match value,
            // throws NotSupportedException before any tool is built.
            var ArgumentChecker = ArgumentParser.CheckArgumentSchema(args, ArgumentSchema);
            if (ArgumentChecker == 0)
            {
                Handle = (Container)args[0];
                Flags = (Container)args[1];
            }
            else
            {
                throw new NotSupportedException();
            }

            BaseTool = new torneTec.EIF.Tools.Base.Tool(Handle, Flags);
            OpcodeTool = new torneTec.EIF.Tools.Opcode.Tool(Handle, Flags);

            // Both generators are resolved through the base tool's data aspect with the same
            // handle and flags.
            iGenOpcodeSequence =    BaseTool.Access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Opcode_Sequence", Handle,Flags);
            iGenOpcodeModification = BaseTool.Access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Opcode_Modification", Handle, Flags);            
        }

        /// <summary>
        /// Only checks that an insertion point exists. It neither inspects eN nor checks free code
        /// space, so Add can still return Error after this succeeds.
        /// </summary>
        public override IResult CanAdd(IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower)
        {            
            var insertPosition = FindInsertingPosition(parent, follower);
            
            if (null == insertPosition)
            {
                return Result.Error;
            }
            else
            {
                return Result.Success;
            }
        }

        /// <summary>
        /// Add a opcode sequence with modifications, e.g add a break point, to the opcode data model.
        /// </summary>
        /// <param name="eN">Sequences to insert, each one as a modification</param>
        /// <param name="parent">Object whose modification chain receives the new modifications</param>
        public override IResult Add(IEnumerable<IObjectBase> eN, IObjectBase parent, IObjectBase follower)
        {
            var insertPosition = FindInsertingPosition(parent, follower);

            if (null == insertPosition)
            {
                return Result.Error;
            }
            else
            {
                // Maps each predecessor to the modification created after it. The entries drive
                // both the rollback on failure and the relinking at the end.
                Dictionary<IObjectBase, IObjectBase> clearRecoverTable = new Dictionary<IObjectBase, IObjectBase>();

                // collect list of free code areas
                var freeCodeAreas = OpcodeTool.FreeCodeAreasFunctor.Invoke();

                // follower2Modify is the object the next modification is linked after; it advances
                // to each new modification.
                var follower2Modify = insertPosition.First;
                var relationPre2Modify = insertPosition.Second;
                var relationPost2Modify = insertPosition.Third;

                // The hook child of the insertion object is the parent handed to the modification
                // generator for the first sequence.
                IObjectBase parent2Modify = relationPost2Modify.Children(follower2Modify).FirstOrDefault();
                IObjectBase opcode2Modify = null;
                
                foreach (var sequence in eN)
                {
                    opcode2Modify = null;
                    ulong addressCurrentBlock = 0;
                    ulong addressInsertedCandidate = 0;
                    ulong remainingSize = 0;

                    // Opcodes are smallest granularity to insert a break point ==> 4 byte alignment of insertion address needed.
                    // Pick address from a free code area
                    foreach (KeyValuePair<ulong, ulong> addressLength in freeCodeAreas)
                    {
                        addressCurrentBlock = addressLength.Key;
                        remainingSize = addressLength.Value;
                        // Check whether memory area is sufficient for at least a single opcode
                        if (remainingSize >= 4)
                        {
                            // non-opcode-aligned memory block?
                            // take care of it
                            if (0 != (addressCurrentBlock & 0x3))
                            {
                                // adjust insert address and available memory area
                                var incrPos = (4 - (addressCurrentBlock & 0x3));
                                addressInsertedCandidate = addressCurrentBlock + incrPos;
                                remainingSize -= incrPos;
                            }
                            else
                            {
                                addressInsertedCandidate = addressCurrentBlock;
                            }

                            // Checked again because alignment can shrink a block below one opcode.
                            // A block at 0x1003 with length 4 aligns to 0x1004, has only 3 bytes
                            // left and is skipped.
                            if (remainingSize >= 4)
                            {
                                // create modification member
                                opcode2Modify = iGenOpcodeModification.Generate(parent2Modify, sequence, addressInsertedCandidate);
                                if (null != opcode2Modify)
                                {
                                    // The generated opcode may need more than 4 bytes, so its
                                    // actual length decides whether this block fits.
                                    var opcodeLength = OpcodeTool.iDatLength.GetValue(opcode2Modify);
                                    // Check whether available memory space matches the opcode length
                                    if (opcodeLength <= remainingSize)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        // Too long for this block: the modification is deleted and
                                        // the search moves to the next free area.
                                        BaseTool.Delete(opcode2Modify);
                                        opcode2Modify = null;
                                    }
                                }
                            }
                        }
                    }

                    // No area fit this sequence. Relations are not rewired until after the loop,
                    // so flagging the modifications already created as deleted is the whole
                    // recovery. The current sequence left no modification to undo.
                    if (null == opcode2Modify)
                    {
                        // Recover opcode data model if applicable
                        var opcodes2Remove = clearRecoverTable.Values.ToList();
                        for (int i = 0; i < opcodes2Remove.Count; ++i )
                        {
                            BaseTool.iDatIsDeleted.SetValue(opcodes2Remove[i],true);
                        }
                        return Result.Error;
                    }
                    var opcodeAddressOriginal = BaseTool.iDatAddress.GetValue(opcode2Modify);
                    var opcodeLengthOriginal = BaseTool.iDatLength.GetValue(opcode2Modify);
                    // The consumed block is removed by its original key. The area list is changed
                    // only after the enumeration above has ended.
                    freeCodeAreas.Remove(addressCurrentBlock);
                    // Remove used code area, adjust if unused  memory is available (>0)
                    if (remainingSize > opcodeLengthOriginal)
                    {
                        freeCodeAreas.Add(
                              opcodeAddressOriginal + opcodeLengthOriginal
                            , remainingSize - opcodeLengthOriginal);
                    }
                    clearRecoverTable.Add(follower2Modify, opcode2Modify);
                    // The next sequence links after this modification, and this modification's
                    // post hook becomes the parent for the next generation.
                    follower2Modify = opcode2Modify;
                    parent2Modify = OpcodeTool.iRelOpcodeSequenceHookPost.Children(opcode2Modify).FirstOrDefault();
                }


                // Reset to the insertion point's relation, because the first edge must be written
                // through it.
                relationPre2Modify = insertPosition.Second;
                relationPost2Modify = insertPosition.Third;
                foreach (var edge in clearRecoverTable)
                {
                    // Clear then Add replaces whatever the predecessor held in this relation with
                    // its new modification. Every edge after the first links consecutive
                    // modifications through iRelBaseOpcodeModificationPost.
                    relationPre2Modify.Clear(edge.Key);
                    relationPre2Modify.Add(edge.Value, edge.Key);
                    relationPre2Modify = OpcodeTool.iRelBaseOpcodeModificationPost;
                }
            }

            return Result.Success;
        }

        /// <summary>
        /// Returns the object to link after, the relation for that link and the hook relation, or
        /// null when follower is not found below parent. A null follower walks the
        /// iRelOpcodeModificationPost chain to its last element and appends there. If follower is
        /// the sequence that parent executes, the insertion goes before it through the pre
        /// relations, or at the end of an existing pre modification's chain. Otherwise the pre
        /// subtree is searched first and then the post subtree.
        /// </summary>
        private Triple<IObjectBase, IRelationAccessor, IRelationAccessor> FindInsertingPosition(IObjectBase parent, IObjectBase follower)
        {
            if (null == follower)
            {
                var modificationRoot = OpcodeTool.iRelOpcodeModificationPost.Children(parent).FirstOrDefault();
                if (null != modificationRoot)
                {
                    // Recursion continues down the post chain until an element has no post
                    // modification; that element is the tail used above.
                    return FindInsertingPosition(modificationRoot, follower);
                }                
                return new Triple<IObjectBase, IRelationAccessor, IRelationAccessor>(parent, 
                                                                                OpcodeTool.iRelBaseOpcodeModificationPost, 
                                                                                OpcodeTool.iRelOpcodeSequenceHookPost);
            }                                 
            //follower in sequence?
            else
            {
                var sequence = OpcodeTool.iRelOpcodeSequenceExecute.Children(parent).FirstOrDefault();
                // Both operands are interface references, so == is a reference comparison here.
                if (follower == sequence)
                {
                    var modificationPre = OpcodeTool.iRelBaseOpcodeModificationPre.Children(parent).FirstOrDefault();
                    if (null == modificationPre)
                    {
                        return new Triple<IObjectBase, IRelationAccessor, IRelationAccessor>(parent, 
                                                                                            OpcodeTool.iRelBaseOpcodeModificationPre, 
                                                                                            OpcodeTool.iRelOpcodeSequenceHookPre);
                    }
                    else
                    {
                        return FindInsertingPosition(modificationPre, null);
                    }
                }
                
                var opcodeModPre = OpcodeTool.iRelOpcodeModificationPre.Children(parent).FirstOrDefault();
                var opcodeModPost = OpcodeTool.iRelOpcodeModificationPost.Children(parent).FirstOrDefault();

                // search to the left
                if (null != opcodeModPre)
                {
                    // The pre side is searched first, so a match there wins over one in the post
                    // side.
                    var insertPosition = FindInsertingPosition(opcodeModPre, follower);
                    if (null != insertPosition)
                    {
                        return insertPosition;
                    }
                }

                // search to the right
                if (null != opcodeModPost)
                {
                    var insertPosition = FindInsertingPosition(opcodeModPost, follower);
                    if (null != insertPosition)
                    {
                        return insertPosition;
                    }
                }
            }
            // Reached when follower is neither parent's sequence nor found in either subtree; both
            // CanAdd and Add then return Error.
            return null;
        }

        /// <summary>
        /// This is an instance field, but field initializers run before the constructor body, so it
        /// is set when the schema check runs.
        /// </summary>
        private System.Type[][] ArgumentSchema = 
            {
                new[] { typeof(Container), typeof(Container) },
            };
    }
}
