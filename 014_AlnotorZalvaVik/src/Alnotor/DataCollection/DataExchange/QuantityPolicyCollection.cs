using System.Collections.ObjectModel;

namespace Alnotor.DataCollection.DataExchange
{
    /// <summary>
    /// Политики количества из файла обмена QuantityPolicies.xml
    /// </summary>
    public class QuantityPolicyCollection : Collection<object>
    {
    }
}
