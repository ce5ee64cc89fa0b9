/*
 * Static helpers over Maybe<T>: factories for Some and None, MatchWith overloads that all reduce
 * to the two-function MatchWith, and Select and SelectMany, so LINQ query syntax can compose Maybe
 * values through Bind.
 */
using System;

namespace QuaroRen.Monads
{
	public static class Maybe
	{
		/// <summary>
		/// Always wraps, even a null item, so calling ToMaybe on null gives Some(null), not None.
		/// </summary>
		public static Maybe<T> ToMaybe<T>(this T item)
		{
			return Maybe.Some(item);
		}

		public static Maybe<T> None<T>()
		{
			// Returns a shared singleton per element type rather than a new object.
			return QuaroRen.Monads.None<T>.Instance;
		}

		public static Maybe<T> Some<T>(T source)
		{
			return new Some<T>(source);
		}

		public static TResult MatchWith<TElement, TResult>(this Maybe<TElement> maybe, Func<TElement, TResult> some, TResult none)
		{
			// Here the none value is computed up front by the caller, unlike in the Func overload.
			return maybe.MatchWith(some, () => none);
		}

        public static void MatchWith<TElement>(this Maybe<TElement> maybe, Action<TElement> some, Action none)
		{
			// The Action overloads adapt to the Func form by returning a throwaway object from
			// each branch.
			maybe.MatchWith(element =>
			{
                some(element);
				return new object();
			}, () =>
			{
				none();
				return new object();
			});
		}

        public static void MatchWith<TElement>(this Maybe<TElement> maybe, Action<TElement> some)
		{
			maybe.MatchWith(some, () => { });
		}

		public static TElement Resolve<TElement>(this Maybe<TElement> maybe, TElement @default)
		{
			// On None, Resolve(0) gives 0; on Some(5) it gives 5.
			return maybe.MatchWith(x => x, @default);
		}

		public static Maybe<TResult> Select<TSource, TResult>(this Maybe<TSource> maybe, Func<TSource, TResult> projection)
		{
			return maybe.Bind(x => projection(x).ToMaybe());
		}

		public static Maybe<V> SelectMany<T, U, V>(this Maybe<T> value, Func<T, Maybe<U>> func, Func<T, U, V> projection)
		{
			// Supports "from a in x from b in y select f(a, b)"; None at either step makes the
			// whole result None.
			return value.Bind(aval => func(aval).Bind(bval => projection(aval, bval).ToMaybe()));
		}
	}
}
