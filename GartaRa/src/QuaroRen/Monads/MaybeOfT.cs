/*
 * Optional-value contract: Bind chains transforms, and MatchWith picks the some or the none
 * branch.
 */
using System;

namespace QuaroRen.Monads
{
	public interface Maybe<TElement>
	{
		Maybe<TResult> Bind<TResult>(Func<TElement, Maybe<TResult>> transform);

		TResult MatchWith<TResult>(Func<TElement, TResult> some, Func<TResult> none);

		bool HasValue { get; }
	}
}
