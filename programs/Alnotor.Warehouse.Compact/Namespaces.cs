// Namespaces that the client's start files import and whose classes this build does not have
// (the client's pages and the resources of its forms assembly).
namespace Alnotor.Pages { }
namespace Alnotor.Warehouse.Compact.Forms { }
namespace Alnotor.Warehouse.Compact.Forms.Properties { }
