// Stand-in for the relation kinds of the other EIF plug-ins that the plug-in asks the management access for by name (Redirect, Invalid,
// RelationChain, Concatenate, ConcatenateDispatch, Recursive, HeadEntities, Nameable, Filtered), registered by attributes the way a plug-in
// registers. Each is a view computed on every query from the relations given; none of them queries a relation while it is being built.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Misc;
using TorneTec.Hbc.Data.Helpers.RelationAccessor;
using TorneTec.Hbc.Data.Management;

namespace torneTec.EIF.Plugins
{
    using Container = torneTec.EIF.Container.Container;

    [RelationAccessor("torneTec_EIF_Redirect")]
    [RelationAccessor("torneTec_EIF_Invalid")]
    [RelationAccessor("torneTec_EIF_RelationChain")]
    [RelationAccessor("torneTec_EIF_Concatenate")]
    [RelationAccessor("torneTec_EIF_ConcatenateDispatch")]
    [RelationAccessor("torneTec_EIF_Recursive")]
    [RelationAccessor("torneTec_EIF_HeadEntities")]
    [RelationAccessor("torneTec_EIF_Nameable")]
    [RelationAccessor("torneTec_EIF_Filtered")]
    public class RelationKinds
    {
        private const string NameableName = "torneTec_EIF_Nameable";

        /// <summary>(handle, topNodes, children[, canAdd, add]): top nodes of the first, children of the second; CanAdd to canAdd, the other changes to add (to children without them).</summary>
        [RelationAccessorProvider("torneTec_EIF_Redirect")]
        public static IRelationAccessor Redirect(IInitializationInfo initInfo, IList args)
        {
            if (args.Count != 3 && args.Count != 5)
            {
                throw new ArgumentException("torneTec_EIF_Redirect takes (handle, topNodes, children[, canAdd, add])");
            }
            var children = (IRelationAccessor)args[2];
            return args.Count == 5
                ? new RedirectRelation((IRelationAccessor)args[1], children, (IRelationAccessor)args[3], (IRelationAccessor)args[4])
                : new RedirectRelation((IRelationAccessor)args[1], children, children, children);
        }

        /// <summary>(): no objects; every change is refused.</summary>
        [RelationAccessorProvider("torneTec_EIF_Invalid")]
        public static IRelationAccessor Invalid(IInitializationInfo initInfo, IList args) => new InvalidRelation();

        /// <summary>(handle, IRelationAccessor[]): children through each relation in turn.</summary>
        [RelationAccessorProvider("torneTec_EIF_RelationChain")]
        public static IRelationAccessor RelationChain(IInitializationInfo initInfo, IList args) => new ChainRelation((IRelationAccessor[])args[1]);

        /// <summary>(handle, a, b): children and top nodes of both, a's first; a change goes to the first that accepts it.</summary>
        [RelationAccessorProvider("torneTec_EIF_Concatenate")]
        public static IRelationAccessor Concatenate(IInitializationInfo initInfo, IList args) => new ConcatenateRelation((IRelationAccessor)args[1], (IRelationAccessor)args[2]);

        /// <summary>(handle, a, b): as torneTec_EIF_Concatenate.</summary>
        [RelationAccessorProvider("torneTec_EIF_ConcatenateDispatch")]
        public static IRelationAccessor ConcatenateDispatch(IInitializationInfo initInfo, IList args) => new ConcatenateRelation((IRelationAccessor)args[1], (IRelationAccessor)args[2]);

        /// <summary>(handle, first, second): the first's children of the object and of every object reached through the second, recursively.</summary>
        [RelationAccessorProvider("torneTec_EIF_Recursive")]
        public static IRelationAccessor Recursive(IInitializationInfo initInfo, IList args) => new RecursiveRelation((IRelationAccessor)args[1], (IRelationAccessor)args[2]);

        /// <summary>(a, b): the chain heads as top nodes and the chain ends as children (see HeadEntitiesRelation).</summary>
        [RelationAccessorProvider("torneTec_EIF_HeadEntities")]
        public static IRelationAccessor HeadEntities(IInitializationInfo initInfo, IList args) => new HeadEntitiesRelation((IRelationAccessor)args[0], (IRelationAccessor)args[1]);

