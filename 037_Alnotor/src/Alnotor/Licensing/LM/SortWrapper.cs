using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

namespace Alnotor.Licensing.LM
{
    //
    // Вспомогательный класс
    //
    public class SortWrapper
    {
        // Это свойство будет использоваться для доступа к ListViewItem
        // через интерфейс IComparer.
        internal ListViewItem sortItem;

        // Это свойство будет использоваться для доступа
        // к заданному подэлемента для ListViewItem через интерфейс
        // IComparer.
        internal int sortColumn;

        // Создание SortWrapper
        public SortWrapper(ListViewItem Item, int iColumn)
        {
            sortItem = Item;
            sortColumn = iColumn;
        }

        //
        // Свойства, специфичные для Приложения:
        //

        public string Text
        {
            get
            {
                return sortItem.SubItems[sortColumn].Text;
            }
        }

        //
        // Вложенные классы:
        //

        //
        // SortComparer реализует интерфейс IComparer . 
        //
        public class SortComparer : IComparer
        {
            // свойство Ascending будет использоваться для того, чтобы знать порядок сортировки. 
            private bool ascending = false;

            // Создаем IComparer. 
            public SortComparer(bool asc)
            {
                ascending = asc;
            }

            public int Compare(object x, object y)
            {
                SortWrapper xi = (SortWrapper)x;
                SortWrapper yi = (SortWrapper)y;

                string str1 = xi.sortItem.SubItems[xi.sortColumn].Text;
                string str2 = yi.sortItem.SubItems[yi.sortColumn].Text;
                
                return str1.CompareTo(str2) * (ascending ? 1 : -1);
            }
        } // End SortComparer
    }

    /////////////////////////////////////////////////////////////////
    // A custom ColumnHeader

    // Прикрепляем информацию о направлении сортировки к ColumnHeader. 
    public class ColHeader : ColumnHeader
    {
        // Создание ColHeader
        public ColHeader(string text, int width, HorizontalAlignment align, bool asc)
        {
            Text = text;
            Width = width;
            TextAlign = align;
            ascending = asc;
        }
        #region Нестандартные свойства

        // Для определения направления сортировки. 
        public bool ascending = false;

        #endregion
    }
}
