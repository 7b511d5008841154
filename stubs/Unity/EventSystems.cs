// Stand-in for Unity's UnityEngine.EventSystems: the current event system and its selection; UI raycasts find nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        public static EventSystem current => systems.Count > 0 ? systems[0] : null;

        public GameObject currentSelectedGameObject { get; internal set; }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();

        void OnEnable() => systems.Add(this);
        void OnDisable() => systems.Remove(this);

        // A touch that begins lands on no UI (nothing is hit), so it deselects, as the input module does.
        void Update()
        {
            if (current != this) return;
            foreach (Touch t in Input.touches)
                if (t.phase == TouchPhase.Began) { StandIn.UiConsole.SetFocus(null); break; }
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult { }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
