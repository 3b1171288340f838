// Stand-in for torneTec.EIF.Action (the action language): the function processors that answer reads and writes of names.
using System;
using System.Collections.Generic;

namespace torneTec.EIF.Action
{
    using Container = torneTec.EIF.Container.Container;

    public delegate bool ReadFunction(IFunctionProcessor iFunctionProcessor, IList<ValueType> Parameter, out ValueType Value, Container Flags);

    public delegate bool WriteFunction(IFunctionProcessor iFunctionProcessor, IList<ValueType> Parameter, ValueType Value, Container Flags);

    // CanRead/CanWrite: does this processor know the name. Read/Write return false when the call failed
    // (e.g. wrong parameter count); a read of an unknown name gives Invalid and returns true, a write of an unknown name returns false.
    public interface IFunctionProcessor
    {
        bool CanRead(string name);

        bool CanWrite(string name);

        bool Read(string name, IList<ValueType> parameters, out ValueType value, Container flags);

        bool Write(string name, IList<ValueType> parameters, ValueType value, Container flags);
    }

    public abstract class FunctionProcessorBase : IFunctionProcessor
    {
        private readonly Dictionary<string, ReadFunction> readFunctions = new Dictionary<string, ReadFunction>();
        private readonly Dictionary<string, WriteFunction> writeFunctions = new Dictionary<string, WriteFunction>();

        protected FunctionProcessorBase()
        {
        }

        protected void RegisterReadFunction(string name, ReadFunction function)
        {
            readFunctions[name] = function;
        }

        protected void RegisterWriteFunction(string name, WriteFunction function)
        {
            writeFunctions[name] = function;
        }

        public virtual bool CanRead(string name) => readFunctions.ContainsKey(name);

        public virtual bool CanWrite(string name) => writeFunctions.ContainsKey(name);

        public virtual bool Read(string name, IList<ValueType> parameters, out ValueType value, Container flags)
        {
            value = ValueType.Invalid;
            if (!readFunctions.TryGetValue(name, out ReadFunction function))
            {
                return true;
            }
            bool ok = function(this, parameters, out value, flags);
            value = value ?? ValueType.Invalid;
            return ok;
        }

        public virtual bool Write(string name, IList<ValueType> parameters, ValueType value, Container flags)
        {
            if (!writeFunctions.TryGetValue(name, out WriteFunction function))
            {
                return false;
            }
            return function(this, parameters, value ?? ValueType.Invalid, flags);
        }
    }

    // Hands a read or write to the first processor that knows the name.
    public class FunctionProcessorConcatenate : IFunctionProcessor
    {
        private readonly IFunctionProcessor[] processors;

        public FunctionProcessorConcatenate(params IFunctionProcessor[] processors)
        {
            this.processors = processors ?? new IFunctionProcessor[0];
        }

        public bool CanRead(string name) => Array.Exists(processors, p => p != null && p.CanRead(name));

        public bool CanWrite(string name) => Array.Exists(processors, p => p != null && p.CanWrite(name));

        public bool Read(string name, IList<ValueType> parameters, out ValueType value, Container flags)
        {
            IFunctionProcessor processor = Array.Find(processors, p => p != null && p.CanRead(name));
            if (processor == null)
            {
                value = ValueType.Invalid;
                return true;
            }
            return processor.Read(name, parameters, out value, flags);
        }

        public bool Write(string name, IList<ValueType> parameters, ValueType value, Container flags)
        {
            IFunctionProcessor processor = Array.Find(processors, p => p != null && p.CanWrite(name));
            return processor != null && processor.Write(name, parameters, value, flags);
        }
    }

    // Pure standard functions: min(a, b), max(a, b). An invalid argument gives an invalid result.
    public class FunctionProcessorStandard : FunctionProcessorBase
    {
        public FunctionProcessorStandard()
        {
            RegisterReadFunction("min", (IFunctionProcessor p, IList<ValueType> a, out ValueType v, Container f) => Pick(a, out v, true));
            RegisterReadFunction("max", (IFunctionProcessor p, IList<ValueType> a, out ValueType v, Container f) => Pick(a, out v, false));
        }

        private static bool Pick(IList<ValueType> args, out ValueType value, bool min)
        {
            value = ValueType.Invalid;
            if (args == null || args.Count != 2)
            {
                return false;
            }
            if ((bool)args[0] && (bool)args[1])
            {
                value = (((ulong)args[0] <= (ulong)args[1]) == min) ? args[0] : args[1];
            }
            return true;
        }
    }

    // Plain variables without parameters. Any write creates or overwrites the variable (stored as T, or Invalid).
    // answerUnknown = true: reads of names it does not hold are answered with Invalid (it claims every name, so put it last);
    // answerUnknown = false: such names are reported unknown, so a processor behind it may answer them.
    public class FunctionProcessorValueContainer<T> : IFunctionProcessor where T : ValueType
    {
        private readonly Dictionary<string, ValueType> values = new Dictionary<string, ValueType>();
        private readonly bool answerUnknown;

        public FunctionProcessorValueContainer() : this(false)
        {
        }

        public FunctionProcessorValueContainer(bool answerUnknown)
        {
            this.answerUnknown = answerUnknown;
        }

        public bool CanRead(string name) => answerUnknown || values.ContainsKey(name);

        public bool CanWrite(string name) => true;

        public bool Read(string name, IList<ValueType> parameters, out ValueType value, Container flags)
        {
            if (!values.TryGetValue(name, out value))
            {
                value = ValueType.Invalid;
            }
            return parameters == null || parameters.Count == 0;
        }

        public bool Write(string name, IList<ValueType> parameters, ValueType value, Container flags)
        {
            if (parameters != null && parameters.Count != 0)
            {
                return false;
            }
            values[name] = (bool)value ? ValueType.New<T>((ulong)value) : ValueType.Invalid;
            return true;
        }
    }
}
