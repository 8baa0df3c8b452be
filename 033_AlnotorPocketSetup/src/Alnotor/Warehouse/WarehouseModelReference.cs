namespace Alnotor.Warehouse
{
    /// <summary>
    /// Marks the assembly of the warehouse model, whose types the XML serializer looks up.
    /// </summary>
    public class WarehouseModelReference
    {
    }
}