        /// <summary>
        /// (container, string name, flags) or (container, Func&lt;string&gt; name, Func&lt;bool&gt;, flags): the objects of the relation that the
        /// container holds under torneTec_EIF_Nameable whose Name equals the name. Name is read through the container's "Name" accessor, else
        /// through its Access, else through the host's management access. The Func&lt;bool&gt; and the flags are not read.
        /// </summary>
        [RelationAccessorProvider("torneTec_EIF_Nameable")]
        public static IRelationAccessor Nameable(IInitializationInfo initInfo, IList args)
        {
            var container = (Container)args[0];
            var relation = container.Get<IRelationAccessor>(NameableName)
                ?? throw new ArgumentException("the container holds no relation under " + NameableName);
            var iDatName = container.Get<IDataAccessor<string>>("Name")
                ?? (container.Get<Access>() ?? initInfo.Access).DataAspect.GetDataAccessor<string>("Name");
            Func<string> name = args[1] as Func<string> ?? (() => (string)args[1]);
            return new FilteredRelation(relation, iObject => iDatName.GetValue(iObject) == name());
        }

        /// <summary>(container, relation, Func&lt;IObjectBase, bool&gt;): the top nodes and children of the relation that the predicate keeps.</summary>
        [RelationAccessorProvider("torneTec_EIF_Filtered")]
        public static IRelationAccessor Filtered(IInitializationInfo initInfo, IList args) => new FilteredRelation((IRelationAccessor)args[1], (Func<IObjectBase, bool>)args[2]);
    }

    /// <summary>A relation that only reads: every change is refused.</summary>
    internal abstract class ReadOnlyRelation : IRelationAccessor
    {
        public abstract IEnumerable<IObjectBase> TopNodes { get; }
        public virtual IRelationAccessor InverseRelation => throw new NotSupportedException(GetType().Name + " has no inverse");
        public abstract IEnumerable<IObjectBase> Children(IObjectBase parent);
        public virtual IResult CanAdd(IEnumerable<IObjectBase> children, IObjectBase parent, IObjectBase follower) => Result.Error;
        public virtual IResult Add(IEnumerable<IObjectBase> children, IObjectBase parent, IObjectBase follower) => Result.Error;
        public virtual IResult Set(IObjectBase parent, IEnumerable<IObjectBase> children) => Result.Error;
        public virtual IResult Remove(IObjectBase child, IObjectBase parent) => Result.Error;
        public virtual IResult Clear(IObjectBase parent) => Result.Error;
    }

    internal class InvalidRelation : ReadOnlyRelation
    {
        public override IEnumerable<IObjectBase> TopNodes => new List<IObjectBase>();
        public override IRelationAccessor InverseRelation => this;
        public override IEnumerable<IObjectBase> Children(IObjectBase parent) => new List<IObjectBase>();
    }

    internal class RedirectRelation : IRelationAccessor
    {
        private readonly IRelationAccessor topNodes;
        private readonly IRelationAccessor children;
        private readonly IRelationAccessor canAdd;
        private readonly IRelationAccessor changes;

        internal RedirectRelation(IRelationAccessor topNodes, IRelationAccessor children, IRelationAccessor canAdd, IRelationAccessor changes)
        {
            this.topNodes = topNodes;
            this.children = children;
            this.canAdd = canAdd;
            this.changes = changes;
        }

        public IEnumerable<IObjectBase> TopNodes => topNodes.TopNodes;
        public IRelationAccessor InverseRelation => children.InverseRelation;
        public IEnumerable<IObjectBase> Children(IObjectBase parent) => children.Children(parent);
        public IResult CanAdd(IEnumerable<IObjectBase> children, IObjectBase parent, IObjectBase follower) => canAdd.CanAdd(children, parent, follower);
        public IResult Add(IEnumerable<IObjectBase> children, IObjectBase parent, IObjectBase follower) => changes.Add(children, parent, follower);
        public IResult Set(IObjectBase parent, IEnumerable<IObjectBase> children) => changes.Set(parent, children);
        public IResult Remove(IObjectBase child, IObjectBase parent) => changes.Remove(child, parent);
        public IResult Clear(IObjectBase parent) => changes.Clear(parent);
    }

