using System;
using System.Collections.Generic;

namespace MoreLinq
{
  /// <summary>
  /// Single-pass helpers. Each enumerates source once and calls selector exactly once per element,
  /// so they work on sequences that can only be read once.
  /// </summary>
  internal static class MoreEnumerable
  {
    /// <summary>
    /// Returns the maximal element of the given sequence, based on
    /// the given projection.
    /// </summary>
    /// <typeparam name="TSource">The type of the elements of <paramref name="source"/>.</typeparam>
    /// <typeparam name="TKey">The type of the key returned by <paramref name="selector"/>.</typeparam>
    /// <param name="source">The source sequence.</param>
    /// <param name="selector">Selector function for the projection.</param>
    /// <remarks>
    /// If more than one element has a maximum projected value, the element returned is unspecified. Use
    /// the override with a comparer and/or its sibling <see cref="MinBy{TSource,TKey}(IEnumerable{TSource},Func{TSource,TKey})"/>
    /// to enact a stable selection.
    /// </remarks>
    /// <example>
    /// <code>
    /// var people = new[] { 
    ///                     new { Name = "Alpha", Score = 169 },
    ///                     new { Name = "Beta", Score = 223 }, 
    ///                     new { Name = "Gamma", Score = 223 } 
    ///                 };
    /// 
    /// var maximalScorer = people.MaxBy(p => p.Score);
    /// 
    /// maximalScorer.Dump();
    /// </code>
    /// <para>
    /// produces the following output:
    /// <code><![CDATA[
    /// { Name = Gamma, Score = 223 } // or
    /// { Name = Beta, Score = 223 }
    /// ]]></code>
    /// </para>
    /// </example>
    public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
    {
      // A null comparer is replaced by Comparer<TKey>.Default in the full overload.
      return MaxBy(source, selector, null);
    }

    /// <summary>
    /// Returns the maximal element of the given sequence, based on
    /// the given projection and the specified comparer for projected values.
    /// </summary>
    /// <typeparam name="TSource">The type of the elements of <paramref name="source"/>.</typeparam>
    /// <typeparam name="TKey">The type of the key returned by <paramref name="selector"/>.</typeparam>
    /// <param name="source">The source sequence.</param>
    /// <param name="selector">Selector function for the projection.</param>
    /// <param name="comparer">Comparer to use to compare projected values.</param>
    /// <remarks>
    /// If more than one element has a maximum projected value, the element returned is unspecified. Use
    /// the override without a comparer and/or its sibling <see cref="MinBy{TSource,TKey}(IEnumerable{TSource},Func{TSource,TKey},IComparer{TKey})"/>
    /// and/or its sibling to enact a stable selection.
    /// </remarks>
    /// <example>
    /// <code>
    /// var people = new[] { 
    ///                     new { Name = "Alpha", Score = 169 }, 
    ///                     new { Name = "Beta", Score = 223 }, 
    ///                     new { Name = "Gamma", Score = 223 },
    ///                     new { Name = "Delta", Score = 165 }
    ///                 };
    /// 
    /// var comparerMinDemoScore = people.MaxBy(p => p.Score, Comparer&lt;int&gt;.Create((x, y) => y.CompareTo(x));
    /// 
    /// comparerMinDemoScore.Dump();
    /// </code>
    /// <para>
    /// produces the following output:
    /// <code><![CDATA[
    /// { Name = Delta, Score = 165 }
    /// ]]></code>
    /// </para>
    /// </example>
    public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
    {
      // The argument checks run before GetEnumerator is called, so a null argument throws without
      // touching the sequence.
      if (source == null)
        throw new ArgumentNullException(nameof(source));
      if (selector == null)
        throw new ArgumentNullException(nameof(selector));

      // The default comparer uses IComparable<TKey> or IComparable. A key type with neither throws
      // ArgumentException on the first Compare.
      comparer = comparer ?? Comparer<TKey>.Default;

      // The using block disposes the enumerator even when selector or comparer throws partway
      // through.
      using (var sourceIterator = source.GetEnumerator())
      {
        // An empty sequence throws rather than returning default, for value and reference types
        // alike.
        if (!sourceIterator.MoveNext())
          throw new InvalidOperationException("Sequence contains no elements");

        var max = sourceIterator.Current;
        // The key is cached, so a sequence of 3 elements costs 3 selector calls and 2 comparisons.
        // A single element is returned without any comparison.
        var maxKey = selector(max);
        while (sourceIterator.MoveNext())
        {
          var candidate = sourceIterator.Current;
          var candidateProjected = selector(candidate);
          // The strict > keeps the earliest element among equal keys. For scores 169, 223, 223 the
          // first 223 (Beta) is kept.
          if (comparer.Compare(candidateProjected, maxKey) > 0)
          {
            max = candidate;
            maxKey = candidateProjected;
          }
        }
        return max;
      }
    }

