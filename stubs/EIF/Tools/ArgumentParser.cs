// Stand-in for torneTec.EIF.Tools.ArgumentParser: matches a generator's or relation's argument list against its parameter sets.
using System;
using System.Collections;
using System.Collections.Generic;

namespace torneTec.EIF.Tools
{
    public static class ArgumentParser
    {
        /// <summary>Index of the first parameter set that the arguments fit, or -1.</summary>
        public static int CheckArgumentSchema(this IList args, Type[][] sets)
        {
            for (int set = 0; set < sets.Length; set++)
            {
                if (CheckArgumentSchema(args, sets[set]))
                {
                    return set;
                }
            }
            return -1;
        }

        /// <summary>Whether the arguments fit the schema: as many, each an instance of its type; null fits any reference type.</summary>
        public static bool CheckArgumentSchema(this IList args, IList<Type> schema)
        {
            if (args == null || schema == null || args.Count != schema.Count)
            {
                return false;
            }
            for (int i = 0; i < schema.Count; i++)
            {
                bool fits = args[i] == null ? !schema[i].IsValueType : schema[i].IsInstanceOfType(args[i]);
                if (!fits)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
