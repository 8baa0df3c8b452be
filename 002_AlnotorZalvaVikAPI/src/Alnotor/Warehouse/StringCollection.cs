using System.Collections.Generic;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Список строк
    /// </summary>
    public class StringCollection : List<string>
    {
        public StringCollection()
        {
        }

        public StringCollection(string[] items) : base(items ?? new string[0])
        {
        }
    }
}
