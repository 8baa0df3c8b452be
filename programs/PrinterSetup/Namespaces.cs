// A namespace that 013's Program imports but whose classes it no longer uses (the library's is empty, so it has no types to bring).
namespace Alnotor.Collections
{
}
