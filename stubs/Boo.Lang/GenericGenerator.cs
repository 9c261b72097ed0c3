// Stand-in for Boo.Lang.GenericGenerator<T> and GenericGeneratorEnumerator<T>: the bases of Boo's compiled generators; they run for real.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Boo.Lang
{
    [Serializable]
    public abstract class GenericGenerator<T> : IEnumerable<T>
    {
        public abstract IEnumerator<T> GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            return "generator(" + typeof(T).FullName + ")";
        }
    }

    [Serializable]
    public abstract class GenericGeneratorEnumerator<T> : IEnumerator<T>, IEnumerator
    {
        protected T _current;
        // 0 before the first MoveNext; the generated MoveNext switches on it.
        protected int _state;

        public T Current
        {
            get { return _current; }
        }

        object IEnumerator.Current
        {
            get { return _current; }
        }

        public abstract bool MoveNext();

        public virtual void Reset()
        {
            throw new NotSupportedException();
        }

        public virtual void Dispose()
        {
        }

        // Records the state to resume at and the value handed out; true means "a value was yielded".
        protected bool Yield(int state, T value)
        {
            _state = state;
            _current = value;
            return true;
        }

        protected bool YieldDefault(int state)
        {
            _state = state;
            _current = default(T);
            return true;
        }
    }
}
