/*
 * A typed CollectionBase wrapper that stores a design page's DataBinding items.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Alnotor.Printing.Labels
{
    public class DataBindingCollection : CollectionBase
    {
        public DataBindingCollection()
        {
        }

        /// <summary>
        /// Returns the index at which the item was stored.
        /// </summary>
        public int Add(DataBinding dataBinding)
        {
            return List.Add(dataBinding);
        }

        public void Remove(DataBinding dataBinding)
        {
            List.Remove(dataBinding);
        }

        public bool Contains(DataBinding dataBinding)
        {
            return List.Contains(dataBinding);
        }

        public DataBinding this[int index]
        {
            get
            {
                // The as cast yields null instead of throwing when the element is not a
                // DataBinding.
                return List[index] as DataBinding;
            }
            set
            {
                List[index] = value;
            }
        }
    }
}
