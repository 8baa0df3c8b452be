namespace Alnotor.Warehouse
{
    /// <summary>
    /// Службы открытой базы
    /// </summary>
    public partial class BaseRuntimeContext
    {
        public static BaseRuntimeContext Current { get; internal set; }

        public CellManager CellManager { get; } = new CellManager();

        public ProductsExchange ProductsExchange { get; } = new ProductsExchange();

        public TablesManager TablesManager { get; } = new TablesManager();

        public PluginManager PluginManager { get; } = new PluginManager();

        public DocumentWriteLocker DocumentWriteLocker { get; } = new DocumentWriteLocker();
    }
}
