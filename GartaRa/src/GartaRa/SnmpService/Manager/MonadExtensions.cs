/*
 * Applies a Maybe-returning transform to each element of a sequence wrapped in a Maybe. Elements
 * whose result has no value are dropped, and an outer None stays None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaroRen.Monads;

namespace GartaRa.SnmpService.Manager
{
    public static class MonadExtensions
    {
        /// <summary>
        /// This overload is lazy: the transform runs only when the result is enumerated, and each
        /// time it is.
        /// </summary>
        public static Maybe<IEnumerable<TResult>> BindElement<TElement, TResult>(this Maybe<IEnumerable<TElement>> maybeIterator, Func<TElement, Maybe<TResult>> transform)
        {
            return maybeIterator.Select(itr => itr.Select(transform).Where(x => x.HasValue).Select(x => Maybe.Resolve(x, default(TResult))));
        }

        public static Maybe<IList<TResult>> BindElement<TElement, TResult>(this Maybe<IList<TElement>> maybeList, Func<TElement, Maybe<TResult>> transform)
        {
            // ToList runs the transform once, at the point where the outer Maybe has a value.
            return maybeList.Select(list => (IList<TResult>)list.Select(transform).Where(x => x.HasValue).Select(x => Maybe.Resolve(x, default(TResult))).ToList());
        }
    }
}
