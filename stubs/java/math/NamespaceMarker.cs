// Replacement for the Java-style runtime: java.math is named in a using directive but none of its
// types is called. A namespace exists only with a type in it, so it holds one empty internal marker.
namespace java.math
{
	internal class NamespaceMarker
	{
	}
}