    /// <summary>Children through each relation in turn; top nodes of the first. A change goes to the last relation, under the one object
    /// that the parent reaches through the relations before it; it is refused when there is not exactly one.</summary>
    internal class ChainRelation : IRelationAccessor
    {
        private readonly IRelationAccessor[] relations;

        internal ChainRelation(IRelationAccessor[] relations) { this.relations = relations; }

        public IEnumerable<IObjectBase> TopNodes => relations[0].TopNodes;

        public IRelationAccessor InverseRelation => new ChainRelation(relations.Reverse().Select(relation => relation.InverseRelation).ToArray());

        public IEnumerable<IObjectBase> Children(IObjectBase parent) => Reach(parent, relations.Length);

        public IResult CanAdd(IEnumerable<IObjectBase> children, IObjectBase parent, IObjectBase follower)
        {
            var inner = Inner(parent);
            return inner == null ? Result.Error : relations.Last().CanAdd(children, inner, follower);
        }

        public IResult Add(IEnumerable<IObjectBase> children, IObjectBase parent, IObjectBase follower)
        {
            var inner = Inner(parent);
            return inner == null ? Result.Error : relations.Last().Add(children, inner, follower);
        }

        public IResult Set(IObjectBase parent, IEnumerable<IObjectBase> children)
        {
            var inner = Inner(parent);
            return inner == null ? Result.Error : relations.Last().Set(inner, children);
        }

        public IResult Remove(IObjectBase child, IObjectBase parent)
        {
            var inner = Inner(parent);
            return inner == null ? Result.Error : relations.Last().Remove(child, inner);
        }

        public IResult Clear(IObjectBase parent)
        {
            var inner = Inner(parent);
            return inner == null ? Result.Error : relations.Last().Clear(inner);
        }

        /// <summary>The objects reached from the parent through the first count relations, each once.</summary>
        private List<IObjectBase> Reach(IObjectBase parent, int count)
        {
            var reached = new List<IObjectBase> { parent };
            foreach (var relation in relations.Take(count))
            {
                reached = reached.SelectMany(relation.Children).Distinct().ToList();
            }
            return reached;
        }

        private IObjectBase Inner(IObjectBase parent)
        {
            var inner = Reach(parent, relations.Length - 1);
            return inner.Count == 1 ? inner[0] : null;
        }
    }

    /// <summary>Children and top nodes of a then b, each once. CanAdd, Add and Set go to the first relation whose CanAdd accepts them;
    /// Remove to the first that holds the child; Clear to each that holds children of the parent.</summary>
    internal class ConcatenateRelation : IRelationAccessor
    {
        private readonly IRelationAccessor[] parts;

        internal ConcatenateRelation(IRelationAccessor a, IRelationAccessor b) { parts = new[] { a, b }; }

        public IEnumerable<IObjectBase> TopNodes => parts.SelectMany(part => part.TopNodes).Distinct().ToList();

        public IRelationAccessor InverseRelation => new ConcatenateRelation(parts[0].InverseRelation, parts[1].InverseRelation);

        public IEnumerable<IObjectBase> Children(IObjectBase parent) => parts.SelectMany(part => part.Children(parent)).Distinct().ToList();

        public IResult CanAdd(IEnumerable<IObjectBase> children, IObjectBase parent, IObjectBase follower) => Accepting(children, parent, follower) == null ? Result.Error : Result.Success;

        public IResult Add(IEnumerable<IObjectBase> children, IObjectBase parent, IObjectBase follower)
        {
            return Accepting(children, parent, follower)?.Add(children, parent, follower) ?? Result.Error;
        }

        public IResult Set(IObjectBase parent, IEnumerable<IObjectBase> children)
        {
            return Accepting(children, parent, null)?.Set(parent, children) ?? Result.Error;
        }

