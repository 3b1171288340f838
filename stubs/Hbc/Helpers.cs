// Stand-in for the host's helper classes (TorneTec.Hbc.Data.Helpers.*): the generator base, the data accessor kinds, the decorator and
// combined relation accessors, the settable and value type functions, and the Result values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;
using torneTec.Common.Foundation.FundamentalTypes;
using TorneTec.Hbc.Data.Helpers.Function;
using TorneTec.Hbc.Data.Helpers.Misc;

namespace TorneTec.Hbc.Data.Helpers.Misc
{
    public class Result : IResult
    {
        private readonly string name;

        private Result(string name) { this.name = name; }

        public static IResult Success { get; } = new Result("Success");
        public static IResult Error { get; } = new Result("Error");

        public override string ToString() => name;
    }
}

namespace TorneTec.Hbc.Data.Helpers.Function
{
    public static class SettableFunctions
    {
        public static Func<IObjectBase, bool> ReadOnly { get; } = iObject => false;
    }

    public class ValueTypeFunctions<T>
    {
        public static ValueTypeFunctions<T> Instance { get; } = new ValueTypeFunctions<T>();
    }
}

namespace TorneTec.Hbc.Data.Helpers.Generator
{
    public abstract class GeneratorBase<T> : IGenerator<T>
    {
        public abstract IEnumerable<T> GenerateMultiple1(int count, IList args);

        public T Generate(params object[] args)
        {
            var generated = GenerateMultiple(1, args);
            return generated == null ? default(T) : generated.FirstOrDefault();
        }

        public IEnumerable<T> GenerateMultiple(int count, params object[] args) => GenerateMultiple1(count, new List<object>(args));
    }
}

namespace TorneTec.Hbc.Data.Helpers.DataAccessor
{
    public abstract class SettableDataAccessor<T> : IDataAccessor<T>
    {
        public Func<IObjectBase, bool> SettableFunction { get; set; }

        public abstract T GetValue(IObjectBase iObject);

        public IResult SetValue(IObjectBase iObject, T value)
        {
            return SettableFunction != null && !SettableFunction(iObject) ? Result.Error : Set(iObject, value);
        }

        protected abstract IResult Set(IObjectBase iObject, T value);
    }

    public class SimpleDataAccessor<T> : SettableDataAccessor<T>
    {
        private Func<IObjectBase, T> getter;
        private Func<Pair<IObjectBase, T>, IResult> setter;

        public ValueTypeFunctions<T> ValueTypeFunction { get; set; }

        public void SetGetterFunction(Func<IObjectBase, T> getter) { this.getter = getter; }

        public void SetSetterFunction(Func<Pair<IObjectBase, T>, IResult> setter) { this.setter = setter; }

        public override T GetValue(IObjectBase iObject) => getter == null ? default(T) : getter(iObject);

        protected override IResult Set(IObjectBase iObject, T value) => setter == null ? Result.Error : setter(new Pair<IObjectBase, T>(iObject, value));
    }

    public class SimpleDecoratorDataAccessor<T> : SettableDataAccessor<T>
    {
        private readonly IDataAccessor<T> decorated;
        private Func<IObjectBase, T> getter;

        public SimpleDecoratorDataAccessor(IDataAccessor<T> decorated) { this.decorated = decorated; }

        public void SetGetterFunction(Func<IObjectBase, T> getter) { this.getter = getter; }

        public override T GetValue(IObjectBase iObject) => getter == null ? decorated.GetValue(iObject) : getter(iObject);

        protected override IResult Set(IObjectBase iObject, T value) => decorated.SetValue(iObject, value);
    }

    public class RedirectionDataAccessor<T> : SettableDataAccessor<T>
    {
        private readonly IDataAccessor<T> target;
        private readonly Func<IObjectBase, IObjectBase> redirection;

        public RedirectionDataAccessor(IDataAccessor<T> target, Func<IObjectBase, IObjectBase> redirection)
        {
            this.target = target;
            this.redirection = redirection;
        }

        public override T GetValue(IObjectBase iObject)
        {
            var redirected = redirection(iObject);
            return redirected == null ? default(T) : target.GetValue(redirected);
        }

