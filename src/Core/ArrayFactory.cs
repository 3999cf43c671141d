/*
 * Fills a new array of count slots, each with its own freshly constructed T.
 */
using System;

namespace Core
{
	internal static class ArrayFactory
	{
		internal static T[] CreateArray<T>(int count) where T : new()
		{
			T[] array = new T[count];
			for (int i = 0; i < count; i++)
			{
				array[i] = Activator.CreateInstance<T>();
			}
			return array;
		}
	}
}
