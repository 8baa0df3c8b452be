using System.Collections.Generic;

namespace Alnotor.Mivanix.PassthroughDriver.Transforms
{
    public class FieldTransform
    {
        #region Public Fields

        public int ColumnNumber;

        public string FieldName;

        public MappedEntity MapsTo;

        #endregion Public Fields
    }

    /// <summary>
    /// A list that also indexes transforms by ColumnNumber. The indexer looks up by column number,
    /// not position, and returns null for an unknown column. A later transform with the same column
    /// replaces the earlier one in that lookup, while both stay in the list. Add and the indexer
    /// hide rather than override, so calls through a List&lt;FieldTransform&gt; reference use
    /// positions and bypass byIndex.
    /// </summary>
    public class FieldsList : List<FieldTransform>
    {
        #region Private Fields

        private Dictionary<int, FieldTransform> byIndex = new Dictionary<int, FieldTransform>();

        #endregion Private Fields

        #region Public Properties

        public new FieldTransform this[int index]
        {
            get
            {
                return byIndex.ContainsKey(index) ? byIndex[index] : null;
            }
        }

        #endregion Public Properties

        #region Public Methods

        public new void Add(FieldTransform ft)
        {
            base.Add(ft);
            byIndex[ft.ColumnNumber] = ft;
        }

        #endregion Public Methods
    }
}