        protected override IResult Set(IObjectBase iObject, T value)
        {
            var redirected = redirection(iObject);
            return redirected == null ? Result.Error : target.SetValue(redirected, value);
        }
    }

    public class DecoratorDataAccessor<T> : IDataAccessor<T>
    {
        private readonly IDataAccessor<T> decorated;

        public DecoratorDataAccessor(IDataAccessor<T> decorated) { this.decorated = decorated; }

        public T GetValue(IObjectBase iObject) => decorated.GetValue(iObject);

        public IResult SetValue(IObjectBase iObject, T value) => decorated.SetValue(iObject, value);
    }

    public class FunctorBasedDataAccessor<T> : IDataAccessor<T>
    {
        private readonly Func<IObjectBase, T> getter;
        private readonly Func<IObjectBase, T, IResult> setter;

        public FunctorBasedDataAccessor(Func<IObjectBase, T> getter, Func<IObjectBase, T, IResult> setter)
        {
            this.getter = getter;
            this.setter = setter;
        }

        public T GetValue(IObjectBase iObject) => getter(iObject);

        public IResult SetValue(IObjectBase iObject, T value) => setter == null ? Result.Error : setter(iObject, value);
    }

    /// <summary>IsDeleted that, when set, first deletes (through the client accessor) every child that PreDelete gives.</summary>
    public class DeletePropagationDataAccessor : IDataAccessor<bool>
    {
        private readonly IDataAccessor<Bool3> isDeleted;
        private readonly IDataAccessor<bool> clientIsDeleted;

        public DeletePropagationDataAccessor(IDataAccessor<Bool3> isDeleted, IDataAccessor<bool> clientIsDeleted)
        {
            this.isDeleted = isDeleted;
            this.clientIsDeleted = clientIsDeleted;
        }

        public IForest<IObjectBase> PreDelete { get; set; }

        public bool GetValue(IObjectBase iObject) => isDeleted.GetValue(iObject).IsTrue;

        public IResult SetValue(IObjectBase iObject, bool value)
        {
            if (value && PreDelete != null)
            {
                foreach (var child in PreDelete.Children(iObject).ToList())
                {
                    clientIsDeleted.SetValue(child, true);
                }
            }
            return isDeleted.SetValue(iObject, value ? Bool3.True : Bool3.False);
        }
    }
}

namespace TorneTec.Hbc.Data.Helpers.RelationAccessor
{
    public abstract class DecoratorRelationAccessor : IRelationAccessor
    {
        protected DecoratorRelationAccessor() { }

        public IRelationAccessor Decorated { get; protected set; }

        public virtual IEnumerable<IObjectBase> TopNodes => Decorated.TopNodes;
        public virtual IRelationAccessor InverseRelation => Decorated.InverseRelation;
        public virtual IEnumerable<IObjectBase> Children(IObjectBase parent) => Decorated.Children(parent);
        public virtual IResult CanAdd(IEnumerable<IObjectBase> children, IObjectBase parent, IObjectBase follower) => Decorated.CanAdd(children, parent, follower);
        public virtual IResult Add(IEnumerable<IObjectBase> children, IObjectBase parent, IObjectBase follower) => Decorated.Add(children, parent, follower);
        public virtual IResult Set(IObjectBase parent, IEnumerable<IObjectBase> children) => Decorated.Set(parent, children);
        public virtual IResult Remove(IObjectBase child, IObjectBase parent) => Decorated.Remove(child, parent);
        public virtual IResult Clear(IObjectBase parent) => Decorated.Clear(parent);
    }

    /// <summary>A forest whose children are those of every relation given, in turn.</summary>
    public class CombinedRelationAccessor : IForest<IObjectBase>
    {
        private readonly IRelationAccessor[] relations;

        public CombinedRelationAccessor(params IRelationAccessor[] relations) { this.relations = relations; }

        public IEnumerable<IObjectBase> Children(IObjectBase parent) => relations.SelectMany(relation => relation.Children(parent)).ToList();
    }
}
