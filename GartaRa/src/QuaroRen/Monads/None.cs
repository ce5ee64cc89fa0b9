/*
 * Empty case of Maybe: Bind skips the transform and returns the shared None of the result type,
 * MatchWith runs only the none branch, and HasValue is false.
 */
using System;

namespace QuaroRen.Monads
{
    internal class None<TElement> : Maybe<TElement>
    {
        /// <summary>
        /// One instance per element type, handed out by Maybe.None&lt;T&gt;.
        /// </summary>
        public static readonly Maybe<TElement> Instance = new None<TElement>();

        public Maybe<TResult> Bind<TResult>(Func<TElement, Maybe<TResult>> transform)
        {
            return None<TResult>.Instance;
        }

        public TResult MatchWith<TResult>(Func<TElement, TResult> some, Func<TResult> none)
        {
            return none();
        }

        public bool HasValue
        {
            get { return false; }
        }
    }
}
