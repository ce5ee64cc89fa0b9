/*
 * Lazily splits a sequence into consecutive lists of batchSize items; the last list may be
 * shorter.
 */
using System;
using System.Collections.Generic;

namespace QuaroRen.Monads
{
	public static class LinqExtensions
	{
		public static IEnumerable<IList<T>> BatchBy<T>(this IEnumerable<T> items, Int32 batchSize)
		{
			var batch = new List<T>(batchSize);
			foreach (var item in items)
			{
				// A new list starts only when a further item arrives, so no empty trailing batch
				// is produced; for example, 5 items in batches of 2 give [a,b], [c,d], [e].
				if (batch.Count >= batchSize)
				{
					yield return batch;
					batch = new List<T>(batchSize);
				}
				batch.Add(item);
			}
			if (batch.Count > 0)
			{
				yield return batch;
			}
		}
	}
}
