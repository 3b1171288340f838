// Stand-in for torneTec.Common.Foundation: the three-valued Bool3, Pair, Triple and the IForest interface.
using System.Collections.Generic;

namespace torneTec.Common.Foundation.FundamentalTypes
{
    public struct Bool3
    {
        private readonly int value;

        private Bool3(int value) { this.value = value; }

        public static Bool3 True => new Bool3(1);
        public static Bool3 False => new Bool3(-1);

        public bool IsTrue => value > 0;
    }

    public class Pair<T1, T2>
    {
        public Pair(T1 first, T2 second) { First = first; Second = second; }
        public T1 First { get; }
        public T2 Second { get; }
    }

    public class Triple<T1, T2, T3>
    {
        public Triple(T1 first, T2 second, T3 third) { First = first; Second = second; Third = third; }
        public T1 First { get; }
        public T2 Second { get; }
        public T3 Third { get; }
    }
}

namespace torneTec.Common.Foundation.BasicDataStructureInterfaces
{
    public interface IForest<T>
    {
        IEnumerable<T> Children(T parent);
    }
}
