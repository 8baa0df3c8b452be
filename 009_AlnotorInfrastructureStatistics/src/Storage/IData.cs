/*
 * Declares a storable record: target table, ID field, replace flag and name-value fields.
 */
using System.Collections.Generic;

namespace Alnotor.Infrastructure.Statistics.Storage
{
    public interface IData
    {
        string Table { get; }
        IDField Id { get; set; }
        bool Replace { get; set; }

        IEnumerable<KeyValuePair<string, object>> Fields { get; }
    }
}
