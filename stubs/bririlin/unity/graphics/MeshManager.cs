// Stand-in for the framework's mesh manager (bririlin.unity.graphics): keeps the depth layer and
// depth that following draws go on.
namespace bririlin.unity.graphics
{
	public class MeshManager
	{
		private int depthLayer_;
		private int depth_;

		public int GetDepthLayer()
		{
			return depthLayer_;
		}

		public void SetDepthLayer(int layer)
		{
			depthLayer_ = layer;
		}

		// Depth of the following draws inside the layer.
		public void SetDepth(int depth, bool apply)
		{
			depth_ = depth;
		}

		// The frontmost depth of the layer.
		public void SetDepthFront()
		{
			depth_ = int.MaxValue;
		}
	}
}