    /// <summary>
    /// Returns the minimal element of the given sequence, based on
    /// the given projection.
    /// </summary>
    /// <typeparam name="TSource">The type of the elements of <paramref name="source"/>.</typeparam>
    /// <typeparam name="TKey">The type of the key returned by <paramref name="selector"/>.</typeparam>
    /// <param name="source">The source sequence.</param>
    /// <param name="selector">Selector function for the projection.</param>
    /// <remarks>
    /// If more than one element has a minimum projected value, the element returned is unspecified. Use
    /// the override with a comparer and/or its sibling <see cref="MaxBy{TSource,TKey}(IEnumerable{TSource},Func{TSource,TKey})"/>
    /// to enact a stable selection.
    /// </remarks>
    /// <example>
    /// <code>
    /// var people = new[] { 
    ///                     new { Name = "Alpha", Score = 169 }, 
    ///                     new { Name = "Beta", Score = 223 }, 
    ///                     new { Name = "Gamma", Score = 223 } 
    ///                 };
    /// 
    /// var minScorer = people.MinBy(p => p.Score);
    /// 
    /// minScorer.Dump();
    /// </code>
    /// <para>
    /// produces the following output:
    /// <code><![CDATA[
    /// { Name = Alpha, Score = 169 }
    /// ]]></code>
    /// </para>
    /// </example>
    public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
    {
      // A null comparer is replaced by Comparer<TKey>.Default in the full overload.
      return MinBy(source, selector, null);
    }

    /// <summary>
    /// Returns the minimal element of the given sequence, based on
    /// the given projection and the specified comparer for projected values.
    /// </summary>
    /// <typeparam name="TSource">The type of the elements of <paramref name="source"/>.</typeparam>
    /// <typeparam name="TKey">The type of the key returned by <paramref name="selector"/>.</typeparam>
    /// <param name="source">The source sequence.</param>
    /// <param name="selector">Selector function for the projection.</param>
    /// <param name="comparer">Comparer to use to compare projected values.</param>
    /// <remarks>
    /// If more than one element has a minimum projected value, the element returned is unspecified. Use
    /// the override without a comparer and/or its sibling <see cref="MaxBy{TSource,TKey}(IEnumerable{TSource},Func{TSource,TKey})"/>
    /// and/or its sibling to enact a stable selection.
    /// </remarks>
    /// <example>
    /// <code>
    /// var people = new[] { 
    ///                     new { Name = "Alpha", Score = 169 }, 
    ///                     new { Name = "Beta", Score = 223 }, 
    ///                     new { Name = "Gamma", Score = 223 },
    ///                     new { Name = "Delta", Score = 165 }
    ///                 };
    /// 
    /// var comparerMinDemoScore = people.MinBy(p => p.Score, Comparer&lt;int&gt;.Create((x, y) => y.CompareTo(x));
    /// 
    /// comparerMinDemoScore.Dump();
    /// </code>
    /// <para>
    /// produces the following output:
    /// <code><![CDATA[
    /// { Name = Beta, Score = 223 } // or
    /// { Name = Gamma, Score = 223 }
    /// ]]></code>
    /// </para>
    /// </example>
    public static TSource MinBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector, IComparer<TKey> comparer)
    {
      // The argument checks run before GetEnumerator is called, so a null argument throws without
      // touching the sequence.
      if (source == null)
        throw new ArgumentNullException(nameof(source));
      if (selector == null)
        throw new ArgumentNullException(nameof(selector));

      comparer = comparer ?? Comparer<TKey>.Default;

      // The using block disposes the enumerator even when selector or comparer throws partway
      // through.
      using (var sourceIterator = source.GetEnumerator())
      {
        // An empty sequence throws rather than returning default.
        if (!sourceIterator.MoveNext())
          throw new InvalidOperationException("Sequence contains no elements");

        var min = sourceIterator.Current;
        // The key is cached so selector runs exactly once per element.
        var minKey = selector(min);
        while (sourceIterator.MoveNext())
        {
          var candidate = sourceIterator.Current;
          var candidateProjected = selector(candidate);
          // The strict < keeps the earliest element among equal keys. With the reversed comparer
          // in the example, the tied 223s resolve to Beta, the first of them.
          if (comparer.Compare(candidateProjected, minKey) < 0)
          {
            min = candidate;
            minKey = candidateProjected;
          }
        }
        return min;
      }
    }
  }
}
