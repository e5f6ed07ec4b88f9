// Stand-in for framework namespaces that the game names in using directives without calling any
// of their types (sound, map, 3D skeleton, 3D loader). A namespace exists only with a type in it,
// so each holds one empty internal marker.
namespace bririlin.unity.sound
{
	internal class NamespaceMarker
	{
	}
}

namespace bririlin.unity.map
{
	internal class NamespaceMarker
	{
	}
}

namespace bririlin.unity.m3d4.skeleton
{
	internal class NamespaceMarker
	{
	}
}

namespace bririlin.unity.j3d.loader
{
	internal class NamespaceMarker
	{
	}
}
