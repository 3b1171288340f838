/*
 * Builds relation accessors by combining other relation accessors that it looks up by name through
 * the data aspects of an IInitializationInfo. Each public static method is a provider tagged with
 * a RelationAccessorProvider name. All but the area provider pass that name, the caller's args and
 * the index 0 to RelationAccessorCache.CacheAsDefaultObject, together with a lambda that builds
 * the result. Most lambdas produce one of a few shapes: a Redirect over an entities relation and a
 * base relation, a Redirect that puts Invalid around one base relation, a two-step RelationChain,
 * or a right-nested list of ConcatenateDispatch calls. The composite providers request simpler
 * providers from this same class by name through initInfo.Access with args[0]. As a result, the
 * relation names act as the links between methods.
 */
using System.Collections;
using System.Collections.Generic;

using torneTec.EIF.Tools.Base;

using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Management;

namespace torneTec.EIF.Datamanager.Opcode.Relation
{
    // Each name in this RelationAccessor list matches the RelationAccessorProvider name of one
    // static method below. The list is not in the same order as the methods. A name that is edited
    // in only one of the two places no longer matches its counterpart.
    [RelationAccessor("torneTec_EIF_Opcode_Modification2OpcodeSequenceAll")]
    [RelationAccessor("torneTec_EIF_Opcode_Prepare")]
    [RelationAccessor("torneTec_EIF_Opcode_Post")]
    [RelationAccessor("torneTec_EIF_Opcode_Entry_Pre")]
    [RelationAccessor("torneTec_EIF_Opcode_Moved")]
    [RelationAccessor("torneTec_EIF_Opcode_Moved_Post")]
    [RelationAccessor("torneTec_EIF_Opcode_Exit_Post")]
    [RelationAccessor("torneTec_EIF_Opcode_Modified")]
    [RelationAccessor("torneTec_EIF_Opcode_Sequence_Entry")]
    [RelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_Pre")]
    [RelationAccessor("torneTec_EIF_Opcode_Sequence_Execute")]
    [RelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_Post")]
    [RelationAccessor("torneTec_EIF_Opcode_Sequence_Exit")]
    [RelationAccessor("torneTec_EIF_Opcode_Area_Function")]
    [RelationAccessor("torneTec_EIF_Opcode_Modification")]
    [RelationAccessor("torneTec_EIF_Opcode_Modification_Post")]
    [RelationAccessor("torneTec_EIF_Opcode_Sequence_2_Opcode")]
    [RelationAccessor("torneTec_EIF_Opcode_Modification2Opcode")]
    [RelationAccessor("torneTec_EIF_Opcode_Modification2Opcode_Entry")]
    [RelationAccessor("torneTec_EIF_Opcode_Modification2Opcode_Entry_Pre")]
    [RelationAccessor("torneTec_EIF_Opcode_Modification2Opcode_Entry_Post")]
    [RelationAccessor("torneTec_EIF_Opcode_Modification2Opcode_Hook_Pre")]
    [RelationAccessor("torneTec_EIF_Opcode_Modification2Opcode_Moved")]
    [RelationAccessor("torneTec_EIF_Opcode_Modification2Opcode_Hook_Post")]
    [RelationAccessor("torneTec_EIF_Opcode_Modification2Opcode_Exit")]
    [RelationAccessor("torneTec_EIF_Opcode_Modification2Opcode_Exit_Pre")]
    [RelationAccessor("torneTec_EIF_Opcode_SubSequence_Element_Info_Post")]
    [RelationAccessor("torneTec_EIF_Opcode_Modification2Opcode_Replacing")]
    [RelationAccessor("torneTec_EIF_Opcode_Modification2Opcode_Inner")]
    [RelationAccessor("torneTec_EIF_Opcode2Opcode_Info")]
    [RelationAccessor("torneTec_EIF_Opcode_Modification2OpcodeSequence")]
    [RelationAccessor("torneTec_EIF_OpcodeInverse")]
    [RelationAccessor("torneTec_EIF_Opcode_Last")]
    [RelationAccessor("torneTec_EIF_Opcode_Modification_Pre")]
    [RelationAccessor("torneTec_EIF_Opcode_Execute")]
    [RelationAccessor("torneTec_EIF_Opcode")]
    [RelationAccessor("torneTec_EIF_Opcode_Modification2Opcode_Exit_Post")]
    [RelationAccessor("torneTec_EIF_Opcode_Action")]
    [RelationAccessor("torneTec_EIF_Opcode_Format")]
    [RelationAccessor("torneTec_EIF_Opcode_Info")]
    [RelationAccessor("torneTec_EIF_Opcode_Action_Prepare")]
    [RelationAccessor("torneTec_EIF_Opcode_Sequence")]
    [RelationAccessor("torneTec_EIF_Opcode_Sequence_Info")]
    [RelationAccessor("torneTec_EIF_Opcode_SubSequence_Info")]
    [RelationAccessor("torneTec_EIF_Opcode_SubSequence_Element_Info_Prepare")]
    [RelationAccessor("torneTec_EIF_Opcode_SubSequence_Element_Info_Execute")]
    public class Relations
    {
        #region Opcode Information

        /// <summary>
        /// Relation of the EIF OpcodeHandler Extensions for the
        /// Opcode.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode")]
        public static IRelationAccessor OpcodeRelation(IInitializationInfo initInfo, IList args)
        {
            // CacheAsDefaultObject receives the provider's own name, the caller's args and the
            // index 0, and the lambda comes last. The lambda never reads its relationName or
            // relationArgs parameters. It uses the captured initInfo and args, so args must hold
            // at least one element when it runs, because args[0] is read there.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode", args, 0,
                (relationName, relationArgs) =>
                {
                    // Redirect receives args[0] and then two accessors taken from BaseAccess
                    // without arguments: an entities relation in the first slot and the same-named
                    // base relation in the second. Inverse, Action, Format, Info, Sequence,
                    // Sequence_Info, SubSequence_Info, the SubSequence element providers and
                    // Modification repeat this shape with their own pair of names.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0],
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_OpcodeEntities"),
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode"));
                });
        }

        // Builds a RelationChain instead of a Redirect. No entities relation is involved and no
        // Invalid placeholder is used.
        [RelationAccessorProvider("torneTec_EIF_Opcode2Opcode_Info")]
        public static IRelationAccessor Opcode2OpcodeInfoRelation(IInitializationInfo initInfo, IList args)
        {
            // Uses the same caching call as the other providers, keyed by this provider's own
            // relation name.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode2Opcode_Info", args, 0,
                (relationName, relationArgs) =>
                {
                    // The array fixes the chain order: Opcode2Opcode_Code is at index 0 and
                    // Opcode_Code2Opcode_Info is at index 1. Both come from BaseAccess without
                    // arguments, so only args[0] ties the chain to the caller.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain",
                        args[0],
                        new IRelationAccessor[]
                        {
                            initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode2Opcode_Code"),
                            initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Code2Opcode_Info")
                        });
                });
        }

