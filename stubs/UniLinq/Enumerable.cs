// Stand-in for UniLinq's Enumerable (Unity's LINQ port): each method hands on to System.Linq.Enumerable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using L = System.Linq.Enumerable;

namespace UniLinq
{
	/// <summary>
	/// Only part of UniLinq's Enumerable is here: overloads such as Count or First with a
	/// predicate, and Max, Min or Average, are absent, while UniLinq, a full LINQ port, has them.
	/// </summary>
	public static class Enumerable
	{
		public static IEnumerable<TSource> Where<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) { return L.Where(source, predicate); }
		public static IEnumerable<TResult> Select<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector) { return L.Select(source, selector); }
		public static IEnumerable<TResult> Select<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, int, TResult> selector) { return L.Select(source, selector); }
		public static IEnumerable<TResult> SelectMany<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TResult>> selector) { return L.SelectMany(source, selector); }
		public static TSource[] ToArray<TSource>(this IEnumerable<TSource> source) { return L.ToArray(source); }
		public static List<TSource> ToList<TSource>(this IEnumerable<TSource> source) { return L.ToList(source); }
		public static Dictionary<TKey, TSource> ToDictionary<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) { return L.ToDictionary(source, keySelector); }
		public static Dictionary<TKey, TElement> ToDictionary<TSource, TKey, TElement>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector) { return L.ToDictionary(source, keySelector, elementSelector); }
		public static int Count<TSource>(this IEnumerable<TSource> source) { return L.Count(source); }
		public static IEnumerable<TSource> Take<TSource>(this IEnumerable<TSource> source, int count) { return L.Take(source, count); }
		public static IEnumerable<TSource> Skip<TSource>(this IEnumerable<TSource> source, int count) { return L.Skip(source, count); }
		public static bool Contains<TSource>(this IEnumerable<TSource> source, TSource value) { return L.Contains(source, value); }
		public static IEnumerable<int> Range(int start, int count) { return L.Range(start, count); }
		public static bool All<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) { return L.All(source, predicate); }
		public static bool Any<TSource>(this IEnumerable<TSource> source) { return L.Any(source); }
		public static bool Any<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) { return L.Any(source, predicate); }
		public static int Sum(this IEnumerable<int> source) { return L.Sum(source); }
		public static int Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, int> selector) { return L.Sum(source, selector); }
		public static float Sum<TSource>(this IEnumerable<TSource> source, Func<TSource, float> selector) { return L.Sum(source, selector); }
		public static TSource First<TSource>(this IEnumerable<TSource> source) { return L.First(source); }
		public static TSource FirstOrDefault<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) { return L.FirstOrDefault(source, predicate); }
		public static TSource Last<TSource>(this IEnumerable<TSource> source) { return L.Last(source); }
		public static TSource ElementAt<TSource>(this IEnumerable<TSource> source, int index) { return L.ElementAt(source, index); }
		/// <summary>
		/// OrderBy, OrderByDescending and GroupBy hand back System.Linq's IOrderedEnumerable and
		/// IGrouping, whereas UniLinq declares these interfaces in its own namespace.
		/// </summary>
		public static IOrderedEnumerable<TSource> OrderBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) { return L.OrderBy(source, keySelector); }
		public static IOrderedEnumerable<TSource> OrderByDescending<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) { return L.OrderByDescending(source, keySelector); }
		public static IEnumerable<TSource> Distinct<TSource>(this IEnumerable<TSource> source) { return L.Distinct(source); }
		public static IEnumerable<TSource> Concat<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second) { return L.Concat(first, second); }
		public static IEnumerable<TSource> Union<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second) { return L.Union(first, second); }
		public static IEnumerable<TSource> Intersect<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second) { return L.Intersect(first, second); }
		public static IEnumerable<TSource> Except<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second) { return L.Except(first, second); }
		public static IEnumerable<TResult> Zip<TFirst, TSecond, TResult>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second, Func<TFirst, TSecond, TResult> resultSelector) { return L.Zip(first, second, resultSelector); }
		public static IEnumerable<TResult> OfType<TResult>(this IEnumerable source) { return L.OfType<TResult>(source); }
		public static IEnumerable<TResult> Cast<TResult>(this IEnumerable source) { return L.Cast<TResult>(source); }
		public static IEnumerable<System.Linq.IGrouping<TKey, TSource>> GroupBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) { return L.GroupBy(source, keySelector); }
		public static IEnumerable<TSource> AsEnumerable<TSource>(this IEnumerable<TSource> source) { return L.AsEnumerable(source); }
		public static IEnumerable<TSource> Reverse<TSource>(this IEnumerable<TSource> source) { return L.Reverse(source); }
	}
}
