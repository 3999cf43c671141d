/*
 * Copies a list into a new list while holding a lock on the source list object.
 */
using System.Collections.Generic;

namespace Core
{
	internal static class CollectionHelper<T>
	{
		internal static List<T> Snapshot(List<T> source)
		{
			List<T> result;
			lock (source)
			{
				List<T> list = new List<T>();
				source.ForEach(delegate(T item)
				{
					list.Add(item);
				});
				result = list;
			}
			return result;
		}
	}
}