        // Shares its entities relation, OpcodeEntities, with the Opcode and Opcode_Last providers.
        // It differs from the Opcode provider only in the base relation placed in the second
        // Redirect slot.
        [RelationAccessorProvider("torneTec_EIF_OpcodeInverse")]
        public static IRelationAccessor OpcodeInverseRelation(IInitializationInfo initInfo, IList args)
        {
            // Uses the standard caching call, keyed by the OpcodeInverse name with index 0.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_OpcodeInverse", args, 0,
                (relationName, relationArgs) =>
                {
                    // The first slot holds OpcodeEntities and the second holds the base
                    // OpcodeInverse relation. No Invalid placeholders are passed.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0],
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_OpcodeEntities"),
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_OpcodeInverse"));
                });
        }

        // Reuses the OpcodeEntities relation in the first slot. Its second slot is built here
        // instead of being taken directly from BaseAccess.
        [RelationAccessorProvider("torneTec_EIF_Opcode_Last")]
        public static IRelationAccessor OpcodeLastRelation(IInitializationInfo initInfo, IList args)
        {
            // Uses the standard caching call, keyed by the Opcode_Last name with index 0.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Last", args, 0,
                (relationName, relationArgs) =>
                {
                    // The second Redirect slot is a HeadEntities accessor obtained through Access.
                    // Both of its accessor arguments are the parameterised Opcode relation for
                    // args[0], which is the name served by OpcodeRelation above. The lookup
                    // happens twice, so two separate requests reach the data aspect.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0],
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_OpcodeEntities"),
                        initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_HeadEntities",
                            initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode", args[0]),
                            initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode", args[0])));
                });
        }

        /// <summary>
        /// Relation of the EIF OpcodeHandler Extensions for the
        /// Opcode to specified action relation.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Action")]
        public static IRelationAccessor OpcodeActionRelation(IInitializationInfo
            initInfo, IList args)
        {
            // Uses the standard caching call, keyed by the Opcode_Action name with index 0.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Action",
                args, 0,
                (relationName, relationArgs) =>
                {
                    // Pairs Opcode_ActionEntities with the base Opcode_Action relation, using the
                    // two-accessor Redirect form.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0],
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_ActionEntities"),
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Action"));
                });
        }

        // The Format provider follows the same two-accessor Redirect shape as the Action provider
        // above it.
        [RelationAccessorProvider("torneTec_EIF_Opcode_Format")]
        public static IRelationAccessor OpcodeFormatRelation(IInitializationInfo
            initInfo, IList args)
        {
            // Uses the standard caching call, keyed by the Opcode_Format name with index 0.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Format",
                args, 0,
                (relationName, relationArgs) =>
                {
                    // Pairs Opcode_FormatEntities with the base Opcode_Format relation.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0],
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_FormatEntities"),
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Format"));
                });
        }

        /// <summary>
        /// Relation of the EIF OpcodeHandler Extensions for the
        /// Opcode to specified info relation.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Info")]
        public static IRelationAccessor OpcodeInfoRelation(IInitializationInfo
            initInfo, IList args)
        {
            // Uses the standard caching call, keyed by the Opcode_Info name with index 0.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Info",
                args, 0,
                (relationName, relationArgs) =>
                {
                    // Pairs Opcode_InfoEntities with the base Opcode_Info relation.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0],
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_InfoEntities"),
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Info"));
                });
        }

        /// <summary>
        /// Relation of the EIF OpcodeHandler Extensions for the
        /// Opcode.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Action_Prepare")]
        public static IRelationAccessor OpcodeActionPrepare(IInitializationInfo initInfo, IList args)
        {
            // This is the only two-slot Redirect in this class whose two slots receive the same
            // accessor.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Action_Prepare", args, 0,
                (relationName, relationArgs) =>
                {
                    // Fetches the base relation once and stores it, so a single BaseAccess lookup
                    // fills both Redirect slots.
                    IRelationAccessor defaultAccessor = initInfo.BaseAccess.DataAspect.
                        GetRelationAccessor("torneTec_EIF_Opcode_Action_Prepare");
                    // The entities slot and the target slot both receive defaultAccessor. Unlike
                    // Action or Format, no separate entities relation is looked up.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0], defaultAccessor, defaultAccessor);
                });
        }

        /// <summary>
        /// Relation of the EIF OpcodeHandler Extensions for the
        /// Sequence.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Sequence")]
        public static IRelationAccessor OpcodeSequence(IInitializationInfo initInfo, IList args)
        {
            // Uses the standard caching call, keyed by the Opcode_Sequence name with index 0.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Sequence", args, 0,
                (relationName, relationArgs) =>
                {
                    // Pairs Opcode_SequenceEntities with the base Opcode_Sequence relation. The
                    // other providers request the parameterised version by name, while the
                    // Modification2Opcode lambdas use the base Opcode_Sequence directly.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0],
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_SequenceEntities"),
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence"));
                });
        }

        // Keeps the same Redirect shape as Opcode_Sequence but uses its own entities relation and
        // target relation.
        [RelationAccessorProvider("torneTec_EIF_Opcode_Sequence_Info")]
        public static IRelationAccessor OpcodeSequenceInfo(IInitializationInfo initInfo, IList args)
        {
            // Uses the standard caching call, keyed by the Opcode_Sequence_Info name with index 0.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Sequence_Info", args, 0,
                (relationName, relationArgs) =>
                {
                    // Pairs Opcode_Sequence_InfoEntities with the base Opcode_Sequence_Info
                    // relation.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0],
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_InfoEntities"),
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Info"));
                });
        }

        /// <summary>
        /// Relation of the EIF OpcodeHandler Extensions for the
        /// Sequence.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_SubSequence_Info")]
        public static IRelationAccessor OpcodeSubSequenceInfo(IInitializationInfo initInfo, IList args)
        {
            // Uses the standard caching call, keyed by the Opcode_SubSequence_Info name with index
            // 0.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_SubSequence_Info", args, 0,
                (relationName, relationArgs) =>
                {
                    // Pairs Opcode_SubSequence_InfoEntities with the base Opcode_SubSequence_Info
                    // relation.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0],
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_SubSequence_InfoEntities"),
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_SubSequence_Info"));
                });
        }

        // This provider and the next two, Execute and Post, all use the same entities relation,
        // Opcode_SubSequence_Element_InfoEntities. They differ only in the base relation placed in
        // the second slot.
        [RelationAccessorProvider("torneTec_EIF_Opcode_SubSequence_Element_Info_Prepare")]
        public static IRelationAccessor OpcodeSubSequenceElementInfoPrepare(IInitializationInfo initInfo, IList args)
        {
            // Uses the standard caching call, keyed by the element-info Prepare name with index 0.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_SubSequence_Element_Info_Prepare", args, 0,
                (relationName, relationArgs) =>
                {
                    // The second slot holds the base Opcode_SubSequence_Element_Info_Prepare
                    // relation.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0],
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_SubSequence_Element_InfoEntities"),
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_SubSequence_Element_Info_Prepare"));
                });
        }

        [RelationAccessorProvider("torneTec_EIF_Opcode_SubSequence_Element_Info_Execute")]
        public static IRelationAccessor OpcodeSubSequenceElementInfoExecute(IInitializationInfo initInfo, IList args)
        {
            // Uses the standard caching call, keyed by the element-info Execute name with index 0.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_SubSequence_Element_Info_Execute", args, 0,
                (relationName, relationArgs) =>
                {
                    // Reuses the shared element-info entities relation and targets the base
                    // element-info Execute relation.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0],
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_SubSequence_Element_InfoEntities"),
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_SubSequence_Element_Info_Execute"));
                });
        }

        [RelationAccessorProvider("torneTec_EIF_Opcode_SubSequence_Element_Info_Post")]
        public static IRelationAccessor OpcodeSubSequenceElementInfoPost(IInitializationInfo initInfo, IList args)
        {
            // Uses the standard caching call, keyed by the element-info Post name with index 0.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_SubSequence_Element_Info_Post", args, 0,
                (relationName, relationArgs) =>
                {
                    // Reuses the shared element-info entities relation and targets the base
                    // element-info Post relation.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0],
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_SubSequence_Element_InfoEntities"),
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_SubSequence_Element_Info_Post"));
                });
        }

        // This is the last two-slot Redirect provider. It pairs Opcode_ModificationEntities with
        // the base Opcode_Modification relation.
        [RelationAccessorProvider("torneTec_EIF_Opcode_Modification")]
        public static IRelationAccessor OpcodeModification(IInitializationInfo initInfo, IList args)
        {
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Modification", args, 0,
                (relationName, relationArgs) =>
                {
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0],
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_ModificationEntities"),
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification"));
                });
        }

        /// <summary>
        /// Relation of the EIF OpcodeHandler Extensions for the
        /// Opcode.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Prepare")]
        public static IRelationAccessor OpcodePrepare(IInitializationInfo initInfo, IList args)
        {
            // Invalid is fetched outside the lambda. This lookup therefore runs on every call of
            // this provider, before CacheAsDefaultObject is reached, and the lambda captures the
            // result. Lookups inside the lambda run only when the lambda itself is invoked.
            IRelationAccessor iRelInvalid = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Invalid");
            // Caches under the Opcode_Prepare name with index 0. The lambda uses the iRelInvalid
            // captured above.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Prepare", args, 0,
                (relationName, relationArgs) =>
                {
                    // This is the four-slot Redirect form: Invalid goes in slots one, three and
                    // four, and the base Opcode_Prepare relation goes in slot two. No entities
                    // relation is passed. Execute, Post, Entry_Pre, Moved, Moved_Post, Exit_Post,
                    // the five Sequence phase providers, Modification_Pre and Modification_Post
                    // use the same layout with their own base name.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0], iRelInvalid, initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Prepare"),
                        iRelInvalid, iRelInvalid);
                });
        }

        /// <summary>
        /// Relation of the EIF OpcodeHandler Extensions for the
        /// Opcode.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Execute")]
        public static IRelationAccessor OpcodeExecute(IInitializationInfo initInfo, IList args)
        {
            // Invalid is again looked up on each provider call and captured by the lambda.
            IRelationAccessor iRelInvalid = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Invalid");
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Execute", args, 0,
                (relationName, relationArgs) =>
                {
                    // The second slot holds the base Opcode_Execute relation, and the other three
                    // slots hold Invalid.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0], iRelInvalid, initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Execute"),
                        iRelInvalid, iRelInvalid);
                });
        }

        /// <summary>
        /// Relation of the EIF OpcodeHandler Extensions for the
        /// Opcode.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Post")]
        public static IRelationAccessor OpcodePost(IInitializationInfo initInfo, IList args)
        {
            // Invalid is again looked up on each provider call and captured by the lambda.
            IRelationAccessor iRelInvalid = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Invalid");
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Post", args, 0,
                (relationName, relationArgs) =>
                {
                    // The second slot holds the base Opcode_Post relation. Both Entry_Post and
                    // Exit_Post in the Modification2Opcode group chain onto the parameterised form
                    // of this relation.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0], iRelInvalid, initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Post"),
                        iRelInvalid, iRelInvalid);
                });
        }

        [RelationAccessorProvider("torneTec_EIF_Opcode_Entry_Pre")]
        public static IRelationAccessor OpcodeEntryPre(IInitializationInfo initInfo, IList args)
        {
            // Invalid is again looked up on each provider call and captured by the lambda.
            IRelationAccessor iRelInvalid = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Invalid");
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Entry_Pre", args, 0,
                (relationName, relationArgs) =>
                {
                    // The second slot holds the base Opcode_Entry_Pre relation. The Modified and
                    // Replacing providers request this result by name.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0], iRelInvalid, initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Entry_Pre"),
                        iRelInvalid, iRelInvalid);
                });
        }

        // The method name ends in Pre, but the relation name it provides is
        // torneTec_EIF_Opcode_Moved, and that name is what callers request.
        [RelationAccessorProvider("torneTec_EIF_Opcode_Moved")]
        public static IRelationAccessor OpcodeMovedPre(IInitializationInfo initInfo, IList args)
        {
            // Invalid is again looked up on each provider call and captured by the lambda.
            IRelationAccessor iRelInvalid = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Invalid");
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Moved", args, 0,
                (relationName, relationArgs) =>
                {
                    // The second slot holds the base Opcode_Moved relation.
                    // Modification2Opcode_Moved further down builds the same arrangement.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0], iRelInvalid, initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Moved"),
                        iRelInvalid, iRelInvalid);
                });
        }

        [RelationAccessorProvider("torneTec_EIF_Opcode_Moved_Post")]
        public static IRelationAccessor OpcodeMovedPost(IInitializationInfo initInfo, IList args)
        {
            // Invalid is again looked up on each provider call and captured by the lambda.
            IRelationAccessor iRelInvalid = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Invalid");
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Moved_Post", args, 0,
                (relationName, relationArgs) =>
                {
                    // The second slot holds the base Opcode_Moved_Post relation.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0], iRelInvalid, initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Moved_Post"),
                        iRelInvalid, iRelInvalid);
                });
        }

        [RelationAccessorProvider("torneTec_EIF_Opcode_Exit_Post")]
        public static IRelationAccessor OpcodeExitPost(IInitializationInfo initInfo, IList args)
        {
            // Invalid is again looked up on each provider call and captured by the lambda.
            IRelationAccessor iRelInvalid = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Invalid");
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Exit_Post", args, 0,
                (relationName, relationArgs) =>
                {
                    // The second slot holds the base Opcode_Exit_Post relation. Modified and
                    // Replacing place this relation after Entry_Pre.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0], iRelInvalid, initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Exit_Post"),
                        iRelInvalid, iRelInvalid);
                });
        }

        /// <summary>
        /// Concatenation of the Opcode Entry_Pre and Exit_Post relations.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Modified")]
        public static IRelationAccessor OpcodeModified(IInitializationInfo initInfo, IList args)
        {
            // No Invalid is needed here because this provider does not build a Redirect. It
            // combines two parameterised providers from this class.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Modified",
                args, 0,
                (relationName, relationArgs) =>
                {
                    // Entry_Pre is requested through Access with args[0], so it is the four-slot
                    // Redirect from the Entry_Pre provider, not the bare base relation.
                    IRelationAccessor iAccessor1 = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Entry_Pre", args[0]);
                    // Exit_Post is requested the same way, so both parts carry the same args[0].
                    IRelationAccessor iAccessor2 = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Exit_Post", args[0]);
                    // Uses the Concatenate relation, with Entry_Pre first and Exit_Post second.
                    // Replacing combines these same two parts in the same order but uses
                    // ConcatenateDispatch, so the two providers differ only in the combining
                    // relation.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Concatenate", args[0], iAccessor1, iAccessor2);
                });
        }

        /// <summary>
        /// Relation of the EIF OpcodeHandler Extensions for the
        /// Sequence.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Sequence_Entry")]
        public static IRelationAccessor OpcodeSequenceEntry(IInitializationInfo initInfo, IList args)
        {
            // Invalid is looked up outside the lambda, as in the other four-slot providers.
            IRelationAccessor iRelInvalid = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Invalid");
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Sequence_Entry", args, 0,
                (relationName, relationArgs) =>
                {
                    // The second slot holds the base Opcode_Sequence_Entry relation. The
                    // Modification2Opcode Entry providers chain from the parameterised version of
                    // this result.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0], iRelInvalid, initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Entry"),
                        iRelInvalid, iRelInvalid);
                });
        }

        [RelationAccessorProvider("torneTec_EIF_Opcode_Sequence_Hook_Pre")]
        public static IRelationAccessor OpcodeSequenceHookPre(IInitializationInfo initInfo, IList args)
        {
            // Invalid is again looked up on each provider call and captured by the lambda.
            IRelationAccessor iRelInvalid = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Invalid");
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Sequence_Hook_Pre", args, 0,
                (relationName, relationArgs) =>
                {
                    // The second slot holds the base Opcode_Sequence_Hook_Pre relation.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0], iRelInvalid, initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_Pre"),
                        iRelInvalid, iRelInvalid);
                });
        }

        [RelationAccessorProvider("torneTec_EIF_Opcode_Sequence_Execute")]
        public static IRelationAccessor OpcodeSequenceExecute(IInitializationInfo initInfo, IList args)
        {
            // Invalid is again looked up on each provider call and captured by the lambda.
            IRelationAccessor iRelInvalid = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Invalid");
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Sequence_Execute", args, 0,
                (relationName, relationArgs) =>
                {
                    // The second slot holds the base Opcode_Sequence_Execute relation.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0], iRelInvalid, initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Execute"),
                        iRelInvalid, iRelInvalid);
                });
        }

        [RelationAccessorProvider("torneTec_EIF_Opcode_Sequence_Hook_Post")]
        public static IRelationAccessor OpcodeSequenceHookPost(IInitializationInfo initInfo, IList args)
        {
            // Invalid is again looked up on each provider call and captured by the lambda.
            IRelationAccessor iRelInvalid = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Invalid");
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Sequence_Hook_Post", args, 0,
                (relationName, relationArgs) =>
                {
                    // The second slot holds the base Opcode_Sequence_Hook_Post relation.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0], iRelInvalid, initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_Post"),
                        iRelInvalid, iRelInvalid);
                });
        }

        [RelationAccessorProvider("torneTec_EIF_Opcode_Sequence_Exit")]
        public static IRelationAccessor OpcodeSequenceExit(IInitializationInfo initInfo, IList args)
        {
            // Invalid is again looked up on each provider call and captured by the lambda.
            IRelationAccessor iRelInvalid = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Invalid");
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Sequence_Exit", args, 0,
                (relationName, relationArgs) =>
                {
                    // The second slot holds the base Opcode_Sequence_Exit relation. The Exit,
                    // Exit_Pre and Exit_Post providers of the Modification2Opcode group chain from
                    // the parameterised version of this result.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0], iRelInvalid, initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Exit"),
                        iRelInvalid, iRelInvalid);
                });
        }

        /// <summary>
        /// Relation for the Opcode Area Function
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Area_Function")]
        public static IRelationAccessor OpcodeAreaFunction(IInitializationInfo initInfo, IList args)
        {
            // This is the only provider that skips CacheAsDefaultObject. Each call constructs a
            // new AreaAccessor, passing Access, BaseAccess and the whole args list. args[0] is not
            // read here, so an empty list reaches the constructor unchanged.
            return new AreaAccessor(initInfo.Access, initInfo.BaseAccess, args);
        }

        /// <summary>
        /// Relation of the EIF OpcodeHandler Extensions for the
        /// Modification to the Opcode Modification Pre.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Modification_Pre")]
        public static IRelationAccessor OpcodeModification2OpcodeModificationPre(IInitializationInfo initInfo, IList args)
        {
            // Invalid is again looked up on each provider call and captured by the lambda.
            IRelationAccessor iRelInvalid = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Invalid");
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Modification_Pre", args, 0,
                (relationName, relationArgs) =>
                {
                    // The second slot holds the base Opcode_Modification_Pre relation, and the
                    // other three slots hold Invalid.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0], iRelInvalid, initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification_Pre"), iRelInvalid, iRelInvalid);
                });
        }

        /// <summary>
        /// Relation of the EIF OpcodeHandler Extensions for the
        /// Modification to the Opcode Modification Post.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Modification_Post")]
        public static IRelationAccessor OpcodeModification2OpcodeModificationPost(IInitializationInfo initInfo, IList args)
        {
            // Invalid is again looked up on each provider call and captured by the lambda.
            IRelationAccessor iRelInvalid = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Invalid");
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Modification_Post", args, 0,
                (relationName, relationArgs) =>
                {
                    // The second slot holds the base Opcode_Modification_Post relation.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0], iRelInvalid, initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification_Post"), iRelInvalid, iRelInvalid);
                });
        }

        /// <summary>
        /// Relation of the EIF OpcodeHandler Extensions for the
        /// Sequence to the Opcode sequence Prepare, Execute, Post.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Sequence_2_Opcode")]
        public static IRelationAccessor OpcodeSequence2Opcode(IInitializationInfo initInfo, IList args)
        {
            // Invalid is again looked up on each provider call and captured by the lambda.
            IRelationAccessor iRelInvalid = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Invalid");
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Sequence_2_Opcode", args, 0,
                (relationName, relationArgs) =>
                {
                    // The second slot is a right-nested ConcatenateDispatch over three base
                    // relations, Prepare, Execute and Post. It takes two dispatch calls: the outer
                    // call pairs Prepare with an inner call, and the inner call pairs Execute with
                    // Post. The parts come from BaseAccess without arguments, so they are not the
                    // Redirect-wrapped providers of the same names in this class.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect", args[0], iRelInvalid,
                        initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch",
                           args[0],
                           initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Prepare"),
                           initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch",
                              args[0],
                              initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Execute"),
                              initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Post"))),
                        iRelInvalid, iRelInvalid);
                });
        }

        /// <summary>
        /// Relation of the EIF OpcodeHandler Extensions for the
        /// Opcode Modification to the Opcode.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Modification2Opcode")]
        public static IRelationAccessor OpcodeModification2Opcode(IInitializationInfo
            initInfo, IList args)
        {
            // Builds the full ordered composition that connects the sequence phases and the
            // modification phases to opcodes. Every lookup happens inside the lambda.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Modification2Opcode", args, 0,
                (relationName, relationArgs) =>
                {
                    // Gets the six sequence-phase relations from BaseAccess without arguments, so
                    // they are the raw relations and not this class's Redirect wrappers.
                    IRelationAccessor iSequence = initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence");
                    IRelationAccessor iSequenceEntry = initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Entry");
                    IRelationAccessor iSequenceHookPre = initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_Pre");
                    IRelationAccessor iSequenceExecute = initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Execute");
                    IRelationAccessor iSequenceHookPost = initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_Post");
                    IRelationAccessor iSequenceExit = initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Exit");

                    // Gets the modification Pre and Post relations raw from BaseAccess in the same
                    // way.
                    IRelationAccessor iModPre = initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification_Pre");
                    IRelationAccessor iModPost = initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification_Post");

                    // The Opcode relation is the parameterised one from OpcodeRelation, resolved
                    // through Access with args[0]. The same instance is the second step of all six
                    // sequence chains below.
                    IRelationAccessor iOpcode = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode", args[0]);
                    // Requests the Inner provider defined further down. The Inner provider's
                    // lambda also requests its own relation name.
                    IRelationAccessor iOpcodeInner = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification2Opcode_Inner", args[0]);

                    // Each RelationChain puts a sequence phase first and iOpcode second. Entry,
                    // Hook_Pre, Execute, Hook_Post and Exit each get their own chain.
                    IRelationAccessor iSequenceEntryOpcode = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain", args[0], new IRelationAccessor[] { iSequenceEntry, iOpcode });
                    IRelationAccessor iSequenceHookPreOpcode = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain", args[0], new IRelationAccessor[] { iSequenceHookPre, iOpcode });
                    IRelationAccessor iSequenceExecuteOpcode = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain", args[0], new IRelationAccessor[] { iSequenceExecute, iOpcode });
                    IRelationAccessor iSequenceHookPostOpcode = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain", args[0], new IRelationAccessor[] { iSequenceHookPost, iOpcode });
                    IRelationAccessor iSequenceExitOpcode = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain", args[0], new IRelationAccessor[] { iSequenceExit, iOpcode });
                    // The plain Sequence relation is chained to iOpcode as well. It sits between
                    // the modification Pre part and the Execute part in the final order.
                    IRelationAccessor iSequenceOpcode = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain", args[0], new IRelationAccessor[] { iSequence, iOpcode });

                    // The modification Pre and Post relations are chained to iOpcodeInner rather
                    // than to iOpcode. This is the only place in this lambda where the Inner
                    // relation is used.
                    IRelationAccessor iModPreInner = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain", args[0], new IRelationAccessor[] { iModPre, iOpcodeInner });
                    IRelationAccessor iModPostInner = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain", args[0], new IRelationAccessor[] { iModPost, iOpcodeInner });

                    // Seven nested ConcatenateDispatch calls join eight parts. Each call takes one
                    // part and the remainder. The resulting order is SequenceEntry→Opcode,
                    // HookPre→Opcode, ModPre→Inner, Sequence→Opcode, Execute→Opcode,
                    // HookPost→Opcode, ModPost→Inner, and SequenceExit→Opcode. Moving an argument
                    // changes that order.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch", args[0],
                        iSequenceEntryOpcode,
                        initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch", args[0],
                           iSequenceHookPreOpcode,
                           initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch", args[0],
                              iModPreInner,
                              initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch", args[0],
                                 iSequenceOpcode,
                                 initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch", args[0],
                                    iSequenceExecuteOpcode,
                                    initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch", args[0],
                                       iSequenceHookPostOpcode,
                                       initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch", args[0],
                                          iModPostInner,
                                          iSequenceExitOpcode)))))));
                });
        }

        /// <summary>
        /// Relation of the Opcode_Modification_Entry to Opcode_Sequence_Entry concatenated with Opcode_Modification_Entry.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Modification2Opcode_Entry")]
        public static IRelationAccessor OpcodeModification2OpcodeEntry(IInitializationInfo
            initInfo, IList args)
        {
            // Unlike the raw relations in Modification2Opcode, both steps here are parameterised
            // providers from this class, requested through Access with args[0].
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Modification2Opcode_Entry", args, 0,
                (relationName, relationArgs) =>
                {
                    // This is the four-slot Sequence_Entry Redirect from this class, not the base
                    // relation.
                    IRelationAccessor iSequenceEntry =
                        initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Entry", args[0]);
                    // Despite the variable name, this lookup requests the Opcode relation, the
                    // same name used by OpcodeRelation.
                    IRelationAccessor iModificationEntry =
                          initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode", args[0]);
                    // This is a two-step chain: Sequence_Entry first, then Opcode.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain", args[0], new IRelationAccessor[] { iSequenceEntry, iModificationEntry });
                });
        }

        /// <summary>
        /// Relation of the Opcode_Modification_Entry_Pre to Opcode_Sequence_Entry concatenated with
        /// Opcode_Modification_Prepare concatenated with Opcode_Modification_Execute.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Modification2Opcode_Entry_Pre")]
        public static IRelationAccessor OpcodeModification2OpcodeEntryPre(IInitializationInfo
            initInfo, IList args)
        {
            // Builds the same arrangement as Exit_Pre, but starts from Sequence_Entry.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Modification2Opcode_Entry_Pre", args, 0,
                (relationName, relationArgs) =>
                {
                    // This is the parameterised Sequence_Entry provider for args[0].
                    IRelationAccessor iSequenceEntry =
                        initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Entry", args[0]);
                    // Concatenates the parameterised Prepare and Execute providers in that order.
                    // Post is left out here, and Entry_Post chains to Post on its own.
                    IRelationAccessor iModification =
                        initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch",
                            args[0],
                            initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Prepare", args[0]),
                            initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Execute", args[0]));
                    // This is a two-step chain: Sequence_Entry first, then the
                    // Prepare-plus-Execute concatenation.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain", args[0], new IRelationAccessor[] { iSequenceEntry, iModification });
                });
        }

        /// <summary>
        /// Relation of the Opcode_Modification_Entry_Post to Opcode_Sequence_Entry concatenated with
        /// Opcode_Modification_Post.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Modification2Opcode_Entry_Post")]
        public static IRelationAccessor OpcodeModification2OpcodeEntryPost(IInitializationInfo
            initInfo, IList args)
        {
            // Together with Entry_Pre, this provider covers Prepare, Execute and Post after
            // Sequence_Entry, split into two relations.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Modification2Opcode_Entry_Post", args, 0,
                (relationName, relationArgs) =>
                {
                    // This is the parameterised Sequence_Entry provider.
                    IRelationAccessor iSequenceEntry =
                          initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Entry", args[0]);
                    // This is the four-slot Opcode_Post Redirect from this class.
                    IRelationAccessor iModificationPost =
                          initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Post", args[0]);
                    // This is a two-step chain: Sequence_Entry first, then Post.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain", args[0], new IRelationAccessor[] { iSequenceEntry, iModificationPost });
                });
        }

        /// <summary>
        /// Relation of the Opcode_Modification_Hook_Pre to Opcode_Sequence_Hook_Pre concatenated with
        /// Opcode_Modification.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Modification2Opcode_Hook_Pre")]
        public static IRelationAccessor OpcodeModification2OpcodeHookPre(IInitializationInfo
            initInfo, IList args)
        {
            // Chains the parameterised Sequence_Hook_Pre to Opcode, with both requested through
            // Access with args[0].
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Modification2Opcode_Hook_Pre", args, 0,
                (relationName, relationArgs) =>
                {
                    // The array order puts Hook_Pre at index 0 and Opcode at index 1. Both lookups
                    // are written inline instead of being stored in locals.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain", args[0],
                        new IRelationAccessor[]
                        {
                            initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_Pre", args[0]),
                            initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode", args[0])
                        });
                });
        }

        // Produces the same four-slot Redirect layout as the Opcode_Moved provider, with base
        // Opcode_Moved in the second slot.
        [RelationAccessorProvider("torneTec_EIF_Opcode_Modification2Opcode_Moved")]
        public static IRelationAccessor OpcodeModification2OpcodeMoved(IInitializationInfo initInfo, IList args)
        {
            // Invalid is looked up outside the lambda, so this lookup runs on every call of the
            // provider.
            IRelationAccessor iRelInvalid = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Invalid");
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Modification2Opcode_Moved", args, 0,
                (relationName, relationArgs) =>
                {
                    // The base Moved relation is fetched inside the lambda. The Moved provider
                    // fetches it inline in the Redirect call instead, and the result has the same
                    // layout.
                    IRelationAccessor iRelMoved = initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Moved");
                    // The slots hold Invalid, Moved, Invalid and Invalid, in that order.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0], iRelInvalid, iRelMoved, iRelInvalid, iRelInvalid);
                });
        }

        /// <summary>
        /// Relation of the Opcode_Modification_Hook_Post to Opcode_Sequence_Hook_Post concatenated with
        /// Opcode_Modification.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Modification2Opcode_Hook_Post")]
        public static IRelationAccessor OpcodeModification2OpcodeHookPost(IInitializationInfo
            initInfo, IList args)
        {
            // Matches the Hook_Pre provider, with Sequence_Hook_Post in place of
            // Sequence_Hook_Pre.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Modification2Opcode_Hook_Post", args, 0,
                (relationName, relationArgs) =>
                {
                    // This is a two-step chain: the parameterised Sequence_Hook_Post first, then
                    // Opcode.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain", args[0],
                        new IRelationAccessor[]
                        {
                            initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_Post", args[0]),
                            initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode", args[0])
                        });
                });
        }

        /// <summary>
        /// Relation of the Opcode_Modification_Exit to Opcode_Sequence_Exit concatenated with
        /// Opcode_Modification_Exit.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Modification2Opcode_Exit")]
        public static IRelationAccessor OpcodeModification2OpcodeExit(IInitializationInfo
            initInfo, IList args)
        {
            // Matches Entry, but starts from Sequence_Exit.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Modification2Opcode_Exit", args, 0,
                (relationName, relationArgs) =>
                {
                    // This is a two-step chain: the parameterised Sequence_Exit first, then
                    // Opcode.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain",
                        args[0],
                        new IRelationAccessor[]
                        {
                            initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Exit", args[0]),
                            initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode", args[0])
                        });
                });
        }

        /// <summary>
        /// Relation of the Opcode_Modification_Exit_Pre to Opcode_Sequence_Exit concatenated with
        /// Opcode_Modification concatenated with Opcode_Modification_Execute.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Modification2Opcode_Exit_Pre")]
        public static IRelationAccessor OpcodeModification2OpcodeExitPre(IInitializationInfo
            initInfo, IList args)
        {
            // Matches Entry_Pre, but starts from the Sequence_Exit relation.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Modification2Opcode_Exit_Pre", args, 0,
                (relationName, relationArgs) =>
                {
                    // This is the parameterised Sequence_Exit provider.
                    IRelationAccessor iSequenceExit =
                        initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Exit", args[0]);
                    // Concatenates the parameterised Prepare and Execute providers in that order,
                    // leaving Post out.
                    IRelationAccessor iModification =
                        initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch",
                            args[0],
                            initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Prepare", args[0]),
                            initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Execute", args[0]));
                    // This is a two-step chain: Sequence_Exit first, then Prepare-plus-Execute.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain", args[0], new IRelationAccessor[] { iSequenceExit, iModification });
                });
        }

        /// <summary>
        /// Relation of the Opcode_Modification_Exit_Post to Opcode_Sequence_Exit concatenated with Opcode_Modification_Post.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Modification2Opcode_Exit_Post")]
        public static IRelationAccessor OpcodeModification2OpcodeExitPost(IInitializationInfo initInfo, IList args)
        {
            // Matches Entry_Post, but starts from the Sequence_Exit relation.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Modification2Opcode_Exit_Post", args, 0,
                (relationName, relationArgs) =>
                {
                    // This is the parameterised Sequence_Exit provider.
                    IRelationAccessor iSequenceExit = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Exit", args[0]);
                    // This is the four-slot Opcode_Post Redirect from this class.
                    IRelationAccessor iModificationPost = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Post", args[0]);
                    // This is a two-step chain: Sequence_Exit first, then Post.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain", args[0], new IRelationAccessor[] { iSequenceExit, iModificationPost });
                });
        }

        /// <summary>
        /// Relation of the 'Opcode_Modification_Replacing'.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Modification2Opcode_Replacing")]
        public static IRelationAccessor OpcodeModification2OpcodeReplacing(IInitializationInfo initInfo, IList args)
        {
            // Combines the same two parts as Modified, Entry_Pre followed by Exit_Post, but uses
            // ConcatenateDispatch instead of Concatenate.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Modification2Opcode_Replacing", args, 0,
                (relationName, relationArgs) =>
                {
                    // Both parts are parameterised providers from this class, requested with
                    // args[0].
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch", args[0],
                        initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Entry_Pre", args[0]),
                        initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Exit_Post", args[0]));
                });
        }
        /// <summary>
        /// Relation of the EIF OpcodeHandler Extensions for the
        /// Opcode Modification to the Opcode.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Modification2Opcode_Inner")]
        public static IRelationAccessor OpcodeModification2OpcodeInner(IInitializationInfo
            initInfo, IList args)
        {
            // Builds the same eight-part order as Modification2Opcode. Only the first and last
            // parts are different.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Modification2Opcode_Inner", args, 0,
                (relationName, relationArgs) =>
                {
                    // Gets the six sequence-phase relations raw from BaseAccess, as
                    // Modification2Opcode does.
                    IRelationAccessor iSequence = initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence");
                    IRelationAccessor iSequenceEntry = initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Entry");
                    IRelationAccessor iSequenceHookPre = initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_Pre");
                    IRelationAccessor iSequenceExecute = initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Execute");
                    IRelationAccessor iSequenceHookPost = initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_Post");
                    IRelationAccessor iSequenceExit = initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Exit");

                    // Gets the modification Pre and Post relations raw from BaseAccess in the same
                    // way.
                    IRelationAccessor iModPre = initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification_Pre");
                    IRelationAccessor iModPost = initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification_Post");

                    // This is the parameterised Opcode provider. It is shared by the Hook_Pre,
                    // Sequence, Execute and Hook_Post chains.
                    IRelationAccessor iOpcode = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode", args[0]);
                    // The lambda requests its own relation name through Access with args[0]. It
                    // then chains the modification Pre and Post relations to that result.
                    IRelationAccessor iOpcodeInner = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification2Opcode_Inner", args[0]);

                    // Concatenates the raw base Prepare and Execute relations. This differs from
                    // Entry_Pre and Exit_Pre, which concatenate the parameterised versions.
                    IRelationAccessor iOpcodePrepareExecute = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch",
                        args[0],
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Prepare"),
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Execute"));

                    // The first part chains Sequence_Entry to the raw base Post relation. In the
                    // same position, Modification2Opcode chains Sequence_Entry to Opcode instead.
                    IRelationAccessor iSequenceEntryOpcodePost = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain",
                        args[0],
                        new IRelationAccessor[]
                        {
                            iSequenceEntry,
                            initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Post")
                        });

                    // Chains Hook_Pre to Opcode, the same as Modification2Opcode.
                    IRelationAccessor iSequenceHookPreOpcode = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain",
                        args[0],
                        new IRelationAccessor[] { iSequenceHookPre, iOpcode });

                    // Chains Execute to Opcode, the same as Modification2Opcode.
                    IRelationAccessor iSequenceExecuteOpcode = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain",
                        args[0],
                        new IRelationAccessor[] { iSequenceExecute, iOpcode });

                    // Chains Hook_Post to Opcode, the same as Modification2Opcode.
                    IRelationAccessor iSequenceHookPostOpcode = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain",
                        args[0],
                        new IRelationAccessor[] { iSequenceHookPost, iOpcode });

                    // The last part chains Sequence_Exit to the Prepare-plus-Execute
                    // concatenation. In the same position, Modification2Opcode uses Opcode.
                    IRelationAccessor iSequenceExitOpcodePrepareExecute = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain",
                        args[0],
                        new IRelationAccessor[] { iSequenceExit, iOpcodePrepareExecute });

                    // Chains the plain Sequence to Opcode, the same as Modification2Opcode.
                    IRelationAccessor iSequenceOpcode = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain",
                        args[0],
                        new IRelationAccessor[] { iSequence, iOpcode });

                    // Chains modification Pre to this relation's own name.
                    IRelationAccessor iModPreInner = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain",
                        args[0],
                        new IRelationAccessor[] { iModPre, iOpcodeInner });

                    // Chains modification Post to this relation's own name.
                    IRelationAccessor iModPostInner = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_RelationChain",
                        args[0],
                        new IRelationAccessor[] { iModPost, iOpcodeInner });

                    // Seven nested dispatch calls join the eight parts in this order: Entry→Post,
                    // HookPre→Opcode, ModPre→Inner, Sequence→Opcode, Execute→Opcode,
                    // HookPost→Opcode, ModPost→Inner, and Exit→PrepareExecute.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch",
                        args[0], iSequenceEntryOpcodePost,
                        initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch", args[0], iSequenceHookPreOpcode,
                           initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch",
                              args[0], iModPreInner,
                              initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch",
                                 args[0], iSequenceOpcode,
                                 initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch",
                                    args[0], iSequenceExecuteOpcode,
                                    initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch",
                                       args[0], iSequenceHookPostOpcode,
                                       initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch",
                                          args[0], iModPostInner,
                                          iSequenceExitOpcodePrepareExecute)))))));
                });
        }

        /// <summary>
        /// Relation of the EIF OpcodeHandler Extensions for the
        /// Modification to the Opcode Modification.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Modification2OpcodeSequenceAll")]
        public static IRelationAccessor OpcodeModification2OpcodeSequenceAll(IInitializationInfo initInfo, IList args)
        {
            // Invalid is looked up outside the lambda, so this lookup runs on every call of the
            // provider.
            IRelationAccessor iRelInvalid = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Invalid");
            // Caches under the Modification2OpcodeSequenceAll name with index 0.
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Modification2OpcodeSequenceAll", args, 0,
                (relationName, relationArgs) =>
                {
                    // Joins six raw sequence-phase relations with five nested ConcatenateDispatch
                    // calls, in the order Entry, Hook_Pre, Sequence, Execute, Hook_Post, Exit. No
                    // modification part or Opcode chain is included.
                    IRelationAccessor iSequence = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch",
                        args[0],
                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Entry"),
                        initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch",
                            args[0],
                            initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_Pre"),
                            initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch",
                                    args[0],
                                    initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence"),
                                    initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch",
                                        args[0],
                                        initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Execute"),
                                        initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch",
                                            args[0],
                                            initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_Post"),
                                            initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Exit"))))));
                    // Puts iSequence in slots one and two and Invalid in slots three and four. In
                    // the other four-slot providers, only slot two holds a real accessor and the
                    // Invalid placeholders surround it.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect",
                        args[0],
                        iSequence,
                        iSequence,
                        iRelInvalid,
                        iRelInvalid);
                });
        }

        /// <summary>
        /// Relation of the EIF OpcodeHandler Extensions for the
        /// Modification to the Opcode Modification Sequence.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Opcode_Modification2OpcodeSequence")]
        public static IRelationAccessor OpcodeModification2OpcodeSequence(IInitializationInfo
            initInfo, IList args)
        {
            // Only a list of exactly one element takes this branch. Both an empty list and a list
            // of two or more elements fall through to the code below.
            if (1 == args.Count)
            {
                // Invalid is looked up outside the lambda for this branch only.
                IRelationAccessor iRelInvalid = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Invalid");
                // Both branches pass the same relation name and index 0 to CacheAsDefaultObject.
                return RelationAccessorCache.CacheAsDefaultObject(
                    "torneTec_EIF_Opcode_Modification2OpcodeSequence", args, 0,
                    (relationName, relationArgs) =>
                    {
                        // Slot two is a Recursive relation over the raw Sequence_Execute and a
                        // ConcatenateDispatch of modification Pre followed by Post. Slots one,
                        // three and four hold Invalid.
                        return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect", args[0], iRelInvalid,
                         initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Recursive", args[0],
                            initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Execute"),
                            initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch",
                               args[0],
                               initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification_Pre"),
                               initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification_Post"))),
                   iRelInvalid, iRelInvalid);
                    });
            }

            // This branch handles an args count other than one. When the list is empty, the lambda
            // below has no element to read at args[0].
            return RelationAccessorCache.CacheAsDefaultObject(
                "torneTec_EIF_Opcode_Modification2OpcodeSequence", args, 0,
                (relationName, relationArgs) =>
                {
                    // Builds a Modification2OpcodeSequence inside the lambda from Access,
                    // BaseAccess and the whole args list, so any elements after args[0] reach that
                    // object.
                    IRelationAccessor iModificationOpcodeSequenceAll = new Modification2OpcodeSequence(initInfo.Access, initInfo.BaseAccess, args);
                    // Inside this branch, Invalid is looked up within the lambda instead of before
                    // the cache call.
                    IRelationAccessor iRelInvalid = initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Invalid");

                    // Slot two is the same Recursive composition as in the one-element branch.
                    // Slots three and four hold the Modification2OpcodeSequence instance instead
                    // of Invalid. For example, two args fill slots three and four with that
                    // instance, while one arg puts Invalid there.
                    return initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Redirect", args[0], iRelInvalid,
                    initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_Recursive", args[0],
                       initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Execute"),
                       initInfo.Access.DataAspect.GetRelationAccessor("torneTec_EIF_ConcatenateDispatch",
                          args[0],
                          initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification_Pre"),
                          initInfo.BaseAccess.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification_Post"))),
                  iModificationOpcodeSequenceAll,
                  iModificationOpcodeSequenceAll);
                });
        }
        #endregion
    }
}
