// Stand-in for the data-management host (TorneTec.Hbc): it loads plug-in assemblies by their attributes, the way the real host does,
// and shows the kernel (BaseAccess) and the kernel plus the loaded plug-ins (Access). A data accessor of the management access answers per
// object through the provider of that object's property set, else through the kernel attribute; a relation or generator name answers through
// the plug-in that provides it, else through the kernel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorneTec.Hbc.Data.Management;

namespace TorneTec.Hbc.Data
{
    public class Host : IInitializationInfo
    {
        private readonly Kernel kernel = new Kernel();
        private readonly ManagementAspect management;

        /// <summary>Makes the host with an empty store and the host's own plug-ins (torneTec.Stubs) loaded.</summary>
        public Host()
        {
            management = new ManagementAspect(this, kernel);
            BaseAccess = new Access(kernel);
            Access = new Access(management);
            Load(typeof(Host).Assembly);
        }

        public Access Access { get; }
        public Access BaseAccess { get; }

        /// <summary>Registers every property set, generator and relation accessor that the assembly declares by attributes.</summary>
        public void Load(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes())
            {
                foreach (var propertySet in type.GetCustomAttributes<PropertySetAttribute>())
                {
                    management.PropertySets[propertySet.Name] = new PropertySet(this, type);
                }
                foreach (var generator in type.GetCustomAttributes<GeneratorAttribute>())
                {
                    var provider = ProviderOf<GeneratorProviderAttribute>(type, generator.Name, a => a.Name);
                    management.Generators[generator.Name] = provider != null
                        ? args => provider.Invoke(null, new object[] { this, args })
                        : args => Activator.CreateInstance(type, this);
                }
                foreach (var relation in type.GetCustomAttributes<RelationAccessorAttribute>())
                {
                    var provider = ProviderOf<RelationAccessorProviderAttribute>(type, relation.Name, a => a.Name);
                    if (provider != null)
                    {
                        management.Relations[relation.Name] = args => (IRelationAccessor)provider.Invoke(null, new object[] { this, args });
                    }
                }
            }
        }

        private static MethodInfo ProviderOf<TAttribute>(Type type, string name, Func<TAttribute, string> nameOf) where TAttribute : Attribute
        {
            return type.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.GetCustomAttributes<TAttribute>().Any(a => nameOf(a) == name));
        }
    }

    internal class PropertySet
    {
        private readonly IInitializationInfo initInfo;
        private readonly Type type;
        private object instance;
        private readonly Dictionary<(string, Type), object> accessors = new Dictionary<(string, Type), object>();

        internal PropertySet(IInitializationInfo initInfo, Type type)
        {
            this.initInfo = initInfo;
            this.type = type;
        }

        /// <summary>The accessor that the [DataAccessorProvider] of this name and value type gives, or null.</summary>
        internal IDataAccessor<T> Accessor<T>(string name)
        {
            if (accessors.TryGetValue((name, typeof(T)), out object known))
            {
                return (IDataAccessor<T>)known;
            }
            var provider = type.GetMethods().FirstOrDefault(m => m.ReturnType == typeof(IDataAccessor<T>)
                && m.GetCustomAttributes<DataAccessorProviderAttribute>().Any(a => (a.Name ?? m.Name) == name));
            if (provider == null)
            {
                return null;
            }
            instance = instance ?? Activator.CreateInstance(type, initInfo);
            var accessor = (IDataAccessor<T>)provider.Invoke(instance, provider.GetParameters().Length == 0 ? new object[0] : new object[] { new ArrayList() });
            accessors[(name, typeof(T))] = accessor;
            return accessor;
        }
    }

    internal class ManagementAspect : IDataAspect
    {
        private readonly IInitializationInfo initInfo;
        private readonly Kernel kernel;
        internal readonly Dictionary<string, PropertySet> PropertySets = new Dictionary<string, PropertySet>();
        internal readonly Dictionary<string, Func<IList, object>> Generators = new Dictionary<string, Func<IList, object>>();
        internal readonly Dictionary<string, Func<IList, IRelationAccessor>> Relations = new Dictionary<string, Func<IList, IRelationAccessor>>();

        internal ManagementAspect(IInitializationInfo initInfo, Kernel kernel)
        {
            this.initInfo = initInfo;
            this.kernel = kernel;
        }

        public IDataAccessor<T> GetDataAccessor<T>(string name, params object[] args)
        {
            if (name == "EntityTypeName" && typeof(T) == typeof(string))
            {
                return (IDataAccessor<T>)(object)new EntityTypeNameAccessor();
            }
            return new ManagedAttribute<T>(this, name, kernel.GetDataAccessor<T>(name));
        }

        public IRelationAccessor GetRelationAccessor(string name, params object[] args)
        {
            return Relations.TryGetValue(name, out var provider) ? provider(new ArrayList(args)) : kernel.GetRelationAccessor(name);
        }

        public IGenerator<T> GetGenerator<T>(string name, params object[] args)
        {
            return Generators.TryGetValue(name, out var provider) ? (IGenerator<T>)provider(new ArrayList(args)) : kernel.GetGenerator<T>(name);
        }

        internal IDataAccessor<T> AccessorFor<T>(IObjectBase iObject, string name)
        {
            string entityType = Kernel.EntityTypeOf(iObject);
            return entityType != null && PropertySets.TryGetValue(entityType, out var propertySet) ? propertySet.Accessor<T>(name) : null;
        }

        private class EntityTypeNameAccessor : IDataAccessor<string>
        {
            public string GetValue(IObjectBase iObject) => Kernel.EntityTypeOf(iObject);
            public IResult SetValue(IObjectBase iObject, string value) => Helpers.Misc.Result.Error;
        }
    }

    internal class ManagedAttribute<T> : IDataAccessor<T>
    {
        private readonly ManagementAspect management;
        private readonly string name;
        private readonly IDataAccessor<T> kernelAttribute;

        internal ManagedAttribute(ManagementAspect management, string name, IDataAccessor<T> kernelAttribute)
        {
            this.management = management;
            this.name = name;
            this.kernelAttribute = kernelAttribute;
        }

        public T GetValue(IObjectBase iObject) => (management.AccessorFor<T>(iObject, name) ?? kernelAttribute).GetValue(iObject);

        public IResult SetValue(IObjectBase iObject, T value) => (management.AccessorFor<T>(iObject, name) ?? kernelAttribute).SetValue(iObject, value);
    }
}
