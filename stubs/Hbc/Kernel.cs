// Stand-in for the host's data kernel (TorneTec.Hbc): one in-memory object store. Every object has an entity type name, attributes by name
// and relations by name (ordered children per parent). A relation name ending in "Inverse" reads the relation named without it backwards;
// one ending in "Entities" has as top nodes every live object of the entity type named without it. Each entity type name is also a generator
// making a blank object of that type, or a copy of the object passed. Objects whose IsDeleted is set are left out of every answer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.Foundation.FundamentalTypes;
using TorneTec.Hbc.Data.Helpers.Misc;

namespace TorneTec.Hbc.Data
{
    internal class KernelObject : IObjectBase
    {
        private static int counter;
        internal readonly string EntityType;
        internal readonly Dictionary<string, object> Attributes = new Dictionary<string, object>();
        private readonly int id = ++counter;

        internal KernelObject(string entityType) { EntityType = entityType; }

        internal bool IsDeleted => Attributes.TryGetValue(Kernel.IsDeletedName, out object value) && value is Bool3 deleted && deleted.IsTrue;

        public override string ToString() => EntityType + "#" + id;
    }

    internal class Kernel : IDataAspect
    {
        internal const string IsDeletedName = "IsDeleted";
        private const string InverseSuffix = "Inverse";
        private const string EntitiesSuffix = "Entities";
        internal readonly List<KernelObject> Objects = new List<KernelObject>();
        internal readonly Dictionary<string, Dictionary<IObjectBase, List<IObjectBase>>> Relations = new Dictionary<string, Dictionary<IObjectBase, List<IObjectBase>>>();

        internal static string EntityTypeOf(IObjectBase iObject) => (iObject as KernelObject)?.EntityType;

        internal static bool Live(IObjectBase iObject) => iObject != null && !((iObject as KernelObject)?.IsDeleted ?? false);

        public IDataAccessor<T> GetDataAccessor<T>(string name, params object[] args) => new KernelAttribute<T>(name);

        public IRelationAccessor GetRelationAccessor(string name, params object[] args)
        {
            if (name.EndsWith(EntitiesSuffix))
            {
                return new KernelEntities(this, name.Substring(0, name.Length - EntitiesSuffix.Length));
            }
            if (name.EndsWith(InverseSuffix))
            {
                return new KernelRelation(this, name.Substring(0, name.Length - InverseSuffix.Length), true);
            }
            return new KernelRelation(this, name, false);
        }

        public IGenerator<T> GetGenerator<T>(string name, params object[] args) => (IGenerator<T>)(object)new KernelGenerator(this, name);

        internal Dictionary<IObjectBase, List<IObjectBase>> Relation(string name)
        {
            if (!Relations.TryGetValue(name, out var relation))
            {
                relation = new Dictionary<IObjectBase, List<IObjectBase>>();
                Relations.Add(name, relation);
            }
            return relation;
        }

