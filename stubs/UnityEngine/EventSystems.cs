// Stand-in for the Unity engine: UnityEngine.EventSystems (imported by the menu scripts; nothing of it is called yet).
namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour { }
}
