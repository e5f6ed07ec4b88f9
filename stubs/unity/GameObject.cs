// Stand-in for the engine (UnityEngine.GameObject): there is no scene here, so nothing is found by
// name; an object only keeps its active flag.
namespace UnityEngine
{
	public class GameObject
	{
		public bool activeSelf;

		/// <summary>No scene is loaded, so no object of any name exists.</summary>
		public static GameObject Find(string name)
		{
			return null;
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
		}
	}
}