        internal static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type == typeof(bool) && value is Bool3 bool3)
            {
                return bool3.IsTrue;
            }
            if (type == typeof(Bool3) && value is bool flag)
            {
                return flag ? Bool3.True : Bool3.False;
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
            {
                return System.Convert.ChangeType(value is Enum ? System.Convert.ToUInt64(value) : value, type.IsEnum ? Enum.GetUnderlyingType(type) : type);
            }
            return null;
        }
    }

    internal class KernelAttribute<T> : IDataAccessor<T>
    {
        private readonly string name;

        internal KernelAttribute(string name) { this.name = name; }

        public T GetValue(IObjectBase iObject)
        {
            if (iObject is KernelObject kernelObject && kernelObject.Attributes.TryGetValue(name, out object value))
            {
                object converted = Kernel.Convert(value, typeof(T));
                return converted == null ? default(T) : (T)converted;
            }
            return default(T);
        }

        public IResult SetValue(IObjectBase iObject, T value)
        {
            if (!(iObject is KernelObject kernelObject))
            {
                return Result.Error;
            }
            kernelObject.Attributes[name] = name == Kernel.IsDeletedName ? Kernel.Convert(value, typeof(Bool3)) : value;
            return Result.Success;
        }
    }

    internal class KernelRelation : IRelationAccessor
    {
        private readonly Kernel kernel;
        private readonly string name;
        private readonly bool inverse;

        internal KernelRelation(Kernel kernel, string name, bool inverse)
        {
            this.kernel = kernel;
            this.name = name;
            this.inverse = inverse;
        }

        public IEnumerable<IObjectBase> TopNodes
        {
            get
            {
                var relation = kernel.Relation(name);
                var children = new HashSet<IObjectBase>(relation.Values.SelectMany(list => list));
                var parents = new HashSet<IObjectBase>(relation.Where(edge => edge.Value.Count > 0).Select(edge => edge.Key));
                return (inverse ? children.Where(child => !parents.Contains(child)) : parents.Where(parent => !children.Contains(parent))).Where(Kernel.Live).ToList();
            }
        }

        public IRelationAccessor InverseRelation => new KernelRelation(kernel, name, !inverse);

        public IEnumerable<IObjectBase> Children(IObjectBase parent)
        {
            if (parent == null)
            {
                return new List<IObjectBase>();
            }
            var relation = kernel.Relation(name);
            if (inverse)
            {
                return relation.Where(edge => edge.Value.Contains(parent)).Select(edge => edge.Key).Where(Kernel.Live).ToList();
            }
            return relation.TryGetValue(parent, out var children) ? children.Where(child => child == null || Kernel.Live(child)).ToList() : new List<IObjectBase>();
        }

        public IResult CanAdd(IEnumerable<IObjectBase> children, IObjectBase parent, IObjectBase follower) => parent == null ? Result.Error : Result.Success;

        public IResult Add(IEnumerable<IObjectBase> children, IObjectBase parent, IObjectBase follower)
        {
            if (parent == null)
            {
                return Result.Error;
            }
            foreach (var child in (children ?? Enumerable.Empty<IObjectBase>()).Where(child => child != null).ToList())
            {
                if (inverse)
                {
                    Insert(child, parent, null);
                }
                else
                {
                    Insert(parent, child, follower);
                }
            }
            return Result.Success;
        }

        private void Insert(IObjectBase parent, IObjectBase child, IObjectBase follower)
        {
            var relation = kernel.Relation(name);
            if (!relation.TryGetValue(parent, out var list))
            {
                list = new List<IObjectBase>();
                relation.Add(parent, list);
            }
            if (list.Contains(child))
            {
                return;
            }
            int index = follower == null ? -1 : list.IndexOf(follower);
            list.Insert(index < 0 ? list.Count : index, child);
        }

        /// <summary>Replaces the children; a null child keeps its place (a link of that kind that is not set).</summary>
        public IResult Set(IObjectBase parent, IEnumerable<IObjectBase> children)
        {
            var list = (children ?? Enumerable.Empty<IObjectBase>()).ToList();
            if (inverse || parent == null)
            {
                Clear(parent);
                return Add(list, parent, null);
            }
            kernel.Relation(name)[parent] = list;
            return Result.Success;
        }

        public IResult Remove(IObjectBase child, IObjectBase parent)
        {
            var relation = kernel.Relation(name);
            if (inverse)
            {
                (child, parent) = (parent, child);
            }
            return parent != null && relation.TryGetValue(parent, out var list) && list.Remove(child) ? Result.Success : Result.Error;
        }

        public IResult Clear(IObjectBase parent)
        {
            foreach (var child in Children(parent).ToList())
            {
                Remove(child, parent);
            }
            return Result.Success;
        }
    }

    internal class KernelEntities : IRelationAccessor
    {
        private readonly Kernel kernel;
        private readonly string entityType;

        internal KernelEntities(Kernel kernel, string entityType)
        {
            this.kernel = kernel;
            this.entityType = entityType;
        }

        public IEnumerable<IObjectBase> TopNodes => kernel.Objects.Where(o => o.EntityType == entityType && Kernel.Live(o)).Cast<IObjectBase>().ToList();
        public IRelationAccessor InverseRelation => this;
        public IEnumerable<IObjectBase> Children(IObjectBase parent) => new List<IObjectBase>();
        public IResult CanAdd(IEnumerable<IObjectBase> children, IObjectBase parent, IObjectBase follower) => Result.Error;
        public IResult Add(IEnumerable<IObjectBase> children, IObjectBase parent, IObjectBase follower) => Result.Error;
        public IResult Set(IObjectBase parent, IEnumerable<IObjectBase> children) => Result.Error;
        public IResult Remove(IObjectBase child, IObjectBase parent) => Result.Error;
        public IResult Clear(IObjectBase parent) => Result.Error;
    }

    internal class KernelGenerator : IGenerator<IObjectBase>
    {
        private readonly Kernel kernel;
        private readonly string entityType;

        internal KernelGenerator(Kernel kernel, string entityType)
        {
            this.kernel = kernel;
            this.entityType = entityType;
        }

        public IObjectBase Generate(params object[] args) => GenerateMultiple(1, args).First();

        public IEnumerable<IObjectBase> GenerateMultiple(int count, params object[] args)
        {
            var original = args.Length > 0 ? args[0] as KernelObject : null;
            var result = new List<IObjectBase>();
            for (int i = 0; i < count; i++)
            {
                var created = new KernelObject(original?.EntityType ?? entityType);
                if (original != null)
                {
                    foreach (var attribute in original.Attributes)
                    {
                        created.Attributes[attribute.Key] = attribute.Value is ICollection collection && attribute.Value.GetType().IsGenericType
                            ? Activator.CreateInstance(typeof(List<>).MakeGenericType(attribute.Value.GetType().GetGenericArguments()), collection)
                            : attribute.Value;
                    }
                    created.Attributes.Remove(Kernel.IsDeletedName);
                }
                kernel.Objects.Add(created);
                result.Add(created);
            }
            return result;
        }
    }
}
