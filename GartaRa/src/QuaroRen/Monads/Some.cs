/*
 * Filled case of Maybe holding one value: Bind passes it to the transform, MatchWith runs only the
 * some branch, and HasValue is true. Equality and hashing follow the held value through the
 * default comparer, so two Some instances of the same element type holding equal values compare
 * equal.
 */
using System;
using System.Collections.Generic;

namespace QuaroRen.Monads
{
	internal class Some<TElement> : Maybe<TElement>
    {
        private readonly TElement _value;

        public Some(TElement value)
        {
           // There is no null check, so a Some can hold null.
           _value = value;
        }

        public Maybe<TResult> Bind<TResult>(Func<TElement, Maybe<TResult>> transform)
        {
            return transform(_value);
        }

        public TResult MatchWith<TResult>(Func<TElement, TResult> some, Func<TResult> none)
        {
            return some(_value);
        }

        public bool HasValue
        {
            get { return true; }
        }

        protected bool Equals(Some<TElement> other)
        {
            return EqualityComparer<TElement>.Default.Equals(_value, other._value);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The runtime types must match exactly, so a Some<int> never equals a Some<long> or
            // any None.
            if (obj.GetType() != GetType()) return false;
            return Equals((Some<TElement>) obj);
        }

        public override int GetHashCode()
        {
            // The default comparer gives 0 for a null value, so Some(null) hashes without
            // throwing.
            return EqualityComparer<TElement>.Default.GetHashCode(_value);
        }

        public override string ToString()
        {
            return string.Format("Some({0})", _value);
        }
    }
}
