// Stand-in for the host's data API (TorneTec.Hbc.Data): the object, accessor, relation and generator interfaces and the Access object through which the plug-in reaches the host.
using System.Collections.Generic;

namespace TorneTec.Hbc.Data
{
    public interface IObjectBase
    {
    }

    public interface IResult
    {
    }

    public interface IDataMapper<TKey, TValue>
    {
        TValue GetValue(TKey key);
    }

    public interface IDataAccessor<T> : IDataMapper<IObjectBase, T>
    {
        IResult SetValue(IObjectBase iObject, T value);
    }

    public interface IRelationAccessor
    {
        IEnumerable<IObjectBase> TopNodes { get; }
        IRelationAccessor InverseRelation { get; }
        IEnumerable<IObjectBase> Children(IObjectBase parent);
        IResult CanAdd(IEnumerable<IObjectBase> children, IObjectBase parent, IObjectBase follower);
        IResult Add(IEnumerable<IObjectBase> children, IObjectBase parent, IObjectBase follower);
        IResult Set(IObjectBase parent, IEnumerable<IObjectBase> children);
        IResult Remove(IObjectBase child, IObjectBase parent);
        IResult Clear(IObjectBase parent);

        IResult Add(IObjectBase child, IObjectBase parent) => Add(new[] { child }, parent, null);
        IResult Add(IObjectBase child, IObjectBase parent, IObjectBase follower) => Add(new[] { child }, parent, follower);
        IResult Add(IEnumerable<IObjectBase> children, IObjectBase parent) => Add(children, parent, null);
    }

    public interface IGenerator<T>
    {
        T Generate(params object[] args);
        IEnumerable<T> GenerateMultiple(int count, params object[] args);
    }

    public interface IDataAspect
    {
        IDataAccessor<T> GetDataAccessor<T>(string name, params object[] args);
        IRelationAccessor GetRelationAccessor(string name, params object[] args);
        IGenerator<T> GetGenerator<T>(string name, params object[] args);
    }

    public class Access
    {
        public Access(IDataAspect dataAspect)
        {
            DataAspect = dataAspect;
        }

        public IDataAspect DataAspect { get; }
    }
}
