/*
 * Supplies LINQ-style extension methods in this namespace, some with their own signatures, such as
 * Where taking a Predicate. Most sequence operators are lazy iterators that pull from the source
 * only as they are enumerated. Range, Skip, Reverse, SelectMany, Take and Cast split into a public
 * method and a private iterator, so their argument checks run at the call rather than at first
 * enumeration. ToList, ToArray, Count, Any, All, Contains and ForEach consume the source
 * immediately. The debugger attributes make the debugger step over this code.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Alnotor.Core
{
  [System.Diagnostics.DebuggerStepThrough]
  [System.Diagnostics.DebuggerNonUserCode]
  public static class Enumerable
  {

    [System.Diagnostics.DebuggerStepThrough]
    public static IEnumerable<TSource> Where<TSource>(this IEnumerable<TSource> source, Predicate<TSource> predicate)
    {
      foreach (TSource element in source)
        if (predicate(element))
          yield return element;
    }

    [System.Diagnostics.DebuggerStepThrough]
    public static IEnumerable<TResult> Select<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
    {
      foreach (TSource element in source)
        yield return selector(element);
    }

    [System.Diagnostics.DebuggerStepThrough]
    public static List<TSource> ToList<TSource>(this IEnumerable<TSource> source)
    {
      return new List<TSource>(source);
    }

    [System.Diagnostics.DebuggerStepThrough]
    public static int Count<TSource>(this IEnumerable<TSource> source)
    {
      // Collections report their count directly; any other sequence is enumerated once to the end.
      ICollection<TSource> collection = source as ICollection<TSource>;
      if (collection != null)
        return collection.Count;
      int num = 0;
      using (IEnumerator<TSource> enumerator = source.GetEnumerator())
        while (enumerator.MoveNext())
          num++;
      return num;
    }

    [System.Diagnostics.DebuggerStepThrough]
    public static TSource FirstOrDefault<TSource>(this IEnumerable<TSource> source)
    {
      // An empty source gives default(TSource), which is null for references and 0 for numbers.
      using (IEnumerator<TSource> e = source.GetEnumerator())
        return e.MoveNext() ? e.Current : default(TSource);
    }

    public static TSource[] ToArray<TSource>(this IEnumerable<TSource> source) {
      return source.ToList().ToArray();
    }

    public static IEnumerable<TSource> Skip<TSource>(this IEnumerable<TSource> source, int count) {
      ThrowHelper.ArgumentNull.NotNull("source", source);
      return SkipIterator<TSource>(source, count);
    }

    private static IEnumerable<TSource> SkipIterator<TSource>(IEnumerable<TSource> source, int count)
    {
      using (IEnumerator<TSource> enumerator = source.GetEnumerator()) {
        // Skipping more elements than exist leaves count above zero, so nothing is yielded; a zero
        // or negative count yields every element.
        while (count > 0 && enumerator.MoveNext())
          count--;
        if (count <= 0) {
          while (enumerator.MoveNext())
            yield return enumerator.Current;
        }
      }
    }

    public static bool Any<TSource>(this IEnumerable<TSource> source) {
      ThrowHelper.ArgumentNull.NotNull("source", source);
      using (IEnumerator<TSource> e = source.GetEnumerator())
        if (e.MoveNext()) return true;
      return false;
    }

    public static bool Any<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) {
      ThrowHelper.ArgumentNull.NotNull("source", source);
      ThrowHelper.ArgumentNull.NotNull("predicate", predicate);
      foreach (TSource element in source)
        if (predicate(element)) return true;
      return false;
    }

    public static IEnumerable<int> Range(int start, int count)
    {
      // The end value is computed in long so that overflow is caught: Range(int.MaxValue, 2) gives
      // int.MaxValue + 1 and throws, while Range(5, 3) yields 5, 6, 7.
      long num = (long)start + (long)count - 1L;
      if (count < 0 || num > (long)int.MaxValue)
        throw new ArgumentOutOfRangeException("count");
      return RangeIterator(start, count);
    }

    private static IEnumerable<int> RangeIterator(int start, int count)
    {
      for (int i = 0; i < count; i++)
        yield return start + i;
    }

    public static IEnumerable<TResult> Cast<TResult>(this IEnumerable source)
    {
      // A source that already has the target element type is returned as it is, without
      // per-element casts.
      IEnumerable<TResult> item = source as IEnumerable<TResult>;
      if (item != null)
        return item;
      if (source == null)
        throw new ArgumentNullException("source");
      return CastIterator<TResult>(source);
    }

    private static IEnumerable<TResult> CastIterator<TResult>(IEnumerable source)
    {
      foreach (object obj in source)
        yield return (TResult)obj;
    }

    public static IEnumerable<TSource> Reverse<TSource>(this IEnumerable<TSource> source) {
      ThrowHelper.ArgumentNull.NotNull("source", source);
      return ReverseIterator<TSource>(source);
    }

    private static IEnumerable<TSource> ReverseIterator<TSource>(IEnumerable<TSource> source) {
      // The whole source is buffered at the first MoveNext, so Reverse cannot finish on an endless
      // sequence.
      Buffer<TSource> buffer = new Buffer<TSource>(source);
      for (int i = buffer.Count - 1; i >= 0; i--) yield return buffer.Items[i];
    }

    public static bool Contains<TSource>(this IEnumerable<TSource> source, TSource value)
    {
      ICollection<TSource> collection = source as ICollection<TSource>;
      if (collection != null) {
        // The collection's own Contains is used, so its equality rules apply, for example those of
        // a HashSet built with a custom comparer.
        return collection.Contains(value);
      }
      return source.Contains<TSource>(value, null);
    }

    public static bool Contains<TSource>(this IEnumerable<TSource> source, TSource value, IEqualityComparer<TSource> comparer) {
      if (comparer == null) {
        comparer = EqualityComparer<TSource>.Default;
      }
      if (source == null) {
        throw new ArgumentNullException("source");
      }
      foreach (TSource element in source) {
        if (comparer.Equals(element, value)) {
          return true;
        }
      }
      return false;
    }

    public static bool All<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate) {
      ThrowHelper.ArgumentNull.NotNull("source", source);
      ThrowHelper.ArgumentNull.NotNull("predicate", predicate);
      // Stops at the first failing element; an empty source gives true.
      foreach (TSource element in source) 
        if (!predicate(element)) return false;
      return true;
    }

    public static IEnumerable<TResult> SelectMany<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TResult>> selector) {
      ThrowHelper.ArgumentNull.NotNull("source", source);
      ThrowHelper.ArgumentNull.NotNull("selector", selector);
      return SelectManyIterator<TSource, TResult>(source, selector);
    }

    private static IEnumerable<TResult> SelectManyIterator<TSource, TResult>(IEnumerable<TSource> source, Func<TSource, IEnumerable<TResult>> selector) {
      foreach (TSource element in source) {
        foreach (TResult subElement in selector(element)) {
          yield return subElement;
        }
      }
    }

    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action) {
      ThrowHelper.ArgumentNull.NotNull("source", source);
      ThrowHelper.ArgumentNull.NotNull("action", action);

      // Arrays and lists use their own ForEach, other IList types are walked by index with Count
      // reread on each pass, and anything else falls back to foreach.
      T[] array = source as T[];

      if (array != null) {
        Array.ForEach(array, action);
        return;
      }

      List<T> list = source as List<T>;

      if (list != null) {
        list.ForEach(action);
        return;
      }

      IList<T> indexedList = source as IList<T>;

      if (indexedList != null) {
        for (int i = 0; i < indexedList.Count; i++) {
          action(indexedList[i]);
        }
        return;
      }

      foreach (T element in source) {
        action(element);
      }
    }

    public static IEnumerable<TSource> Take<TSource>(this IEnumerable<TSource> source, int count) {
      ThrowHelper.ArgumentNull.NotNull("source", source);
      return TakeIterator<TSource>(source, count);
    }

    private static IEnumerable<TSource> TakeIterator<TSource>(IEnumerable<TSource> source, int count) {
      // A count of zero or less yields nothing and does not enumerate the source.
      if (count > 0) {
        foreach (TSource element in source) {
          yield return element;
          // Breaking right after the last wanted element avoids pulling one more item, so Take(2)
          // ends even on an endless sequence.
          if (--count == 0)
            break;
        }
      }
    }

  }
}
