// Namespaces that the API's files import but whose classes they no longer use.
namespace Alnotor.ZalvaVik.AggregationCache
{
}

namespace Alnotor.ZalvaVik.API.Utils
{
}

namespace Alnotor.WebServiceHost
{
}

namespace Alnotor.Collections
{
}
