// Stand-in for UniLinq (LINQ for Unity's AOT targets): the operators the scripts use, handed on to System.Linq.
using System;
using System.Collections.Generic;
using L = System.Linq.Enumerable;

namespace UniLinq
{
	public static class Enumerable
	{
		public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.Where(source, predicate); }
		public static IEnumerable<R> Select<T, R>(this IEnumerable<T> source, Func<T, R> selector) { return L.Select(source, selector); }
		public static int Count<T>(this IEnumerable<T> source) { return L.Count(source); }
		public static int Count<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.Count(source, predicate); }
		public static T First<T>(this IEnumerable<T> source) { return L.First(source); }
		public static T First<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.First(source, predicate); }
		public static T FirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.FirstOrDefault(source, predicate); }
		public static bool Any<T>(this IEnumerable<T> source, Func<T, bool> predicate) { return L.Any(source, predicate); }
		public static IEnumerable<T> OrderBy<T, K>(this IEnumerable<T> source, Func<T, K> key) { return L.OrderBy(source, key); }
		public static IEnumerable<T> OrderByDescending<T, K>(this IEnumerable<T> source, Func<T, K> key) { return L.OrderByDescending(source, key); }
		public static T[] ToArray<T>(this IEnumerable<T> source) { return L.ToArray(source); }
		public static List<T> ToList<T>(this IEnumerable<T> source) { return L.ToList(source); }
	}
}
