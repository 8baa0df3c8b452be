using Alnotor.DataCollection.Xml;

namespace Alnotor.Warehouse
{
    public partial class BaseRuntimeContext
    {
        public ILabelsStorage LabelsStorage { get; } = new LabelsStorage();

        public ICashRegistersStorage CashRegistersStorage { get; } = new CashRegistersStorage();

        public IPalletsStorage PalletsStorage { get; } = new PalletsStorage();

        public EnvironmentManager EnvironmentManager { get; } = new EnvironmentManager();

        public XmlSerializer Serializer { get; } = new XmlSerializer();
    }
}
