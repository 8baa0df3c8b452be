using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Alnotor.Licensing.LM
{
    /// <summary>
    /// BindingList, который DataGridView может сортировать по щелчку на заголовке столбца.
    /// </summary>
    public class SortableBindingList<T> : BindingList<T>
    {
        bool _isSorted;
        ListSortDirection _sortDirection;
        PropertyDescriptor _sortProperty;

        public SortableBindingList()
        {
        }

        public SortableBindingList(IList<T> list)
            : base(list)
        {
        }

        protected override bool SupportsSortingCore { get { return true; } }
        protected override bool IsSortedCore { get { return _isSorted; } }
        protected override ListSortDirection SortDirectionCore { get { return _sortDirection; } }
        protected override PropertyDescriptor SortPropertyCore { get { return _sortProperty; } }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            List<T> items = (List<T>)Items;
            Comparison<T> compare = (a, b) => Comparer.Default.Compare(prop.GetValue(a), prop.GetValue(b));
            items.Sort(direction == ListSortDirection.Ascending ? compare : (a, b) => compare(b, a));
            _sortProperty = prop;
            _sortDirection = direction;
            _isSorted = true;
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        protected override void RemoveSortCore()
        {
            _isSorted = false;
            _sortProperty = null;
        }
    }

    /// <summary>
    /// Список строк таблиц лицензий.
    /// </summary>
    public class SortableLVList : SortableBindingList<LicensingView>
    {
        public SortableLVList(List<LicensingView> list)
            : base(list)
        {
        }
    }
}
