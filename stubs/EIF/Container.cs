// Stand-in for torneTec.EIF.Container: a named bag of typed entries (handles and flag sets) that the plug-in passes around.
using System;
using System.Collections.Generic;

namespace torneTec.EIF.Container
{
    public class Container
    {
        private readonly Dictionary<(string, Type), object> entries = new Dictionary<(string, Type), object>();

        private readonly string name;
        private readonly string description;

        public Container(string name, string description)
        {
            this.name = name;
            this.description = description;
        }

        public void Add(Type type, object value) => Add(null, type, value);

        public void Add(string name, Type type, object value) => entries[(name, type)] = value;

        public T Get<T>() => Get<T>(null);

        /// <summary>The entry stored under this name and type, else one under this name that is a T, else default.</summary>
        public T Get<T>(string name)
        {
            if (entries.TryGetValue((name, typeof(T)), out object value) && value is T exact)
            {
                return exact;
            }
            foreach (var entry in entries)
            {
                if (entry.Key.Item1 == name && entry.Value is T match)
                {
                    return match;
                }
            }
            return default(T);
        }

        public Container Clone()
        {
            var clone = new Container(name, description);
            foreach (var entry in entries)
            {
                clone.entries[entry.Key] = entry.Value;
            }
            return clone;
        }
    }
}
