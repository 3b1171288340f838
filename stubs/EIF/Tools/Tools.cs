// Stand-in for torneTec.EIF.Tools.Base and torneTec.EIF.Tools.Opcode: the tools that hold the accessors a relation accessor works with,
// made from the Handle and Flags containers, and the cache of relation accessors per handle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;

namespace torneTec.EIF.Tools.Base
{
    using Container = torneTec.EIF.Container.Container;

    public class Tool
    {
        public Tool(Container handle, Container flags)
        {
            Access = handle.Get<Access>();
            iDatIsDeleted = Access.DataAspect.GetDataAccessor<bool>("IsDeleted");
            iDatAddress = Access.DataAspect.GetDataAccessor<ulong>("Address");
            iDatLength = Access.DataAspect.GetDataAccessor<ulong>("Length");
        }

        public Access Access { get; }
        public IDataAccessor<bool> iDatIsDeleted { get; }
        public IDataAccessor<ulong> iDatAddress { get; }
        public IDataAccessor<ulong> iDatLength { get; }

        public void Delete(IObjectBase iObject) => iDatIsDeleted.SetValue(iObject, true);
    }

    /// <summary>Relation accessors built once per handle (the argument at the index) and number of arguments; the last one built is the default one, answered when that argument is missing.
    /// While one is being built, a request for the same name and handle gets a placeholder that forwards to it once built (a relation may contain itself).</summary>
    public static class RelationAccessorCache
    {
        private static readonly Dictionary<(string, object), IRelationAccessor> cache = new Dictionary<(string, object), IRelationAccessor>();
        private static readonly Dictionary<string, IRelationAccessor> defaults = new Dictionary<string, IRelationAccessor>();

        public static IRelationAccessor CacheAsDefaultObject(string name, IList args, int index, Func<string, IList, IRelationAccessor> factory)
        {
            if (args == null || args.Count <= index || args[index] == null)
            {
                return defaults.TryGetValue(name, out var known) ? known : null;
            }
            var key = (name + "/" + args.Count, args[index]);
            if (!cache.TryGetValue(key, out var relation))
            {
                var placeholder = new PendingRelation();
                cache[key] = placeholder;
                try
                {
                    relation = factory(name, args);
                }
                catch
                {
                    cache.Remove(key);
                    throw;
                }
                placeholder.Built = relation;
                cache[key] = relation;
            }
            defaults[name] = relation;
            return relation;
        }

        /// <summary>Stands for a relation accessor still being built and forwards every call to it once it is.</summary>
        private class PendingRelation : IRelationAccessor
        {
            internal IRelationAccessor Built { get; set; }

            private IRelationAccessor Target => Built ?? throw new InvalidOperationException("relation accessor used while it is being built");

            public IEnumerable<IObjectBase> TopNodes => Target.TopNodes;
            public IRelationAccessor InverseRelation => Target.InverseRelation;
            public IEnumerable<IObjectBase> Children(IObjectBase parent) => Target.Children(parent);
            public IResult CanAdd(IEnumerable<IObjectBase> children, IObjectBase parent, IObjectBase follower) => Target.CanAdd(children, parent, follower);
            public IResult Add(IEnumerable<IObjectBase> children, IObjectBase parent, IObjectBase follower) => Target.Add(children, parent, follower);
            public IResult Set(IObjectBase parent, IEnumerable<IObjectBase> children) => Target.Set(parent, children);
            public IResult Remove(IObjectBase child, IObjectBase parent) => Target.Remove(child, parent);
            public IResult Clear(IObjectBase parent) => Target.Clear(parent);
        }
    }
}

namespace torneTec.EIF.Tools.Opcode
{
    using Container = torneTec.EIF.Container.Container;

    public class Tool
    {
        /// <summary>Name of the Handle entry holding the free code areas (address to length) as an IDictionary&lt;ulong, ulong&gt;.</summary>
        public const string FreeCodeAreas = "FreeCodeAreas";

        public Tool(Container handle, Container flags)
        {
            var access = handle.Get<Access>();
            var kernel = handle.Get<Access>("DataKernel");
            var modifications = kernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_ModificationEntities");
            var iDatAddress = access.DataAspect.GetDataAccessor<ulong>("Address");
            iDatLength = access.DataAspect.GetDataAccessor<ulong>("Length");
            FreeCodeAreasFunctor = () => Free(handle.Get<IDictionary<ulong, ulong>>(FreeCodeAreas) ?? new Dictionary<ulong, ulong>(), modifications.TopNodes.Select(m => (iDatAddress.GetValue(m), iDatLength.GetValue(m))));
            iRelOpcodeSequenceHookPre = access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_Pre", handle);
            iRelOpcodeSequenceHookPost = access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Hook_Post", handle);
            iRelOpcodeSequenceExecute = access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Sequence_Execute", handle);
            iRelOpcodeModificationPre = access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification_Pre", handle);
            iRelOpcodeModificationPost = access.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification_Post", handle);
            iRelBaseOpcodeModificationPre = kernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification_Pre");
            iRelBaseOpcodeModificationPost = kernel.DataAspect.GetRelationAccessor("torneTec_EIF_Opcode_Modification_Post");
        }

        public Func<Dictionary<ulong, ulong>> FreeCodeAreasFunctor { get; }
        public IDataAccessor<ulong> iDatLength { get; }
        public IRelationAccessor iRelOpcodeSequenceHookPre { get; }
        public IRelationAccessor iRelOpcodeSequenceHookPost { get; }
        public IRelationAccessor iRelOpcodeSequenceExecute { get; }
        public IRelationAccessor iRelOpcodeModificationPre { get; }
        public IRelationAccessor iRelOpcodeModificationPost { get; }
        public IRelationAccessor iRelBaseOpcodeModificationPre { get; }
        public IRelationAccessor iRelBaseOpcodeModificationPost { get; }

        /// <summary>The areas less the ranges (address, length) that are taken.</summary>
        private static Dictionary<ulong, ulong> Free(IDictionary<ulong, ulong> areas, IEnumerable<(ulong Address, ulong Length)> taken)
        {
            var free = new Dictionary<ulong, ulong>(areas);
            foreach (var range in taken.Where(range => range.Length > 0))
            {
                foreach (var area in free.ToList())
                {
                    ulong end = area.Key + area.Value;
                    ulong takenEnd = range.Address + range.Length;
                    if (range.Address >= end || takenEnd <= area.Key)
                    {
                        continue;
                    }
                    free.Remove(area.Key);
                    if (range.Address > area.Key)
                    {
                        free[area.Key] = range.Address - area.Key;
                    }
                    if (takenEnd < end)
                    {
                        free[takenEnd] = end - takenEnd;
                    }
                }
            }
            return free;
        }
    }
}
