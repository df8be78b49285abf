/*
 * Moves an item to the front or back of a list by removing its first occurrence and reinserting
 * it; an item not in the list is still inserted.
 */
using System.Collections.Generic;

namespace Evrofen
{
    public static class ListExt
	{
		public static void MoveItemToTop<T>(this List<T> list, T item)
		{
			var temp = item;
			list.Remove(item);
			list.Insert(0, temp);
		}

		public static void MoveItemToBottom<T>(this List<T> list, T item)
		{
			var temp = item;
			list.Remove(item);
			list.Add(temp);
		}
	}
}
