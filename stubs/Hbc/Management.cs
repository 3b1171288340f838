// Stand-in for TorneTec.Hbc.Data.Management: the attributes by which the host finds a plug-in's property sets, generators and relations, and the initialization info it hands them.
using System;

namespace TorneTec.Hbc.Data.Management
{
    public interface IInitializationInfo
    {
        Access Access { get; }
        Access BaseAccess { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PropertySetAttribute : Attribute
    {
        public PropertySetAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class DataAccessorProviderAttribute : Attribute
    {
        public DataAccessorProviderAttribute() { }
        public DataAccessorProviderAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class GeneratorAttribute : Attribute
    {
        public GeneratorAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class GeneratorProviderAttribute : Attribute
    {
        public GeneratorProviderAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RelationAccessorAttribute : Attribute
    {
        public RelationAccessorAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RelationAccessorProviderAttribute : Attribute
    {
        public RelationAccessorProviderAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}
