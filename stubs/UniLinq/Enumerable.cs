// Stand-in for UniLinq (LINQ for Unity's AOT targets): the operators the scripts use, handed on to System.Linq.
using System;
using System.Collections.Generic;
using L = System.Linq.Enumerable;

namespace UniLinq
{
	public static class Enumerable
	{
		public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate)
		{
			return L.Where(source, predicate);
		}
		public static int Count<T>(this IEnumerable<T> source)
		{
			return L.Count(source);
		}
		public static T First<T>(this IEnumerable<T> source)
		{
			return L.First(source);
		}
		public static IEnumerable<T> OrderByDescending<T, K>(this IEnumerable<T> source, Func<T, K> key)
		{
			return L.OrderByDescending(source, key);
		}
		public static T[] ToArray<T>(this IEnumerable<T> source)
		{
			return L.ToArray(source);
		}
	}
}
