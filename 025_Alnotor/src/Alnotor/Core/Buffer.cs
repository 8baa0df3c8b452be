/*
 * Collects any sequence into an array plus a count in one pass, for operations that need every
 * element before yielding any. Collections are copied at their exact size, while other sequences
 * start with four slots and double, so five elements grow the array from 4 to 8 and leave Count at
 * 5. An empty source leaves Items null.
 */
using System;
using System.Collections.Generic;

namespace Alnotor.Core
{
  // A resizable array.
  internal struct Buffer<TElement> {
    internal TElement[] Items;
    internal int Count;

    internal Buffer(IEnumerable<TElement> source) {
      TElement[] array = null;
      int num = 0;
      ICollection<TElement> collection = source as ICollection<TElement>;
      if (collection != null) {
        num = collection.Count;
        if (num > 0) {
          array = new TElement[num];
          collection.CopyTo(array, 0);
        }
      }
      else {
        foreach (TElement element in source) {
          if (array == null) {
            array = new TElement[4];
          }
          else if (array.Length == num) {
            // checked makes a doubling past int.MaxValue throw OverflowException instead of
            // wrapping to a negative size.
            TElement[] destinationArray = new TElement[checked(num * 2)];
            Array.Copy(array, 0, destinationArray, 0, num);
            array = destinationArray;
          }
          array[num] = element;
          num++;
        }
      }
      this.Items = array;
      this.Count = num;
    }

    internal TElement[] ToArray() {
      if (this.Count == 0) {
        return new TElement[0];
      }
      // When the array is exactly full it is returned itself, not a copy.
      if (this.Items.Length == this.Count) {
        return this.Items;
      }
      TElement[] destinationArray = new TElement[this.Count];
      Array.Copy(this.Items, 0, destinationArray, 0, this.Count);
      return destinationArray;
    }
  }
}
