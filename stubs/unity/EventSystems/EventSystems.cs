// Stand-in for the engine (UnityEngine.EventSystems): the pointer-click interface and its event data.
namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
	}

	public interface IPointerClickHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}
}
