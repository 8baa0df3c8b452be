using System.Runtime.CompilerServices;

// The tests drive the API's save providers (internal classes) as the controllers do.
[assembly: InternalsVisibleTo("Alnotor.Tests")]
