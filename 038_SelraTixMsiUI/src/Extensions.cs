using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SelraTix.Msi.UI
{
	public static class Extensions
	{
		/// <summary>
		/// Runs the action on the value and gives the value back, so it can be used inside an expression.
		/// </summary>
		public static T With<T>(this T value, Action<T> action)
		{
			action(value);
			return value;
		}

		public static T With<T>(this T value, Func<T, T> func)
		{
			return func(value);
		}

		public static void RemoveAll<T>(this ObservableCollection<T> collection, Func<T, bool> predicate)
		{
			for (int i = collection.Count - 1; i >= 0; i--)
			{
				if (predicate(collection[i]))
				{
					collection.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// The items are taken one at a time, so a filter over the collection sees the items already added.
		/// </summary>
		public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
		{
			foreach (T item in items)
			{
				collection.Add(item);
			}
		}
	}
}