        public IResult Remove(IObjectBase child, IObjectBase parent)
        {
            return parts.FirstOrDefault(part => part.Children(parent).Contains(child))?.Remove(child, parent) ?? Result.Error;
        }

        public IResult Clear(IObjectBase parent)
        {
            var results = parts.Where(part => part.Children(parent).Any()).Select(part => part.Clear(parent)).ToList();
            return results.All(result => result == Result.Success) ? Result.Success : Result.Error;
        }

        private IRelationAccessor Accepting(IEnumerable<IObjectBase> children, IObjectBase parent, IObjectBase follower)
        {
            return parts.FirstOrDefault(part => part.CanAdd(children, parent, follower) == Result.Success);
        }
    }

    /// <summary>The first relation's children of the object and of every object reached from it through the second, recursively (each
    /// object once, depth first); top nodes and changes are the first relation's, under the object itself.</summary>
    internal class RecursiveRelation : DecoratorRelationAccessor
    {
        private readonly IRelationAccessor second;

        internal RecursiveRelation(IRelationAccessor first, IRelationAccessor second)
        {
            Decorated = first;
            this.second = second;
        }

        public override IRelationAccessor InverseRelation => throw new NotSupportedException("RecursiveRelation has no inverse");

        public override IEnumerable<IObjectBase> Children(IObjectBase parent)
        {
            var visited = new List<IObjectBase>();
            Visit(parent, visited);
            return visited.SelectMany(Decorated.Children).Distinct().ToList();
        }

        private void Visit(IObjectBase iObject, List<IObjectBase> visited)
        {
            if (iObject == null || visited.Contains(iObject))
            {
                return;
            }
            visited.Add(iObject);
            foreach (var next in second.Children(iObject))
            {
                Visit(next, visited);
            }
        }
    }

    // HeadEntities(a, b): top nodes are a's top nodes that are no child in b (chain heads); children of p are the chain ends: p's children in a followed through b (each once, null links skipped) to the objects without children in b.
    internal class HeadEntitiesRelation : ReadOnlyRelation
    {
        private readonly IRelationAccessor a;
        private readonly IRelationAccessor b;

        internal HeadEntitiesRelation(IRelationAccessor a, IRelationAccessor b)
        {
            this.a = a;
            this.b = b;
        }

        public override IEnumerable<IObjectBase> TopNodes
        {
            get
            {
                var inverse = b.InverseRelation;
                return a.TopNodes.Where(iObject => !inverse.Children(iObject).Any()).ToList();
            }
        }

        public override IEnumerable<IObjectBase> Children(IObjectBase parent)
        {
            var visited = new HashSet<IObjectBase>();
            var ends = new List<IObjectBase>();
            var pending = new Stack<IObjectBase>(a.Children(parent).Reverse());
            while (pending.Count > 0)
            {
                var iObject = pending.Pop();
                if (iObject == null || !visited.Add(iObject))
                {
                    continue;
                }
                var next = b.Children(iObject).Where(child => child != null).ToList();
                if (next.Count == 0)
                {
                    ends.Add(iObject);
                }
                for (int i = next.Count - 1; i >= 0; i--)
                {
                    pending.Push(next[i]);
                }
            }
            return ends;
        }
    }

    /// <summary>The top nodes and children of the relation that the predicate keeps; changes go to the relation.</summary>
    internal class FilteredRelation : DecoratorRelationAccessor
    {
        private readonly Func<IObjectBase, bool> predicate;

        internal FilteredRelation(IRelationAccessor relation, Func<IObjectBase, bool> predicate)
        {
            Decorated = relation;
            this.predicate = predicate;
        }

        public override IEnumerable<IObjectBase> TopNodes => Decorated.TopNodes.Where(predicate).ToList();
        public override IRelationAccessor InverseRelation => throw new NotSupportedException("FilteredRelation has no inverse");
        public override IEnumerable<IObjectBase> Children(IObjectBase parent) => Decorated.Children(parent).Where(predicate).ToList();
    }
}
