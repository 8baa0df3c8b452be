/*
 * Groups a document id with one header table and a list of line tables. Save passes the id and
 * output folder to the header and then to each table in list order.
 */
using System.Collections.Generic;

namespace Alnotor.Connectivity.CloudLite
{
    public class DocumentInfo
    {

        public TableInfo DocHeader
        {
            get { return _docHeader; }
        }

        public List<TableInfo> DocTables
        {
            get { return _docTables; }
        }

        public string Id { get; set; }

        public void Save(string outputFolder)
        {
            DocHeader.Save(Id, outputFolder);
            foreach (var tableInfo in DocTables)
            {
                tableInfo.Save(Id, outputFolder);
            }
        }

        /// <summary>
        /// Replaces the header with a new instance but clears the table list in place. An earlier
        /// DocTables reference therefore stays valid and becomes empty, while an earlier DocHeader
        /// reference keeps its rows.
        /// </summary>
        private void Reset()
        {
            Id = "";
            _docHeader = new TableInfo();
            _docTables.Clear();
        }

        private TableInfo _docHeader = new TableInfo();
        private List<TableInfo> _docTables = new List<TableInfo>();
    }
}
